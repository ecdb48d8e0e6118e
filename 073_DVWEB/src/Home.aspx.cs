/*
 * Home page that, for non-administrators when a home dashboard name is configured, searches the
 * user's menus in Page_PreInit and redirects to the first file whose name matches. Otherwise,
 * Page_Load shows or hides the create, publish and tasks sections based on licence flags, the
 * handled-device test and the user's rights. On first load it also binds the breadcrumb and the
 * favorites, and switches to a single displayed favorite when a row has Display set. Thumbnail
 * binding and SaveFavorites work as they do on the favorites page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using ZalviRo.Web.UI;

using DVBLL;
using ZalviRo;

using Resources;

using DVWEB;

public partial class DVWEB_Home : System.Web.UI.Page
{
    protected string FavoriteToDisplay = string.Empty;

    /// <summary>
    /// The match ignores case because the caller uppercases name once and FileName is uppercased
    /// here. A file with no URL gets a Display.ashx link built from the menu, folder and file.
    /// Response.Redirect ends the request, so the first match wins.
    /// </summary>
    protected void CheckHomePage(DVUser dvUser, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolder, DVFileItem dvFileItem, string name)
    {
        if (dvFileItem.FileName.ToUpper() == name)
        {
            string url = dvFileItem.URL;
            if (url == null)
            {
                string sShortcutBase = null;
                System.Collections.Specialized.NameValueCollection Parameters = null;
                DWDisplay.BuildURLShortcutBase(dvMenu, dvMenuSharedFolder, dvFileItem, DWShortcutMode.Standard, ref sShortcutBase, ref Parameters);

                // BuildQS turns the parameters filled in by BuildURLShortcutBase into the query
                // string.
                url = "~/Menus/Display.ashx" + DVQS.BuildQS(Parameters);
            }

            Response.Redirect(url);
        }
    }

    protected void CheckHomePage(DVUser dvUser, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolder, string name)
    {
        // The folder content is loaded first so FileItems is filled for this user before it is
        // searched.
        dvMenuSharedFolder.LoadSharedFolderContent(dvUser, false);

        foreach (DVFileItem dvFileItem in dvMenuSharedFolder.FileItems)
        {
            CheckHomePage(dvUser, dvMenu, dvMenuSharedFolder, dvFileItem, name);
        }
    }

    /// <summary>
    /// Only shared folder items directly inside this folder that turn out to be group shared
    /// folders are searched. Their content is loaded before IsGroupSharedFolder is tested, and the
    /// overload above loads it again.
    /// </summary>
    protected void CheckHomePage(DVUser dvUser, DVMenu dvMenu, DVMenuFolderItem dvMenuFolder, string name)
    {
        foreach (DVMenuItem dvMenuItem in dvMenuFolder.MenuItems)
        {
            if (!(dvMenuItem is DVMenuSharedFolderItem)) continue;
            DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;

            dvMenuSharedFolderItem.LoadSharedFolderContent(dvUser, false);
            if (!dvMenuSharedFolderItem.IsGroupSharedFolder) continue;

            CheckHomePage(dvUser, dvMenu, dvMenuSharedFolderItem, name);
        }
    }

    /// <summary>
    /// The search runs in two passes: first the user shared folders at the top level of each menu,
    /// then the group shared folders inside each top-level folder item. Because the first match
    /// redirects, a user folder takes precedence over a group folder.
    /// </summary>
    protected void CheckHomePage(DVUser dvUser, string name)
    {
        name = name.ToUpper();

        //USER DEFINED FOLDER
        //Check in every DVMenu
        foreach (DVMenu dvMenu in dvUser.DVMenus)
		{
            // Menus with no items are skipped in both passes.
            if (dvMenu.MenuItems == null)
                continue;

            //Loop the items in the menu to find the Shared Folders
	        foreach (DVMenuItem dvMenuItem in dvMenu.MenuItems)
	        {
                if (!(dvMenuItem is DVMenuSharedFolderItem)) 
                    continue;

                DVMenuSharedFolderItem dvMenuSharedFolder = (DVMenuSharedFolderItem)dvMenuItem;
                if (!dvMenuSharedFolder.IsUserSharedFolder)
                    continue;

                CheckHomePage(dvUser, dvMenu, dvMenuSharedFolder, name);
	        }
		}
        
        //DEFAULT SHARED FOLDERS
        //Check in the ZalviRo default shared folders
        foreach (DVMenu dvMenu in DWState.DVUser.DVMenus)
        {
            if (dvMenu.MenuItems == null)
                continue;

            foreach (DVMenuItem dvMenuItem in dvMenu.MenuItems)
            {
                if (dvMenuItem is DVMenuFolderItem)
                    CheckHomePage(dvUser, dvMenu, (DVMenuFolderItem)dvMenuItem, name);
            }
        }
    }

    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        Page.Theme = DWCookie.Theme;

        DVUser dvUser = DWState.DVUser;

        // Administrators always get the normal home page, and an empty HomeDashboard turns the
        // search off.
        if (!dvUser.IsAdministrator && !string.IsNullOrEmpty(Global.HomeDashboard))
        {
            CheckHomePage(dvUser, Global.HomeDashboard);
        }
    }

	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();

		base.InitializeCulture();
	}

    protected string SplashLogoUrl
    {
        get
        {
            return DVMiscTools.GetUrlSplashLogo();
        }
    }

    [System.Web.Services.WebMethod()]
    public static void SaveFavorites(JSHomePageItem[] favorites)
    {
        DWHomePageItems.UpdateHomePageItems(favorites);
        return;
    }

    protected void rptFavorites_ItemDataBound(Object sender, RepeaterItemEventArgs e)
    {
        DataRowView rowView = e.Item.DataItem as DataRowView;
        if (rowView == null) return;
        WebControl panFavoriteThumbnail = (WebControl)e.Item.FindControl("panFavoriteThumbnail");
        if (panFavoriteThumbnail == null) return;

        DVUser dvUser = DWState.DVUser;
        string url = this.Request.Url.Host;
        string thumbnail = DWHomePageItems.GetThumbnailUrl(rowView.Row);

        panFavoriteThumbnail.CssClass += DWHomePageItems.GetThumbnailCssClass(dvUser, rowView.Row, url);

        if (!string.IsNullOrEmpty(thumbnail))
        {
            panFavoriteThumbnail.Style.Add("background-image", "url(" + thumbnail + ")");
            panFavoriteThumbnail.Attributes.Add("zalviro-image", thumbnail);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        DVUser dvUser = DWState.DVUser;
        bool isHandleDevice = Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]);

        //CREATE SECTION
        if (Global.IsLicenceReporting && !isHandleDevice)
        {
            // The create section needs the reporting licence, a non-handled device, and the right
            // to create either dashboards or pivots.
            if ((dvUser.CanCreateDashboard) || (dvUser.CanCreatePivot))
                liCreateSection.Visible = true;
            else
                liCreateSection.Visible = false;
        }
        else
            liCreateSection.Visible = false;

        //PUBLISH SECTION
        if (!isHandleDevice && dvUser.CanManageFlows)
        {
            // The publish section needs a non-handled device and the flow-management right; no
            // licence flag is checked.
            liPublishSection.Visible = true;
        }
        else
        {
            liPublishSection.Visible = false;
        }

        //TASK SECTION
        if (Global.IsLicenceScheduledTasks && !isHandleDevice)
        {
            // The tasks section needs the scheduled-tasks licence, a non-handled device, and the
            // right to create tasks or schedules.
            if (dvUser.CanCreateTask || dvUser.CanCreateSchedule)
                liTasksSection.Visible = true;
            else
                liTasksSection.Visible = false;
        }
        else
            liTasksSection.Visible = false;


        // The section visibility above is recomputed on every request, postbacks included;
        // everything below runs only on first load.
        if (IsPostBack)
        {
            //Test Session Status
            Global.ManageNewSession(Session, Response);
            return;
        }

        ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

        //Breadcrumb
        var menutitles = (new List<DWMenuItems.MenuLink> { DWState.GetHomeRootLink("") })
            .Select(lnk => new { lnk.Text, lnk.URL, lnk.target });
        
        ctrlNavBar.DataSource = menutitles;
        ctrlNavBar.DataBind();

        // menutitles holds a single link, so Last() gives the home root link's text for the title.
        Page.Title = DWDisplay.BuildPageTitle(menutitles.Last().Text);

        DataTable dataTableFavorites = DWHomePageItems.GetHomePageItems();
        // The first row whose Display column is true becomes the favorite shown on the page.
        DataRow FavoriteDefined = dataTableFavorites.AsEnumerable().FirstOrDefault(dr => (bool)dr["Display"]);

        //test for the favorite.display field option.
        if (FavoriteDefined != null)
        {
            // The list panel is hidden with an inline style rather than Visible, so its markup is
            // still rendered, just not shown.
            panFavoriteList.Style.Add("display", "none");
            panFavoriteDisplay.Visible = true;
            if (dataTableFavorites.Rows.Count > 0) liFavoritesSection.Visible = true;
            // The chosen row's URL is exposed to the page through FavoriteToDisplay.
            FavoriteToDisplay = (string)FavoriteDefined["URL"];
        }

        rptFavorites.DataSource = dataTableFavorites;
        rptFavorites.DataBind();

        DVBLL.cert_dataset_edition dsEdition = DVBLL.DVLicense.GetLicenseType();
        // The SSD and SSD_LITE editions switch the logo link to a different CSS class.
        if (dsEdition == DVBLL.cert_dataset_edition.SSD || dsEdition == DVBLL.cert_dataset_edition.SSD_LITE)
           lnkLogo.CssClass = "zalviroInfoBarSSDLogo";
    }
}
