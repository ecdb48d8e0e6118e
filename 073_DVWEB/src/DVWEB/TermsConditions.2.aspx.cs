/*
 * Renders the terms-and-conditions page. On the first request it shows exactly one of two
 * license-agreement panels, chosen by the OEM flag on Global, and binds a one-link breadcrumb to
 * the nav bar. PreInit applies the theme from the cookie, and InitializeCulture sets the display
 * culture before calling the base implementation.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

namespace DVWEB
{
    public partial class TermsConditions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks return at once, so the panel choice and the nav bar binding are made only
            // on the first request.
            if (this.IsPostBack)
            {
                return;
            }

            bool isOEM = Global.IsVelrabexOEM;
            panVelrabexLicenseAgreement.Visible = isOEM;
            panZalviRoLicenseAgreement.Visible = !isOEM;

            // Manage the new navigation menu
            // ==============================
            List<DWMenuItems.MenuLink> arLink = new List<DWMenuItems.MenuLink>();
            arLink.Add(DWState.GetHomeRootLink(""));    // Root

            var strbind = from lnk in arLink select new { lnk.Text, lnk.URL, lnk.target };
            ctrlNavBar.DataSource = strbind;
            ctrlNavBar.DataBind();
        }

        protected void Page_PreInit(object sender, EventArgs e)
        {
            // Set the theme too
            Page.Theme = DWCookie.Theme;
        }

        protected override void InitializeCulture()
        {
            // Adapt also the current display. Best to do it here
            DWWebInfo.InitializeCulture();
            base.InitializeCulture();
        }
    }

} // namespace DVWEB
