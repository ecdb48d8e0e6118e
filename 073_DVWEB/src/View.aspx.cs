using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVWEB;
using DVBLL;
using ZalviRo;
using ZalviRo.Web.UI.Controls;
using System.Collections.Specialized;

public partial class DVWEB_Parameters_View : Page
{
    #region properties management

    #endregion

    #region page events
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        this.Page.Theme = DWCookie.Theme;
    }
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink
        {
            URL = Request.Url.AbsolutePath,
            Text = Resources.Resources.PARAMETERS_View,
            target = "_self"
        };
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // continue case it is a new page access
        if (IsPostBack)
        {
            // manage case where access happen with a new session
            // this will cause default.aspx to be called to create
            // a new DVWEB session, and then this page will
            // redirect to the parameters/view.aspx (this page) again
            DVWEB.Global.ManageNewSession(Session, Response);
        }
        else
        {
            // inform popup like modules should be closed on every page access
            // this should take place on every user access to a page from the navigation menu
            // it will not be used if the user performs an access from hyperlink on the same page
            DVWEB.DWState.NavMenuState = DVNavMenuState.Configure;

            // create menu
            IEnumerable<h<string, string, string>> hlist =
                new List<DWMenuItems.MenuLink>{
                        DWState.GetHomeRootLink(""),
                        DWState.GetCurrentNavMenuSectionLink(""),
                        GetCurrentPageLink()
                    }.Select(lnk => new h<string, string, string>(lnk.Text, lnk.URL, lnk.target));
            ctrlNavBar.DataSource = hlist;
            ctrlNavBar.DataBind();
            this.Page.Title = DVWEB.DWDisplay.BuildPageTitle(hlist.Last().Text);

            DVUser dvUser = DWState.DVUser;
            DVWEB.DWWebInfo.InitView(HttpContext.Current,
                ddlTheme,
                lvLanguages,
                ddlLanguageFormats);

            // The checkbox is filled from the cookie only on the first load. Its CheckedChanged
            // handler writes changes back to the cookie.
            chkEnableOWCCube.Checked = DWCookie.OWCCubeEnabled;
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        DVUser dvUser = DWState.DVUser;
    }
    #endregion

    #region javascript functions
    /// <summary>
    /// This resolves against the application root, so it stays valid under any virtual directory.
    /// </summary>
    protected string UrlForParentToRefreshWebPage
    {
        get { return this.Page.ResolveUrl("~/Default.aspx"); }
    }
    #endregion

    #region buttons
    protected void ddlTheme_SelectedIndexChanged(object sender, EventArgs e)
    {
        DWCookie.Theme = ddlTheme.SelectedValue;
        RefreshClientParent();
    }

    protected void Language_Click(object sender, EventArgs e)
    {
        // The label sits next to the clicked button in the same parent item. Its text becomes the
        // language cookie, so that sibling must exist under the name labLanguage.
        Label hd = (Label)
                        ((ImageButton)sender).
                            Parent.
                                FindControl("labLanguage");
        DWCookie.Language = hd.Text;
        RefreshClientParent();
    }

    protected void ddlLanguageFormats_SelectedIndexChanged(object sender, EventArgs e)
    {
        DWCookie.LanguageFormats = ddlLanguageFormats.SelectedValue;
        RefreshClientParent();
    }
    protected void chkEnableOWCCube_CheckedChanged(object sender, EventArgs e)
    {
        DWCookie.OWCCubeEnabled = chkEnableOWCCube.Checked;
    }
    /// <summary>
    /// The response is marked as already expired so the browser does not cache it. The page then
    /// redirects to its own path with only refresh=parent in the query. Passing true ends the
    /// response, so nothing after the redirect runs.
    /// </summary>
    protected void RefreshClientParent()
    {
        Response.Expires = 0;

        // build page url
        NameValueCollection nvc = new NameValueCollection();
        nvc.Add("refresh", "parent");
        // The current absolute URI is stored before the redirect.
        DWState.ViewContentToDisplay = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;

        // build per execution enpoint
        if (Global.EnableReverseProxySupport)
        {
            // Behind a reverse proxy, the URL is rebuilt from the request's scheme, host and port
            // helper plus Request.Path, rather than from Request.Url.
            string redirectUrl = ZalviRo.ZalviroUri.GetSchemeUserPasswordHostAndPort(Request) +
                Request.Path +
                DVQS.BuildQS(nvc);
            Response.Redirect(redirectUrl, true);
        }
        else
        {
            // GetLeftPart(Path) drops the existing query, so refresh=parent is the only parameter
            // left.
            Response.Redirect(HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path) + DVQS.BuildQS(nvc), true);
        }
    }
    #endregion
}
