/*
 * Serves the dashboard-creation page. PreInit rejects the request with a 403 unless reporting is
 * licensed and the user may create dashboards. On the first load, Page_Load binds a three-level
 * breadcrumb (home, current section, this page) and titles the page from its last entry. It also
 * enables page methods, which lets client script call the two static methods that save dashboard
 * content as JSON or delete a file.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using DVBLL;
using DVWEB;
using Zalviro.Web.UI.Controls.ImpStyleSheet;

public partial class DVWEB_Create_Dashboard : System.Web.UI.Page
{
    protected StylePlaceHolder PageStyleHolder;

    /// <summary>
    /// Client-callable page method that hands the file name and content to FileManager with JSON
    /// encoding.
    /// </summary>
    [WebMethod]
    public static void SaveEbisDashboard(string file, string content)
    {
        FileManager.SaveFile(file, content, FileManager.Encoding.JSON);
    }

    [WebMethod]
    public static void DeleteEbisDashboard(string file)
    {
        FileManager.Delete(file, new string[] { ".xgc" });
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The check runs before the theme is set, so a forbidden user gets the 403 before any page
        // work.
        if (Global.IsLicenceReporting == false || DWState.DVUser.CanCreateDashboard == false)
        {
            throw new HttpException(403, global::Resources.Resources.PageForbidden);
        }

        Page.Theme = DWCookie.Theme;
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink()
        {
            URL = Request.Url.AbsolutePath,
            Text = global::Resources.Resources.CREATE_Dashboard,
            target = "_self"
        };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks only run the session check, and the breadcrumb and title are not rebuilt.
        if (IsPostBack == true)
        {
            Global.ManageNewSession(Session, Response);
            return;
        }


        DVUser user = DWState.DVUser;

        DWState.NavMenuState = DVNavMenuState.Create;

        System.Collections.Generic.List<DWMenuItems.MenuLink> lnkLst = new System.Collections.Generic.List<DWMenuItems.MenuLink>();

        lnkLst.Add(DWState.GetHomeRootLink(string.Empty));
        lnkLst.Add(DWState.GetCurrentNavMenuSectionLink(String.Empty));
        lnkLst.Add(GetCurrentPageLink());

        // Projects each link into a (text, URL, target) tuple, the shape the nav bar binds to.
        var rootlinks = from lnk in lnkLst select new ae<string, string, string>(lnk.Text, lnk.URL, lnk.target);

        ctrlNavBar.DataSource = rootlinks;
        ctrlNavBar.DataBind();

        // The last link is this page's own, so the title is built from its CREATE_Dashboard text.
        Page.Title = DWDisplay.BuildPageTitle(rootlinks.Last().Text);
        ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
}
