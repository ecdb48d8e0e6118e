/*
 * Fills the support page's contact block, on the first load only. Administrators get support info
 * from Global.NewsFeedCache and everyone else from Global.GetInternalSupportInfos; the contact
 * labels and links are filled only when a company is present. The OEM flag then shows one of two
 * label sets, empty non-OEM rows hide their panels, and the nav bar is bound to the single home
 * link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo.Core.Collections.Generic;
using DVBLL;

namespace DVWEB
{
    public partial class Support : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack) return;
            
            SupportInfo sInfo = new SupportInfo();

            // The test is negated: non-administrators take the internal infos, and administrators
            // take the news feed ones.
            if (!DWState.DVUser.IsAdministrator)
            {
                sInfo = Global.GetInternalSupportInfos();
            }
            else
            {
                sInfo = Global.NewsFeedCache.GetSupportInfo();
            }

            // Without a company name, no field is copied and the labels keep their markup text.
            if (sInfo.Company.Length > 0)
            {
                labCompanyZalviRo.Text = sInfo.Company;
                labAddressZalviRo.Text = sInfo.Address;
                labPhoneZalviRo.Text = sInfo.Phone;
                labContactZalviRo.Text = sInfo.Contact;
                hypMailZalviRo.Text = sInfo.Mail;
                hypMailZalviRo.NavigateUrl = string.Format("mailto:{0}", sInfo.Mail);
                if (sInfo.WebSite != null)
                {
                    try
                    {
                        // UriBuilder adds a default http scheme to a bare host name. Text that
                        // still fails to parse throws UriFormatException, which is ignored here.
                        hypWebSiteZalviRo.NavigateUrl = hypWebSiteZalviRo.Text = new UriBuilder(sInfo.WebSite).Uri.ToString();
                    }
                    catch (UriFormatException) { }
                }
                // Falls back to the raw WebSite string when normalizing failed or was skipped.
                if (hypWebSiteZalviRo.Text.IsNullOrEmpty())
                {
                    hypWebSiteZalviRo.NavigateUrl = hypWebSiteZalviRo.Text = sInfo.WebSite;
                }
            }

            bool isOEM = Global.IsVelrabexOEM;

            labCompanyZalviRo.Visible = !isOEM;
            labAddressZalviRo.Visible = !isOEM;
            labPhoneZalviRo.Visible = !isOEM;
            labContactZalviRo.Visible = !isOEM;
            hypMailZalviRo.Visible = !isOEM;
            hypWebSiteZalviRo.Visible = !isOEM;

            labCompanyVelrabex.Visible = isOEM;
            labAddressVelrabex.Visible = isOEM;
            labPhoneVelrabex.Visible = isOEM;
            labContactVelrabex.Visible = isOEM;
            hypMailVelrabex.Visible = isOEM;
            hypWebSiteVelrabex.Visible = isOEM;

            // Only the non-OEM rows are pruned; the OEM labels are shown as they are.
            if (!isOEM)
            {
                if (labAddressZalviRo.Text == string.Empty) panAddressSupport.Visible = false;
                if (labPhoneZalviRo.Text == string.Empty) panPhoneSupport.Visible = false;
                if (hypMailZalviRo.Text == string.Empty) panMailSupport.Visible = false;
                if (labContactZalviRo.Text == string.Empty) panContactSupport.Visible = false;
                if (hypWebSiteZalviRo.Text == string.Empty) panWebSiteSupport.Visible = false;
            }

            // A one-element list is projected to Text, URL and target, so the nav bar binds to
            // just the home link.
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
        /// ASP.NET accepts Page.Theme changes only up to PreInit; a later assignment throws
        /// InvalidOperationException.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            // Set theme before any parsing occurs
            this.Page.Theme = DWCookie.Theme;
        }

        protected override void InitializeCulture() {
            DWWebInfo.InitializeCulture();
            base.InitializeCulture();
        }

    }

}
