/*
 * Serves the parameters page. The administrator flag is read once in PreInit for the markup. Row
 * visibility is set on every request. On a postback the session is refreshed; on the first request
 * a two-link breadcrumb is built and the title is set from it.
 */
namespace DVWEB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public partial class DVWEB_Parameters_Parameters : System.Web.UI.Page
    {
        /// <summary>
        /// Filled in PreInit, so it is ready before any markup expression reads IsAdmin.
        /// </summary>
        private bool _isAdmin;
        protected bool IsAdmin
        {
            get
            {
                return _isAdmin;
            }
        }
        
        protected void Page_PreInit (object sender, EventArgs e)
        {
            this.Page.Theme = DWCookie.Theme;
            _isAdmin = DWState.DVUser.IsAdministrator;
        }
        
        protected override void InitializeCulture()
        {
            DWWebInfo.InitializeCulture();
            
            base.InitializeCulture();
        }
        
        protected void Page_Load (object sender, EventArgs e)
        {
            // Visibility is set before the postback branch, so it is recomputed on every request
            // and follows any change in the user's rights.
            this.trUsers.Visible = DVWEB.DWState.DVUser.CanManageUsers;
            // Requests from handheld devices, judged by the user agent, hide the secure and menu
            // builder rows even for administrators. Those two rows also require their global
            // feature flag.
            bool isFromMobile = Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]);
            this.trSecure.Visible = !isFromMobile && Global.EnableSecure && DVWEB.DWState.DVUser.IsAdministrator;
            this.trMenuBuilder.Visible = !isFromMobile && Global.EnableMenuBuilder && DVWEB.DWState.DVUser.IsAdministrator;

            if (this.IsPostBack)
            {
                Global.ManageNewSession(Session, Response);
            }
            else
            {
                // Fem saber a l'usuari la pàgina en la que es troba
                DWState.NavMenuState = DVNavMenuState.Configure;
                List<DWMenuItems.MenuLink> menuL = new List<DWMenuItems.MenuLink>();
                menuL.Add(DWState.GetHomeRootLink());
                menuL.Add(DWState.GetCurrentNavMenuSectionLink());
                // Two links only, home then section, so the title below uses the section caption.
                var menu = menuL.Select(lnk => new {
                    Text = lnk.Text,
                    URL  = lnk.URL,
                    target = lnk.target
                });
            
                this.ctrlNavBar.DataSource = menu;
                this.ctrlNavBar.DataBind();

                // Update page Title
                this.Page.Title = DWDisplay.BuildPageTitle(menu.Last().Text);
            }
        }
    }
}
