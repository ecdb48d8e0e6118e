/*
 * Renders a calendar view of a shared folder's files, grouped by date. On a first request,
 * Page_Load resolves the menu, shared item and file item named by the query string and logs the
 * access. It then collects the files by date and redirects to a folder page when only subfolders
 * exist. Otherwise it emits script globals with that data and the localized calendar strings,
 * writes hidden inputs giving the initial date and view, and builds the navigation bar. The
 * properties below re-read the query string on each access, and the ones that parse MenuItemID
 * with long.Parse throw when it is missing or not numeric.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class DVWEB_Menus_MenuCalendarSharedFolder : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The theme has to be set in PreInit, before controls are built.
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        // Culture is set up by DWWebInfo before the base call runs.
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // All output is built on the first request only.
        if (IsPostBack)
        {
            return;
        }

        // Page methods are enabled on the master page's ScriptManager, which must carry the ID
        // ScriptManager1.
        ScriptManager oScriptMgr = (ScriptManager)Master.FindControl("ScriptManager1");
        oScriptMgr.EnablePageMethods = true;

        // Recharger le dictionnaire des items du menu
        DVMenu oMenu = null;
        DVMenuSharedFolderItem oSharedItem = null;
        DVMenuItem oItem = null;
        DVFileItem oFileItem = null;
        DVFileItem oFileItem2 = null;
        DVMenuItem oParentItem = null;

        // The "folder" argument and true (reload shared folders) pick the shared folder, and the
        // file item under it, from the query string ids.
        DWDisplay.GetMenuItem(DWState.DVUser, DWState.DVUser.DVMenus, MenuID, MenuItemID, FileItemID, "folder", null, null,
            true,
            ref oMenu, ref oSharedItem, ref oItem, ref oFileItem, ref oFileItem2, ref oParentItem);

        // Log access
        if (oSharedItem != null)
        {
            // Access is logged only when a shared folder item was resolved. The client address
            // goes through the reverse proxy helper.
            DVLeo.SendLeoMenuItemAccess(new DVLeoItemAccessParam
            {
                Time = DateTime.Now,
                User = DWState.DVUser.User,
                IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(this.Context.Request),
                CnxID = DWState.LeoCnxID,
                MenuID = MenuID,
                MenuItemID = MenuItemID,
                MenuItemPath = oSharedItem.ItemPath,
                MenuItemName = oSharedItem.Text,
                MenuItemType = "CalendarSharedFolder",
                Url = this.Context.Request.Url.OriginalString
            });
        }

        // Construire la liste des dates de fichiers existantes
        String firstDateStr = string.Empty;
        int nbFolders = 0;
        int nbFiles = 0;

        // Besides the dictionary keyed by date string, the call fills firstDateStr, nbFolders and
        // nbFiles through ref.
        Dictionary<String, DateFilesInfos> oFilesByDate = DWMenuItems.GetFilesbyDate(this.Context,
            oMenu, oSharedItem, oFileItem2,
            CalendarToolbar,
            ref firstDateStr,
            ref nbFolders,
            ref nbFiles);

        // Re-direct to the other page if there is no file 
        if ((oFilesByDate.Count == 0) && (nbFolders > 0) && (nbFiles == 0))
        {
            // Counts path components split on '/'. For example, "a/b" gives 2, and an empty path
            // gives 1.
            int nbFileComponents = FileItemID.Split(System.IO.Path.AltDirectorySeparatorChar).Length;
            // An empty path, or a group shared folder at its top component, goes to the share
            // folder page. Deeper paths go to the file folder page. The query string is passed on
            // unchanged, and the one-argument Redirect ends the response, so nothing below runs.
            if ((FileItemID == string.Empty) || (oSharedItem.IsGroupSharedFolder && (nbFileComponents == 1)))
            {
                // No file item and one group folder
                Response.Redirect("~/Menus/MenuShareFolder.aspx?" + this.Context.Request.QueryString); ;
            }
            else
            {
                // There are existing subfolders
                Response.Redirect("~/Menus/MenuItemFileFolder.aspx?" + this.Context.Request.QueryString); ;
            }
        }

        // Pass the dictionary to the client    
        if (!Page.ClientScript.IsStartupScriptRegistered("initFilesByDateDictionary"))
        {
            // Defines the global g_filesbydate as the JSON of the date dictionary for the client
            // calendar script.
            StringBuilder oSB = new StringBuilder();
            oSB.Append("<script type=\"text/javascript\">\n var g_filesbydate = ");
            String json = JsonConvert.SerializeObject(oFilesByDate);
            oSB.Append(json);
            oSB.Append(";\n</script>");
            // The registration key keeps the script from being emitted twice.
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "initFilesByDateDictionary", oSB.ToString());
        }

        // Pass the strings constants to the client    
        if (!Page.ClientScript.IsStartupScriptRegistered("ZalviRoCalResources"))
        {
            StringBuilder oSBResource = new StringBuilder();
            oSBResource.Append("<script type=\"text/javascript\">\n");

            // Day names
            JArray arrDayNames = new JArray();
            // Day names are added in order from Sunday to Saturday.
            arrDayNames.Add(Resources.Calendar.DaySundayMin);
            arrDayNames.Add(Resources.Calendar.DayMondayMin);
            arrDayNames.Add(Resources.Calendar.DayTuesdayMin);
            arrDayNames.Add(Resources.Calendar.DayWednesdayMin);
            arrDayNames.Add(Resources.Calendar.DayThursdayMin);
            arrDayNames.Add(Resources.Calendar.DayFridayMin);
            arrDayNames.Add(Resources.Calendar.DaySaturdayMin);
            oSBResource.Append("_dayMinNames = ");
            oSBResource.Append(arrDayNames.ToString());
            oSBResource.Append(";\n");
            // Month names
            JArray arrMonthNames = new JArray();
            // Month names are added in order from January to December.
            arrMonthNames.Add(Resources.Calendar.MonthJanuary);
            arrMonthNames.Add(Resources.Calendar.MonthFebruary);
            arrMonthNames.Add(Resources.Calendar.MonthMarch);
            arrMonthNames.Add(Resources.Calendar.MonthApril);
            arrMonthNames.Add(Resources.Calendar.MonthMay);
            arrMonthNames.Add(Resources.Calendar.MonthJune);
            arrMonthNames.Add(Resources.Calendar.MonthJuly);
            arrMonthNames.Add(Resources.Calendar.MonthAugust);
            arrMonthNames.Add(Resources.Calendar.MonthSeptember);
            arrMonthNames.Add(Resources.Calendar.MonthOctober);
            arrMonthNames.Add(Resources.Calendar.MonthNovember);
            arrMonthNames.Add(Resources.Calendar.MonthDecember);
            oSBResource.Append("_monthNames = ");
            oSBResource.Append(arrMonthNames.ToString());
            oSBResource.Append(";\n");
            // First day
            oSBResource.Append("_firstDayWeek = ");
            // FirstDay is written without quotes, so the resource must hold a valid script literal
            // such as a number.
            oSBResource.Append(Resources.Calendar.FirstDay);
            oSBResource.Append(";\n</script>");

            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoCalResources", oSBResource.ToString());
        }

        // Determine the current date and view
        string currentDate = DateTime.Now.ToString("yyyyMMdd");
        // Both values are compared as yyyyMMdd integers, so later dates compare greater. With no
        // files, or a first file dated after today, the calendar opens on today.
        if ((firstDateStr == string.Empty) || (Convert.ToInt32(firstDateStr) > Convert.ToInt32(currentDate)))
        {
            firstDateStr = currentDate;    // Start from current date if no files or first date is in the future
        }

        String initialDate = firstDateStr;
        String initialView = "month";

        // A date or view found in the referring page's query string overrides the defaults, so
        // going back restores where the user was.
        if (Request.UrlReferrer != null)
        {
            NameValueCollection oQueryStrings = HttpUtility.ParseQueryString(Request.UrlReferrer.Query);

            String sDateItem = DVQS.GetDateItem(oQueryStrings);
            if (sDateItem != null)
            {
                initialDate = sDateItem;
            }
            // Determine the initial view
            String sFromView = DVQS.GetFromViewType(oQueryStrings);
            if (sFromView != null)
            {
                initialView = sFromView;
            }
        }

        ////////////////////////////////////////////////
        // Output the HTML for this dynamic control
        StringBuilder oSB2 = new StringBuilder();
        // Both values are attribute-encoded into hidden inputs with fixed ids for the client
        // script.
        String sHTML = String.Format("<input type=\"hidden\" id=\"currentDate\" value=\"{0}\"/>", HttpUtility.HtmlAttributeEncode(initialDate));
        oSB2.Append(sHTML);

        // Output the current view (month/week/day)
        sHTML = String.Format("<input type=\"hidden\" id=\"currentView\" value=\"{0}\"/>", HttpUtility.HtmlAttributeEncode(initialView));
        oSB2.Append(sHTML);

        zalviroCalendarFolder.Controls.Add(new LiteralControl(oSB2.ToString()));

        // Update the NavBar Links
        string sMenuID = MenuID;
        string sFolderID = MenuItemID;

        DVMenu oDVMenu = DWState.DVUser.GetMenu(sMenuID);
        DVMenuItem itm = MenuItem;

        var links = new List<DWMenuItems.MenuLink>();
        // In toolbar mode (nav=2) the home, section and menu links are left out, and only the
        // current item's link is shown.
        if (!CalendarToolbar)
        {
            // Add root link
            links.Add(DWState.GetHomeRootLink(""));

            // Add current nav link
            links.Add(DWState.GetCurrentNavMenuSectionLink(""));

            // Add menu link
            links.Add(DWMenuItems.GetMenuLink(oDVMenu, ""));
        }

        if (CalendarToolbar)
        {
            // With no relative path, the link points to the last item of the menu item path.
            if (FileItemID == string.Empty)
            {
                // Root item
                DVMenuItem oCurItem = MenuItemPath.Last();
                links.Add(DWMenuItems.GetMenuItemLink(oDVMenu, oCurItem, "", Request));
            }
            else
            {
                // File item
                DVFileItem oCurFileItem = MenuFileItemPath.LastOrDefault();
                if (oCurFileItem != null)
                {
                    links.Add(DWMenuItems.GetMenuFileItemLink(oDVMenu, itm, oCurFileItem, "", Request));
                }
                else
                {
                    links.Add(DWMenuItems.GetMenuItemLink(oDVMenu, MenuItemPath.Last(), "", Request));
                }
            }
        }

        var x = from lnk in links select new { lnk.Text, lnk.URL, lnk.target };

        if (!CalendarToolbar)
        {
            // Union removes repeated links, because anonymous objects compare equal when Text, URL
            // and target all match.
            x = x.Union(from itm1 in MenuItemPath let lnk = DWMenuItems.GetMenuItemLink(oDVMenu, itm1, "", Request) select new { lnk.Text, lnk.URL, lnk.target })
                    .Union(from fileItem in MenuFileItemPath let lnk = DWMenuItems.GetMenuFileItemLink(oDVMenu, itm, fileItem, "", Request) select new { lnk.Text, lnk.URL, lnk.target });
        }

        if (DateFolder != null)
        {
            String sFolderLabel = DateFolder;
            // A six-character value is read as yyyyMM and shown as MM, the culture's date
            // separator, then yyyy. An eight-character value is read as yyyyMMdd and shown as the
            // culture's short date. Any other length is shown as it is, and a six- or
            // eight-character value that is not a valid date makes ParseExact throw.
            switch (DateFolder.Length)
            {
                case 6:
                    sFolderLabel = DateTime.ParseExact(DateFolder, "yyyyMM", CultureInfo.InvariantCulture).ToString(@"MM" + CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator + "yyyy");
                    break;
                case 8:
                    sFolderLabel = DateTime.ParseExact(DateFolder, "yyyyMMdd", CultureInfo.InvariantCulture).ToShortDateString();
                    break;
            }

            // Add year/month/day item
            x = x.Concat(new[] { new { Text = sFolderLabel, URL = this.Context.Request.Url.ToString(), target = "viewContent" } });
        }
            
        ctrlNavBar.DataSource = x;
        ctrlNavBar.DataBind();

        if (CalendarToolbar)
        {
            // Toolbar mode also hides the user control and the favorite button.
            ctrlNavBar.ShowCurrentUserCtrl = false;
            ctrlNavBar.ShowFavoriteButton = false;
        }
        // x always has at least one link, three in normal mode and one in toolbar mode, so Last()
        // finds an element.
        this.Page.Title = DWDisplay.BuildPageTitle(x.Last().Text);
    }

    protected String DateFolder
    {
        // Null when the query string names no date folder.
        get { return DVQS.GetDateFolder(Request.QueryString); }
    }



    protected DVMenuFolderItem MenuItemFolder
    {
        get
        {
            String sMenuID = MenuID;
            long lMenuItemID = long.Parse(MenuItemID);

            DVMenu oDvMenu = DWState.DVUser.GetMenu(sMenuID);

            // The cast throws if the item found is not a folder item.
            return (DVMenuFolderItem)oDvMenu.GetMenuItem(lMenuItemID);
        }
    }

    protected String MenuID
    {
        get { return DVQS.GetMenuAlias(Request.QueryString); }
    }

    protected String MenuItemID
    {
        get { return DVQS.GetMenuItemId(Request.QueryString); }
    }

    protected String FileItemID
    {
        get
        {
            string sRelPath = DVQS.GetRelativePath(Request.QueryString);
            // A missing path becomes empty, so callers can compare it with string.Empty and split
            // it.
            if (sRelPath == null)
            {
                sRelPath = string.Empty;
            }
            return sRelPath;
        }
    }

    protected DVMenuItem MenuItem
    {
        get
        {
            String sMenuID = MenuID;
            long lMenuItemID = long.Parse(MenuItemID);

            // Returns null unless the item found is a shared folder item.
            DVMenuItem itm = DWState.DVUser.GetMenu(sMenuID).GetMenuItem(lMenuItemID, FileItemID);
            if (itm is DVMenuSharedFolderItem)
            {
                return itm;
            }

            return null;
        }
    }
    protected List<DVMenuItem> MenuItemPath
    {
        get
        {
            String sMenuID = MenuID;
            long lMenuItemID = long.Parse(MenuItemID);

            return DWState.DVUser.GetMenu(sMenuID).GetMenuItemPath(lMenuItemID, FileItemID);
        }
    }

    protected List<DVFileItem> MenuFileItemPath
    {
        get
        {
            String sMenuID = MenuID;
            long lMenuItemID = long.Parse(MenuItemID);

            DVMenuItem itm = DWState.DVUser.GetMenu(sMenuID).GetMenuItem(lMenuItemID, FileItemID);
            if (itm is DVMenuSharedFolderItem)
            {
                DVMenuSharedFolderItem oDVSFItm = (DVMenuSharedFolderItem)itm;
                String relativePath = FileItemID;

                // For group shared folders, the path goes through PathRemoveComponent with index 0
                // before the lookup.
                if (oDVSFItm.IsGroupSharedFolder)
                {
                    relativePath = DVMenuSharedFolderItem.PathRemoveComponent(FileItemID,0);
                }

                if (relativePath.Length > 0)
                {
                    return oDVSFItm.GetMenuItemPath(relativePath, DWState.DVUser);
                }
            }
            // The list is empty when the item is not a shared folder or the remaining path is
            // empty.
            return new List<DVFileItem>();
        }
    }     

    protected bool CalendarToolbar
    {
        // Toolbar mode is on only when the nav query value is exactly "2".
        get { return DVQS.GetNav(Request.QueryString) == "2"; }
    }
}
