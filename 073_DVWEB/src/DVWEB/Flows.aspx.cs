/*
 * Serves the flows page, which only users who can manage flows may reach. Denied users get a 403
 * in PreInit, and everyone else has the theme applied there too. On the first request it sets the
 * navigation state to Publish and binds a two-link breadcrumb, home then section. The page title
 * comes from the last link in that breadcrumb. A postback only refreshes the session.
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

    public partial class DVWEB_Publish_Flows : System.Web.UI.Page
    {
        protected void Page_PreInit(object sender, EventArgs e)
        {
            // Checking in PreInit stops the request before the theme or any content is processed.
            if (!DWState.DVUser.CanManageFlows)
                throw new HttpException(403, Resources.Resources.PageForbidden);

            this.Page.Theme = DWCookie.Theme;
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.IsPostBack)
            {
                Global.ManageNewSession(Session, Response);
            }
            else
            {
                
                // Fem saber a l'usuari la pàgina en la que es troba
                DWState.NavMenuState = DVNavMenuState.Publish;
                List<DWMenuItems.MenuLink> menuL = new List<DWMenuItems.MenuLink>();
                menuL.Add(DWState.GetHomeRootLink());
                menuL.Add(DWState.GetCurrentNavMenuSectionLink());
                // With only two links, Last() below yields the section caption, so the title names
                // the Publish section.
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
        
        protected override void InitializeCulture()
        {
            DWWebInfo.InitializeCulture();
            
            base.InitializeCulture();
        }
        
        protected override void OnPreRender (EventArgs e)
        {
            base.OnPreRender(e);
        }
    }
}
