/*
 * On the first load only, shows the license agreement panel that matches the OEM flag, hides the
 * other one, and binds the nav bar to the home link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ggo.Web.UI.Localization;
using ggo.Web.Localization;
using DVBLL;
using DVWEB.ResourceProvider;
using System.Net.Mail;
using DVWEB;

namespace DVWEB
{
    public partial class TermsConditions : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack) return;

            bool isOEM = Global.IsVelrabexOEM;

            panVelrabexLicenseAgreement.Visible = isOEM;

            panZalviRoLicenseAgreement.Visible = !isOEM;

            // Projects the single home link to Text, URL and target for the nav bar binding.
            var menuItems = from lnk in new System.Collections.Generic.List<DVWEB.DWMenuItems.MenuLink>() { DVWEB.DWState.GetHomeRootLink("") }

                            select new
                            {
                                    lnk.Text,
                                    lnk.URL,
                                    lnk.target
                            };

            ctrlNavBar.DataSource = menuItems;
            ctrlNavBar.DataBind();

        
        }

        /// <summary>
        /// The theme must be assigned by PreInit, or ASP.NET throws InvalidOperationException.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            // Set theme before any parsing occurs
            this.Page.Theme = DWCookie.Theme;
        }

        /// <summary>
        /// DWWebInfo sets up the culture before the base page applies its own culture handling.
        /// </summary>
        protected override void InitializeCulture() {
            DWWebInfo.InitializeCulture();
            base.InitializeCulture();
        }

    }
}
