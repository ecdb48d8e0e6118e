/*
 * Code-behind for a calendar view of a shared folder. Its properties read the menu alias, item id,
 * relative path, date folder and nav flag from the query string, and each getter resolves the menu
 * again through DWState.DVUser. On first load, Page_Load resolves the folder, sends an access
 * record, and groups files by date through DWMenuItems.GetFilesbyDate. When files exist but none
 * carry a date, it redirects to a folder or shared-folder page instead. Otherwise it emits the
 * date dictionary and localized day and month names as startup scripts, writes hidden inputs for
 * the starting date and view, and binds a breadcrumb bar whose shape depends on nav mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using DVBLL;
using DVWEB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class DVWEB_Menus_MenuCalendarSharedFolder : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DVWEB.DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    /// <summary>
    /// Null when the query string has no date folder; in that case no date link is appended to the
    /// breadcrumb.
    /// </summary>
    protected string DateFolder { get { return DVQS.GetDateFolder(Request.QueryString); } }

    protected DVMenuFolderItem MenuItemFolder
    {
        get {
            var MenuID = this.MenuID;
            var MenuItemID = this.MenuItemID;
            // long.Parse throws when the item id is missing or not numeric. This getter and the
            // ones below parse and look up the menu again on every access.
            long MIID = long.Parse(MenuItemID);
            DVMenu oMenu = DWState.DVUser.GetMenu(MenuID);
            // The explicit cast throws InvalidCastException if the item is not a DVMenuFolderItem.
            DVMenuFolderItem Folder = (DVMenuFolderItem) oMenu.GetMenuItem(MIID);
            return Folder;
        }
    }
    protected string MenuID { get { return DVQS.GetMenuAlias(Request.QueryString); } }
    protected string MenuItemID { get { return DVQS.GetMenuItemId(Request.QueryString); } }
    /// <summary>
    /// A missing relative path becomes an empty string, so callers can compare it with string.Empty
    /// and split it without null checks.
    /// </summary>
    protected string FileItemID { get { string s = DVQS.GetRelativePath(Request.QueryString); if (s == null) s = string.Empty; return s; } }

    protected DVMenuItem MenuItem
    {
        get
        {
            var MenuID = this.MenuID;
            var MenuItemID = this.MenuItemID;
            long MIID = long.Parse(MenuItemID);
            DVMenu oMenu = DWState.DVUser.GetMenu(MenuID);
            DVMenuItem mi = oMenu.GetMenuItem(MIID, this.FileItemID);
            // Null unless the resolved item is a shared folder item.
            return ((mi is DVMenuSharedFolderItem) ? mi : null);
        }
    }

    protected List<DVMenuItem> MenuItemPath
    {
        get
        {
            var MenuID = this.MenuID;
            var MenuItemID = this.MenuItemID;
            long MIID = long.Parse(MenuItemID);
            DVMenu oMenu = DWState.DVUser.GetMenu(MenuID);
            // Breadcrumb code below takes Last() of this list for the menu item link.
            return oMenu.GetMenuItemPath(MIID, this.FileItemID);
        }
    }
    protected List<DVFileItem> MenuFileItemPath
    {
        get
        {
            var MenuID = this.MenuID;
            var MenuItemID = this.MenuItemID;
            long MIID = long.Parse(MenuItemID);
            DVMenu oMenu = DWState.DVUser.GetMenu(MenuID);
            DVMenuItem mi = oMenu.GetMenuItem(MIID, this.FileItemID);

            if (mi is DVMenuSharedFolderItem)
            {
                DVMenuSharedFolderItem sharedfolder = (DVMenuSharedFolderItem)mi;
                string path = this.FileItemID;
                // If removing that component leaves an empty path, as when FileItemID holds the
                // group name alone, the empty list at the end is returned.
                if (sharedfolder.IsGroupSharedFolder)
                {
                    path = DVMenuSharedFolderItem.PathRemoveComponent(this.FileItemID, 0);//suppression du 1er elt du path si c'est le nom du groupe
                }
                if (path.Length > 0)
                {
                    return sharedfolder.GetMenuItemPath(path, DWState.DVUser);
                }
            }
            // Empty when the item is not a shared folder or no path remains; callers use
            // LastOrDefault or Union, so an empty list adds no links.
            return new List<DVFileItem>();
        }
    }
    /// <summary>
    /// True only when DVQS.GetNav returns "2". That mode shows a single breadcrumb link and hides
    /// the user and favorite controls.
    /// </summary>
    protected Boolean CalendarToolbar { get { return DVQS.GetNav(Request.QueryString) == "2"; } }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            return;
        }
        //  Menu: partial to make makepost possible for menu
        ScriptManager CurrentSc = (ScriptManager)Master.FindControl("ScriptManager1");
        // Enables page methods on the master page's ScriptManager1 so that client script can call
        // them.
        CurrentSc.EnablePageMethods = true;

        var MenuID = this.MenuID;
        var MenuItemID = this.MenuItemID;
       

        var menu = DWState.DVUser.DVMenus;

        // test if menu exists and can be accessed
        DVMenu oMenu = null;
        DVMenuSharedFolderItem miFolder = null;
        DVMenuItem mi = null;
        DVFileItem folderFileItem = null;
        DVFileItem dateFolderItem = null;
        DVMenuItem menuItem = null;

        // Passing true reloads shared folders. miFolder receives the shared folder and
        // dateFolderItem the date folder, if there is one.
        DWDisplay.GetMenuItem(DWState.DVUser, menu, MenuID, MenuItemID, FileItemID, "", null, null, true, ref oMenu, ref miFolder, ref mi, ref folderFileItem, ref dateFolderItem, ref menuItem);

        // Send Leo access Document
        if (miFolder != null)
        {
            // The access record is sent only when a shared folder was resolved.
            var LeoAccess = new DVLeoItemAccessParam
            {
                Time = DateTime.Now,
                User = DWState.DVUser.User,
                IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(this.Context.Request),
                CnxID = DWState.LeoCnxID,
                MenuID = MenuID,
                MenuItemID = MenuItemID,
                MenuItemPath = miFolder.ItemPath,
                MenuItemName = miFolder.Text,
                MenuItemType = "CalendarSharedFolder",
                Url = this.Context.Request.Url.OriginalString,

            };
            DVLeo.SendLeoMenuItemAccess(LeoAccess);
        }
        // end leo

        //Dictionnaire contenant les documents.
        string minDate = string.Empty;
        int fileItemsCount = 0;
        int filesByDateCount = 0;
        // minDate, fileItemsCount and filesByDateCount come back by ref; minDate is a yyyyMMdd
        // string that is compared with today below.
        Dictionary<string, DateFilesInfos> filesByDate = DVWEB.DWMenuItems.GetFilesbyDate(this.Context, oMenu, miFolder, dateFolderItem, CalendarToolbar, ref minDate, ref fileItemsCount, ref filesByDateCount);

        //Table images
        if (filesByDate.Count == 0 && fileItemsCount > 0 && filesByDateCount == 0)
        {
            // Counts '/'-separated components, e.g. "grp" gives 1 and "grp/a" gives 2.
            int split = FileItemID.Split(System.IO.Path.AltDirectorySeparatorChar).Length;
            // && binds tighter than ||, so the shared-folder page is used at the root, or at group
            // level of a group folder. Either redirect carries over the current query string.
            if (FileItemID == string.Empty || miFolder.IsGroupSharedFolder && split == 1)
            {
                // Response.Redirect(string) ends the response, so the code below does not run
                // after a redirect.
                Response.Redirect("~/Menus/MenuShareFolder.aspx?" + Context.Request.QueryString.ToString());
            }
            else
            {
                Response.Redirect("~/Menus/MenuItemFileFolder.aspx?" + Context.Request.QueryString.ToString());
            }
        }

        //Passage des information du jour au script javascript. Pour déterminer le dernier mois avec images.
        if (!Page.ClientScript.IsStartupScriptRegistered("initFilesByDateDictionary"))
        {
            StringBuilder sScript = new StringBuilder();
            sScript.Append("<script type=\"text/javascript\">\n var g_filesbydate = ");
            // The date dictionary is serialized with Json.NET into the global g_filesbydate.
            sScript.Append(JsonConvert.SerializeObject(filesByDate));
            sScript.Append(";\n</script>");
            // The startup script key means the block is emitted only once for the page.
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "initFilesByDateDictionary", sScript.ToString());
        }

        //Pass culture information that we can't get directly from javascrip to the js
        if (!Page.ClientScript.IsStartupScriptRegistered("ZalviRoCalResources"))
        {
            StringBuilder sScript = new StringBuilder();

            sScript.Append("<script type=\"text/javascript\">\n");

            //Tableau des abbreviation des jours
            JArray tabDaysMin = new JArray();
            // Index order follows JavaScript Date.getDay, where 0 is Sunday.
            tabDaysMin.Add(Resources.Calendar.DaySundayMin);//0==Dimanche
            tabDaysMin.Add(Resources.Calendar.DayMondayMin);//1
            tabDaysMin.Add(Resources.Calendar.DayTuesdayMin);//2
            tabDaysMin.Add(Resources.Calendar.DayWednesdayMin);//3
            tabDaysMin.Add(Resources.Calendar.DayThursdayMin);//4
            tabDaysMin.Add(Resources.Calendar.DayFridayMin);//5
            tabDaysMin.Add(Resources.Calendar.DaySaturdayMin);//6

            sScript.Append("_dayMinNames = ");
            sScript.Append(tabDaysMin.ToString());
            sScript.Append(";\n");

            //Tableau des noms des mois
            JArray tabmonth = new JArray();
            // Months are zero-based, like JavaScript Date.getMonth.
            tabmonth.Add(Resources.Calendar.MonthJanuary);//0
            tabmonth.Add(Resources.Calendar.MonthFebruary);//1
            tabmonth.Add(Resources.Calendar.MonthMarch);//2
            tabmonth.Add(Resources.Calendar.MonthApril);//3
            tabmonth.Add(Resources.Calendar.MonthMay);//4
            tabmonth.Add(Resources.Calendar.MonthJune);//5
            tabmonth.Add(Resources.Calendar.MonthJuly);//6
            tabmonth.Add(Resources.Calendar.MonthAugust);//7
            tabmonth.Add(Resources.Calendar.MonthSeptember);//8
            tabmonth.Add(Resources.Calendar.MonthOctober);//9
            tabmonth.Add(Resources.Calendar.MonthNovember);//10
            tabmonth.Add(Resources.Calendar.MonthDecember);//11

            sScript.Append("_monthNames = ");
            sScript.Append(tabmonth.ToString());
            sScript.Append(";\n");

            // le premier jour de la semaine au bout du compte c'est une langue mais choisir une langue spécifique à donner en fonction..
            sScript.Append("_firstDayWeek = ");
            // Appended unquoted, so the resource value is emitted as a bare JavaScript expression,
            // e.g. 1.
            sScript.Append(Resources.Calendar.FirstDay);
            sScript.Append(";\n</script>");

            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoCalResources", sScript.ToString());

        }

        //On initialise la date courante:
        string currentDate = DateTime.Now.ToString("yyyyMMdd");


        // Si on n'a pas de minDate ou si minDate est supèrieure à la date courante, currentDate est la date courante sinon currentDate est minDate
        if (minDate == string.Empty || (Convert.ToInt32(minDate) > Convert.ToInt32(currentDate)))
        {
            // yyyyMMdd strings compare numerically in date order and fit in an int, e.g. a minDate
            // of 20991231 later than today is replaced by today.
            minDate = currentDate;
        }
        string sCurrentDate = minDate;
        string sCurrentView = "month";

        // Regarde si on est venu d'un autre endroit qui a un datefolder et met a jour la date si c'est le cas
        if (Request.UrlReferrer != null)
        {
            // A referrer query with a date item overrides the starting date, and one with a view
            // type overrides the default "month".
            string sUrlDateItem = DVQS.GetDateItem(System.Web.HttpUtility.ParseQueryString(Request.UrlReferrer.Query));
            if (sUrlDateItem != null)
            {
                sCurrentDate = sUrlDateItem;
            }

            string sUrlViewItem = DVQS.GetFromViewType(System.Web.HttpUtility.ParseQueryString(Request.UrlReferrer.Query));
            if (sUrlViewItem != null)
            {
                sCurrentView = sUrlViewItem;
            }
        }

        //set control currentDate for js
        StringBuilder hiddenInfo = new StringBuilder();
        // Values are attribute-encoded because they can come from the referrer's query string.
        string sInput = string.Format("<input type=\"hidden\" id=\"currentDate\" value=\"{0}\"/>", HttpUtility.HtmlAttributeEncode(sCurrentDate));
        hiddenInfo.Append(sInput);

        sInput = string.Format("<input type=\"hidden\" id=\"currentView\" value=\"{0}\"/>", HttpUtility.HtmlAttributeEncode(sCurrentView));
        hiddenInfo.Append(sInput);

        //read more about Literal => here :http://support.microsoft.com/kb/316112/en-us
        zalviroCalendarFolder.Controls.Add(new LiteralControl(hiddenInfo.ToString()));

        var menuid = MenuID;
        var id = MenuItemID;
        
        DVMenu menu1 = DWState.DVUser.GetMenu(menuid);
        // Null unless the item is a shared folder; it is passed to GetMenuFileItemLink.
        DVMenuItem menuitem = this.MenuItem;
        List<DWMenuItems.MenuLink> items = new List<DWMenuItems.MenuLink>();
        // Normal mode starts with home, section and menu, and the item and file paths are added
        // below. Nav=2 mode gets only one link.
        if (!CalendarToolbar)
        {
            items.Add(DWState.GetHomeRootLink());
            items.Add(DWState.GetCurrentNavMenuSectionLink());
            items.Add(DWMenuItems.GetMenuLink(menu1));
        }
        else if (FileItemID == string.Empty)
        {
            // At the folder root the last menu item on the path is the only link.
            DVMenuItem lastMenu = MenuItemPath.Last();
            items.Add(DWMenuItems.GetMenuItemLink(menu1, lastMenu, string.Empty, Request));
        }
        else
        {
            // An empty file path, such as a group name alone, falls back to the menu item link.
            DVFileItem lastFile = MenuFileItemPath.LastOrDefault();
            if (lastFile == null)
                items.Add(DWMenuItems.GetMenuItemLink(menu1, MenuItemPath.Last(), string.Empty, Request));
            else
                items.Add(DWMenuItems.GetMenuFileItemLink(menu1, menuitem, lastFile, string.Empty, Request));
        }

        var result = from lnk in items
                     select new { text = lnk.Text, url = lnk.URL, target = lnk.target };


        if (!CalendarToolbar)
        {
            // Union drops duplicate links, because anonymous type instances compare equal when
            // text, url and target all match.
            result = result.Union(MenuItemPath.Select(itm => {
                    var mllnk = DWMenuItems.GetMenuItemLink(menu1, itm, string.Empty, Request);
                    return new
                    {
                        text = mllnk.Text,
                        url = mllnk.URL,
                        target = mllnk.target
                    };
                })
            ).Union(MenuFileItemPath.Select(fileItem =>
                {
                    var mllnk = DWMenuItems.GetMenuFileItemLink(menu1, menuitem, fileItem, string.Empty, Request);
                    return new
                    {
                        text = mllnk.Text,
                        url = mllnk.URL,
                        target = mllnk.target
                    };
                }));
        }

        if (DateFolder != null)
        {
            string scurrentdate = DateFolder;
            // Eight characters are a day, e.g. "20240315" shown as a culture short date. Six are a
            // month, e.g. "202403" shown as "03/2024" with the culture's separator. Any other
            // length is shown as is.
            switch (DateFolder.Length)
            {
                case 8:
                    DateTime date = DateTime.ParseExact(DateFolder, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    scurrentdate = date.ToShortDateString();
                    break;
                case 6:
                    scurrentdate = DateTime.ParseExact(DateFolder, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture).ToString("MM" + System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator + "yyyy");
                    break;
                default:
                    break;
            }
            // The date link is appended last, so it also supplies the page title.
            result = result.Concat(new[] { 
                new { text = scurrentdate, url = this.Context.Request.Url.ToString(), target = "viewContent" }
            });

        }
        ctrlNavBar.DataSource = result;
        ctrlNavBar.DataBind();
        if (CalendarToolbar)
        {
            // In nav=2 mode the bar hides the current user control and the favorite button.
            ctrlNavBar.ShowCurrentUserCtrl = false;
            ctrlNavBar.ShowFavoriteButton = false;
        }
        // The title comes from the last link: the date, file, menu item or menu link.
        Page.Title = DVWEB.DWDisplay.BuildPageTitle(result.Last().text);
    }
}
