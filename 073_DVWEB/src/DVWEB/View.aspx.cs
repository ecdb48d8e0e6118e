/*
 * Serves the page for the user's view preferences: theme, interface language, format culture and
 * the OWC cube option. Each choice is saved to a cookie. The first request fills the controls and
 * a three-link breadcrumb, the last link being this page. Changing the theme, language or format
 * saves the value and then redirects to the same page with refresh=parent, because theme and
 * culture are only applied early in the page lifecycle. The cube checkbox only saves its value.
 */
namespace DVWEB
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    
    using ZalviRo;

    public partial class DVWEB_Parameters_View : System.Web.UI.Page
    {
        protected void Page_PreInit(object sender, EventArgs e)
        {
            this.Page.Theme = DWCookie.Theme;
        }
        
        /// <summary>
        /// Culture must be set here, before controls are built, so that resource strings and
        /// formats use the cookie's language.
        /// </summary>
        protected override void InitializeCulture()
        {
            DWWebInfo.InitializeCulture();
            
            base.InitializeCulture();
        }
        
        private DWMenuItems.MenuLink GetCurrentPageLink()
        {
            return (new DWMenuItems.MenuLink
            {
                URL = Request.Url.AbsolutePath,
                Text = Resources.Resources.PARAMETERS_View,
                target = "_self"
            });
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.IsPostBack)
            {
                Global.ManageNewSession(Session, Response);
            }
            else
            {
                DWState.NavMenuState = DVNavMenuState.Configure;
                List<DWMenuItems.MenuLink> menuL = new List<DWMenuItems.MenuLink>();
                menuL.Add(DWState.GetHomeRootLink());
                menuL.Add(DWState.GetCurrentNavMenuSectionLink());
                menuL.Add(GetCurrentPageLink());
                var menu = menuL.Select(lnk => new {
                    Text = lnk.Text,
                    URL  = lnk.URL,
                    target = lnk.target
                });

                this.ctrlNavBar.DataSource = menu;
                this.ctrlNavBar.DataBind();

                // Update page Title
                this.Page.Title = DWDisplay.BuildPageTitle(menu.Last().Text);
                
                DVBLL.DVUser user = DWState.DVUser;
                
                // Fills the theme list, language list and format list from the current context.
                // This runs only on the first request, so the selections posted by the change
                // events are not reset.
                DWWebInfo.InitView(HttpContext.Current, this.ddlTheme, this.lvLanguages, this.ddlLanguageFormats);
                
                this.chkEnableOWCCube.Checked = DWCookie.OWCCubeEnabled;
            }
        }
        
        protected override void OnPreRender (EventArgs e)
        {
            base.OnPreRender(e);
            
            DVBLL.DVUser user = DWState.DVUser;
        }
        
        /// <summary>
        /// Turns the app-relative "~/Default.aspx" into a root-relative URL the markup can give to
        /// the parent window.
        /// </summary>
        protected string UrlForParentToRefreshWebPage
        {
            get
            {
                string s = this.Page.ResolveUrl("~/Default.aspx");
                return s;
            }
        }

        /// <summary>
        /// The new theme cannot apply to this request, because PreInit has already run. The
        /// redirect makes the next request pick it up.
        /// </summary>
        protected void ddlTheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            DWCookie.Theme = this.ddlTheme.SelectedValue;
            RefreshClientParent();
        }

        protected void Language_Click(object sender, EventArgs e)
        {
            // The clicked ImageButton and its label sit in the same list item, so the search
            // starts at the button's parent to find that item's language label.
            Label labL = (Label)((ImageButton)sender).Parent.FindControl("labLanguage");
            DWCookie.Language = labL.Text;
            RefreshClientParent();
        }
        
        protected void ddlLanguageFormats_SelectedIndexChanged(object sender, EventArgs e)
        {
            DWCookie.LanguageFormats = this.ddlLanguageFormats.SelectedValue;
            RefreshClientParent();
        }

        /// <summary>
        /// No redirect here, since this option needs no theme or culture reload.
        /// </summary>
        protected void chkEnableOWCCube_CheckedChanged(object sender, EventArgs e)
        {
            DWCookie.OWCCubeEnabled = this.chkEnableOWCCube.Checked;
        }

        protected void RefreshClientParent()
        {
            // Expires = 0 asks the browser not to cache the response, so the page built after the
            // redirect is fetched fresh.
            Response.Expires = 0;
            var queryString = new System.Collections.Specialized.NameValueCollection();
            queryString.Add("refresh","parent");

            // The current address is stored in state before redirecting, for whatever later shows
            // the view content.
            DWState.ViewContentToDisplay = HttpContext.Current.Request.Url.AbsoluteUri;

            // Behind a reverse proxy, the URL is rebuilt from the scheme, credentials, host and
            // port found by the ZalviroUri helper plus the request path, instead of taking
            // Request.Url directly.
            if (Global.EnableReverseProxySupport)
            {
                string url = ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Request) + Request.Path + DVBLL.DVQS.BuildQS(queryString);
                // Passing true ends the response at once with a ThreadAbortException, so no code
                // after the redirect runs.
                Response.Redirect(url,true);
            }
            else
            {
                Response.Redirect(HttpContext.Current.Request.Url.AbsoluteUri + DVBLL.DVQS.BuildQS(queryString), true);
            }
        }
    }
}
