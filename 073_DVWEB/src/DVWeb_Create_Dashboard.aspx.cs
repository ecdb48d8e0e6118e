/*
 * Serves the dashboard-creation page: two static page methods save a dashboard's content with the
 * JSON encoding flag and delete a dashboard file, and client script can call them because
 * Page_Load turns on EnablePageMethods on the master page's script manager. PreInit refuses users
 * without the licence or the right and sets the theme; the first load builds the breadcrumb and
 * title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalviRo.Web.UI.Controls.ImpStyleSheet;
using DVBLL;
using DVWEB;
using System.Web.Services;

public partial class DVWEB_Create_Dashboard : System.Web.UI.Page
{
    [WebMethod()]
    public static void SaveEbisDashboard(string file, string content)
    {
        // The file name and content from the client go to the file manager unchanged; only the
        // JSON encoding flag is added.
        FileManager.SaveFile(file, content, FileManager.Encoding.JSON);
    }

    [WebMethod()]
    public static void DeleteEbisDashboard(string file)
    {
        // Only the .xgc extension is handed to the delete call alongside the file name.
        FileManager.Delete(file, new[] { ".xgc" });
    }

    #region Page events handlers

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Both the reporting licence and the user's dashboard-creation right are required; failing
        // either ends the request with HTTP 403 before any theme or content is set.
        if (!DVWEB.Global.IsLicenceReporting || !DWState.DVUser.CanCreateDashboard)
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }
        // ASP.NET accepts a theme change only up to PreInit, so the theme from the cookie is
        // applied here.
        this.Page.Theme = DWCookie.Theme;
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink
        {
            URL = Request.Url.AbsolutePath,
            Text = Resources.Resources.CREATE_Dashboard,
            target = "_self"
        };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // On postbacks only session management runs and the method returns, so the breadcrumb and
        // title are built on the first load only.
        if (IsPostBack)
        {
            Global.ManageNewSession(Session, Response);
            return;
        }

        var user = DWState.DVUser;

        //Navigation
        DWState.NavMenuState = DVNavMenuState.Create;

        // The breadcrumb order is home root, current section, then this page; the title reads the
        // last entry, so this page's link must stay last.
        List<DWMenuItems.MenuLink> menuLinks = new List<DWMenuItems.MenuLink>
        {
            DWState.GetHomeRootLink(""),
            DWState.GetCurrentNavMenuSectionLink(""),
            GetCurrentPageLink(),
        };

        var navBarItems = menuLinks.Select(lnk => new { lnk.Text, lnk.URL, lnk.target });
        ctrlNavBar.DataSource = navBarItems;
        ctrlNavBar.DataBind();

        this.Page.Title = DWDisplay.BuildPageTitle(navBarItems.Last().Text);

        (this.Master.FindControl("ScriptManager1") as ScriptManager).EnablePageMethods = true;
    } //Page_Load    

    #endregion Page events handlers

    #region Overridden methods

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    } //InitializeCulture

    #endregion Overridden methods
} //DVWEB_Create_Dashboard
