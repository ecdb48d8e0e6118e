using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVWEB;
using ZalviRo;
using ZalviRo.Web.UI.Controls;


public partial class DVWEB_Publish_Flows : Page
{
    #region page events
    /// <summary>
    /// The rights check comes before the theme, so an unauthorized request stops with a 403 before
    /// anything is built.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        if (!DWState.DVUser.CanManageFlows)
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }

        base.Theme = DWCookie.Theme;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            //***************************************************
            // manage case where access happen with a new session
            // this will cause default.aspx to be called to create
            // a new DVWEB session, and then this page will
            // redirect to the dvweb.publish.flows.aspx (this page) again
            //***************************************************
            DVWEB.Global.ManageNewSession(Session, Response);
        }
        else
        {
            // inform popup like modules should be closed on every page access
            // this should take place on every user access to a page from the navigation menu
            // it will not be used if the user performs an access from hyperlink on the same page
            DWState.NavMenuState = DVNavMenuState.Publish;

            // create menu
            var hlist = 
                new List<DWMenuItems.MenuLink>
                {
                    DWState.GetHomeRootLink(""),
                    DWState.GetCurrentNavMenuSectionLink("")
                }.Select(lnk => new h<string, string, string>(lnk.Text, lnk.URL, lnk.target));
            ctrlNavBar.DataSource = hlist;
            ctrlNavBar.DataBind();
            // Only home and section links are listed here, so the title comes from the section
            // link's text.
            this.Page.Title = DWDisplay.BuildPageTitle(hlist.Last().Text);
        }
    }
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
    }
    #endregion

    
}
