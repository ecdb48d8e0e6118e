/*
 * Resolves the menu item or shared-folder file named in the query string, records an access event
 * for it, and shows its content in an iframe under a breadcrumb bar. Page_Load runs only on the
 * first request. It forwards the whole query string to Display.ashx. Devices accepted by
 * Global.IsHandledDevice get a client-side redirect to that URL. For all other requests it sends
 * the access record, builds either a calendar breadcrumb or the standard one, binds ctrlNavBar and
 * points the iframe at the handler. Both paths end in UpdateFilesLocationsForBrowsing, which sets
 * the calendar previous/next/parent buttons. The query-string properties and the two path
 * properties are recomputed each time they are read, so repeated reads repeat the lookups.
 */
using DVBLL;
using DVWEB;
using DVBLL_Global = DVBLL.DVBLL_Global;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;

/// <summary>
/// Setting menu browse, calendar navigation and shortcut from previous calendar item
/// </summary>
public partial class DVWEB_Menus_Display : System.Web.UI.Page
{
    /// <summary>
    /// Page.Theme can only be assigned during PreInit, so the cookie theme is applied here rather
    /// than in Page_Load.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        // Runs in the page's culture hook, before controls load, so any culture the helper sets is
        // in place before GetDateFolderMenuLink formats dates.
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Do not use this webpage again for browsing (unless a doPostBack event)
        if (IsPostBack)
        {
            // Nothing below runs on a postback: no access record is sent, and the links, iframe
            // source and calendar buttons are not rebuilt.
            return;
        }

        // The incoming query string is forwarded unchanged, so every parameter read by the
        // properties below also reaches the handler; "?a=1&b=2" becomes "Display.ashx?a=1&b=2".
        string contentURL = "Display.ashx?" + Request.QueryString.ToString();

        // SerializeObject turns the URL into a quoted, escaped JavaScript string literal.
        // location.replace navigates without leaving this page in the browser history.
        if (Global.IsHandledDevice(Request.UserAgent))
        {
            // Redirect to the standard dvweb page
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "relocate", "window.location.replace(" + JsonConvert.SerializeObject(contentURL) +");", true);
            // On the redirect path the calendar buttons are still prepared, but no access record
            // is sent and no breadcrumb is bound.
            UpdateFilesLocationsForBrowsing();
            return;
        }

        // LEO :==> Access to menu item
        DVMenu dvMenuFound = null;
        DVMenuSharedFolderItem dvMenuSharedFolderItem = null;
        DVMenuItem dvMenuItem = null;
        DVFileItem dvFileItem = null;
        DVFileItem dvFolderItem = null;

        DVMenuItem mnuItem = null;

        DVUser dvUser = DWState.DVUser;
        bool refreshNow = false;

        // GetMenuItem fills the ref variables. This method later reads only mnuItem and
        // dvFolderItem for the access record, and dvMenuItem for file links. refreshNow is always
        // false here.
        DWDisplay.GetMenuItem(dvUser, dvUser.DVMenus, MenuID, MenuItemID, FileItemID, FileItemType, MenuItemType, MenuItemName, refreshNow, ref dvMenuFound, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFolderItem, ref mnuItem);

        // The menu item takes priority. If it exists but its type has no description, nothing is
        // sent, because the folder branch is an else-if. If neither item was found, no record is
        // sent.
        if (mnuItem != null)
        {
            string dvMenuItemType = DWMenuItems.GetDescItemType(mnuItem.SECHLPSXItemType, true);
            if (dvMenuItemType != null)
            {
                // The client address comes from the reverse-proxy helper rather than directly from
                // the request, and the URL is the request's original string.
                DVLeoItemAccessParam dvLeoItemAccessParam = new DVLeoItemAccessParam
                {
                    Time = DateTime.Now,
                    User = DWState.DVUser.User,
                    IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(this.Context.Request),
                    CnxID = DWState.LeoCnxID,
                    MenuID = this.MenuID,
                    MenuItemID = this.MenuItemID,
                    MenuItemPath = mnuItem.ItemPath,
                    MenuItemName = mnuItem.Text,
                    MenuItemType = dvMenuItemType,
                    Url = this.Context.Request.Url.OriginalString,
                };
                DVLeo.SendLeoMenuItemAccess(dvLeoItemAccessParam);
            }
        }
        else if (dvFolderItem != null)
        {
            // MenuItemType is "GoogleDashboard" when the folder item's extension, lowercased, is
            // ".xgc", and "File" for any other extension.
            DVLeoItemAccessParam dvLeoItemAccessParam = new DVLeoItemAccessParam
            {
                Time = DateTime.Now,
                User = DWState.DVUser.User,
                IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(this.Context.Request),
                CnxID = DWState.LeoCnxID,
                MenuID = this.MenuID,
                MenuItemID = this.MenuItemID,
                MenuItemPath = dvFolderItem.ItemPath,
                MenuItemName = dvFolderItem.FileName,
                MenuItemType = dvFolderItem.Extension.ToLower() == ".xgc" ? "GoogleDashboard" : "File",
                Url = this.Context.Request.Url.OriginalString,
            };
            DVLeo.SendLeoMenuItemAccess(dvLeoItemAccessParam);
        }
        // <== LEO : Access to menu item

        DWState.NavMenuState = DVNavMenuState.Browse;

        // The same menu instance backs every link built below, in both the calendar and the
        // standard branch.
        DVMenu dvMenu = DWState.DVUser.GetMenu(MenuID);
        List<DWMenuItems.MenuLink> lnkCollection = new List<DWMenuItems.MenuLink>();

        // The calendar breadcrumb is used only when the nav parameter is exactly "2", and it
        // contains only calendar levels, with no home or section links.
        if (CalendarToolbar)
        {
            // With a single file item in the path, the calendar root is the last menu item.
            // Otherwise the root is the second-to-last file item. For a path [year folder, month
            // folder], index Count - 2 = 0 selects the year folder.
            if (MenuFileItemPath.Count == 1)
            {
                // It's the parent item calendar !
                DVMenuItem dvMenuItemCalendarRoot = MenuItemPath.Last();

                lnkCollection.Add(DWMenuItems.GetMenuItemLink(dvMenu, dvMenuItemCalendarRoot, "", Request));
            }
            else
            {
                // It's a "Year" or a "Month" parent item calendar !
                DVFileItem dvFileItemCalendarRoot = MenuFileItemPath[MenuFileItemPath.Count - 2];
                lnkCollection.Add(DWMenuItems.GetMenuFileItemLink(dvMenu, dvMenuItem, dvFileItemCalendarRoot, "", Request));
            }

            if (DateFolder != null)
            {
                // GetRange(0, Count - 1) drops the last element, which is the item being
                // displayed, leaving only its enclosing folders.
                List<DVFileItem> dvFileItemFolder = MenuFileItemPath.GetRange(0, MenuFileItemPath.Count - 1);
                DWMenuItems.MenuLink dvFolderLink = GetDateFolderMenuLink(dvMenu, dvMenuItem, dvFileItemFolder);
                lnkCollection.Add(dvFolderLink);
            }
            DVFileItem dvFileItemParent = MenuFileItemPath.Last();
            DWMenuItems.MenuLink currFolderLink = DWMenuItems.GetMenuFileItemLink(dvMenu, dvMenuItem, dvFileItemParent, "", Request);
            // The last crumb points at the current request URL, so clicking it reloads this
            // display page rather than opening the folder listing.
            currFolderLink.URL = this.Context.Request.Url.ToString();
            lnkCollection.Add(currFolderLink);

            // Each link is projected to an anonymous {Text, URL, target}, the shape the nav bar
            // binds to in both branches.
            var collect = lnkCollection.Select(lnk => new
            {
                Text = lnk.Text,
                URL = lnk.URL,
                target = lnk.target
            });
            ctrlNavBar.DataSource = collect;
            // In calendar mode the nav bar hides the current-user control and the favourite
            // button.
            ctrlNavBar.ShowCurrentUserCtrl = false;
            ctrlNavBar.ShowFavoriteButton = false;
        }
        else
        {
            // The standard breadcrumb starts with home, the current navigation section and the
            // menu, then adds the menu item path.
            lnkCollection.Add(DWState.GetHomeRootLink(""));
            lnkCollection.Add(DWState.GetCurrentNavMenuSectionLink(""));
            lnkCollection.Add(DWMenuItems.GetMenuLink(dvMenu, ""));

            // Union compares anonymous objects by value over Text, URL and target, so a link
            // identical to an earlier one appears only once. The Concat calls further down keep
            // duplicates.
            var collect = lnkCollection.Select(lnk => new
            {
                Text = lnk.Text,
                URL = lnk.URL,
                target = lnk.target
            }).Union(
                MenuItemPath.Select(itm => DWMenuItems.GetMenuItemLink(dvMenu, itm, "", Request)).Select(itm => new
                {
                    Text = itm.Text,
                    URL = itm.URL,
                    target = itm.target
                })
            );

            // Without a date folder, the whole file path is appended. With one, the last file item
            // is replaced by a date-folder crumb followed by the current item, which links to this
            // request.
            if (DateFolder == null)
            {
                collect = collect.Union(
                    MenuFileItemPath.Select(itm => DWMenuItems.GetMenuFileItemLink(dvMenu, dvMenuItem, itm, "", Request))
                        .Select(itm => new { Text = itm.Text, URL = itm.URL, target = itm.target })
                );
            }
            else
            {
                // Check for the "date folder" 
                List<DVFileItem> dvFileItemFolder = MenuFileItemPath.GetRange(0, MenuFileItemPath.Count - 1);
                collect = collect.Union(
                    dvFileItemFolder.Select(itm => DWMenuItems.GetMenuFileItemLink(dvMenu, dvMenuItem, itm, "", Request))
                         .Select(itm => new { Text = itm.Text, URL = itm.URL, target = itm.target })
                );

                var dtFolder = GetDateFolderMenuLink(dvMenu, dvMenuItem, dvFileItemFolder);
                collect = collect.Concat(new[] { new { Text = dtFolder.Text, URL = dtFolder.URL, target = dtFolder.target }, });

                var dvMenuFileItemLink = DWMenuItems.GetMenuFileItemLink(dvMenu, dvMenuItem, MenuFileItemPath.Last(), "", Request);
                collect = collect.Concat(new[] { new { Text = dvMenuFileItemLink.Text, URL = this.Context.Request.Url.ToString(), target = dvMenuFileItemLink.target }, });

            }

            // PageTitle
            Page.Title = DWDisplay.BuildPageTitle(collect.Last().Text);

            // check if item is an executable
            if (mnuItem is DVMenuExeItem)
            {
                // occurs if some process has just been ran
                // execute occurs after refreshing
                // generate a dynamic "Result" link (without execute QS parameter)
                NameValueCollection newQS = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                // ParseQueryString returns a new, writable collection, so removing the exec
                // parameter leaves Request.QueryString untouched.
                DVQS.RemoveExec(newQS);

                List<DWMenuItems.MenuLink> exeNavCollection = new List<DWMenuItems.MenuLink>();
                // only one link in this list (the current "Result")
                exeNavCollection.Add(new DWMenuItems.MenuLink()
                    {
                        Text = "Result",
                        Title = "Result",
                        URL = "~/Menus/Display.aspx" + DVQS.BuildQS(newQS),
                        target = "",
                    });
                // add to the final collection of links
                var collect2 = exeNavCollection
                    .Select(x => new { Text = x.Text, URL = x.URL, target = x.target });
                // Union drops the Result link if an identical {Text, URL, target} link is already
                // present.
                collect = collect.Union(collect2);

            }

            ctrlNavBar.DataSource = collect;
        }

        // Binding happens once, after the DataSource has been set by whichever branch ran.
        ctrlNavBar.DataBind();
        // The iframe loads the handler with the forwarded query string. This page supplies only
        // the surrounding navigation.
        ifrContent.Attributes["src"] = contentURL;

        // Called after binding so the previous, next and parent button settings are applied to the
        // already-bound nav bar.
        UpdateFilesLocationsForBrowsing();
    }

    /// <summary>
    /// Compares the nav parameter to the string "2". Any other value, or a missing one, gives
    /// false.
    /// </summary>
    protected bool CalendarToolbar
    {
        get
        {
            return DVQS.GetNav(Request.QueryString) == "2";
        }
    }

    /// <summary>
    /// Null is treated as "no date folder" by Page_Load.
    /// </summary>
    protected string DateFolder
    {
        get
        {
            return DVQS.GetDateFolder(Request.QueryString);
        }
    }

    /// <summary>
    /// The menu is addressed by its alias parameter. Every property below re-reads
    /// Request.QueryString on each access.
    /// </summary>
    protected string MenuID
    {
        get
        {
            return DVQS.GetMenuAlias(Request.QueryString);
        }
    }

    protected string MenuItemID
    {
        get
        {
            return DVQS.GetMenuItemId(Request.QueryString);
        }
    }

    protected string MenuItemType
    {
        get
        {
            return DVQS.GetItemType(Request.QueryString);
        }
    }

    protected string MenuItemName
    {
        get
        {
            return DVQS.GetItemName(Request.QueryString);
        }
    }

    protected string FileItemID
    {
        get
        {
            return DVQS.GetRelativePath(Request.QueryString);
        }
    }

    protected string FileItemType
    {
        get
        {
            return DVQS.GetType(Request.QueryString);
        }
    }

    /// <summary>
    /// Sets the menu path from parameters in the query string
    /// </summary>
    protected List<DVMenuItem> MenuItemPath
    {
        get
        {
            string sDVMenuAlias = MenuID;
            string sDVMenuItemID = MenuItemID;
            // long.Parse throws if the menu item id parameter is missing or not an integer. Each
            // read of MenuItemPath repeats the menu lookup.
            long lDVMenuItemID = long.Parse(sDVMenuItemID);

            DVMenu dvMenuCurrent = DWState.DVUser.GetMenu(sDVMenuAlias);

            return dvMenuCurrent.GetMenuItemPath(lDVMenuItemID, FileItemID);
        }
    }

    /// <summary>
    /// Sets the menu path from parameters in the query string
    /// </summary>
    protected List<DVFileItem> MenuFileItemPath
    {
        // Returns an empty list when the resolved item is not a shared folder. In that case the
        // calendar branch's Last() and indexing calls have no element to work on.
        get
        {
            string sDVMenuAlias = MenuID;
            string sDVMenuItemID = MenuItemID;
            long lDVMenuItemID = long.Parse(sDVMenuItemID);

            DVMenu dvMenuCurrent = DWState.DVUser.GetMenu(sDVMenuAlias);

            DVMenuItem dvMenuItem = dvMenuCurrent.GetMenuItem(lDVMenuItemID, FileItemID);
            if (dvMenuItem is DVMenuSharedFolderItem)
            {
                DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;

                string strFileItemID = FileItemID;
                if (dvMenuSharedFolderItem.IsGroupSharedFolder)
                {
                    // For group shared folders, component 0 is removed from the relative path and
                    // DirectorySeparatorChar is replaced by '/'. On Windows, "x\y" becomes "x/y".
                    strFileItemID = DVMenuSharedFolderItem.PathRemoveComponent(strFileItemID, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                }

                return dvMenuSharedFolderItem.GetMenuItemPath(strFileItemID, MenuItemType, MenuItemName, DWState.DVUser);
            }
            return new List<DVFileItem>();
        }
    }

    /// <summary>
    /// Builds the breadcrumb for a date folder. It reuses the query string of a file-folder or
    /// shared-folder link, sets the date folder parameter, and retargets the URL to the matching
    /// listing page.
    /// </summary>
    protected DWMenuItems.MenuLink GetDateFolderMenuLink(DVMenu dvMenu, DVMenuItem dvMenuItem, List<DVFileItem> folderItems)
    {
        DWMenuItems.MenuLink folderLink = null;
        string targetURL = string.Empty;

        // Build a MenuLink for the display_date
        if (folderItems.Count > 0)
        {
            // When folders exist, the link is based on the innermost folder and opens in
            // MenuItemFileFolder.aspx.
            folderLink = 
                DWMenuItems.GetMenuFileItemLink(
                    dvMenu, 
                    dvMenuItem, 
                    folderItems.Last(), 
                    "", 
                    Request);
            targetURL = "~/Menus/MenuItemFileFolder.aspx";
        }
        else
        {
            // With no enclosing folder, the link comes from the last menu item and opens in
            // MenuShareFolder.aspx.
            folderLink = 
                DWMenuItems.GetMenuItemLink(
                    dvMenu, 
                    MenuItemPath.Last(), 
                    "", 
                    Request);
            targetURL = "~/Menus/MenuShareFolder.aspx";
        }

        // Get the Query String of the Folder Link Url
        NameValueCollection qs = HttpUtility.ParseQueryString(folderLink.URL.Split(new char[] { '?' })[1]);

        // Set the DateFolder Query String value
        DVQS.SetDateFolder(qs, DateFolder);
        // Only the query string of the base link is kept. The part after the first '?' is parsed,
        // so the base URL must contain one.
        folderLink.URL = targetURL + DVQS.BuildQS(qs);

        // Set the DateTime display format
        string formatText = DateFolder;
        // Eight characters are parsed as yyyyMMdd and shown as the culture's short date. Six are
        // parsed as yyyyMM and shown as MM, the culture's date separator, then yyyy. Any other
        // length is shown unchanged. ParseExact throws when an 8- or 6-character value does not
        // match its format.
        switch (DateFolder.Length)
        {
            case 8:
                DateTime dtDate = DateTime.ParseExact(DateFolder, "yyyyMMdd", CultureInfo.InvariantCulture);
                formatText = dtDate.ToShortDateString();
                break;
            case 6:
                formatText = DateTime.ParseExact(DateFolder, "yyyyMM", CultureInfo.InvariantCulture).ToString("MM" + DateTimeFormatInfo.CurrentInfo.DateSeparator + "yyyy");
                break;
        }
        folderLink.Text = formatText;

        return folderLink;
    }

    /// <summary>
    /// Sets the nav bar's calendar shortcuts, but only when the item is a shared folder shown as a
    /// calendar. For any other item the buttons keep their defaults.
    /// </summary>
    protected void UpdateFilesLocationsForBrowsing()
    {
        string sDVMenuAlias = MenuID;
        string sDVMenuItemID = MenuItemID;
        long lDVMenuItemID = long.Parse(sDVMenuItemID);

        DVMenu dvMenuCurrent = DWState.DVUser.GetMenu(sDVMenuAlias);

        DVMenuItem dvMenuItem = dvMenuCurrent.GetMenuItem(lDVMenuItemID, FileItemID);
        if (dvMenuItem is DVMenuSharedFolderItem)
        {
            DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;
            if (dvMenuSharedFolderItem.ShowAsCalendar)
            {
                ctrlNavBar.ShowNavigationButtons = true;
                
                string strFileItemID = FileItemID;
                if (dvMenuSharedFolderItem.IsGroupSharedFolder)
                {
                    strFileItemID = DVMenuSharedFolderItem.PathRemoveComponent(strFileItemID, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                }
                // The current file is looked up by the same normalized relative path that
                // MenuFileItemPath uses.
                var currFileItem = dvMenuSharedFolderItem.GetMenuItem(strFileItemID, DWState.DVUser, false);

                // The siblings are the children of the parent directory. If the parent cannot be
                // resolved, the shared folder's top-level file items are used instead.
                string parentFileItemID = Path.GetDirectoryName(strFileItemID).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var parentFileItem = dvMenuSharedFolderItem.GetMenuItem(parentFileItemID, DWState.DVUser, false);
                var fileItems = parentFileItem != null ? parentFileItem.Items : dvMenuSharedFolderItem.FileItems;

                // Get the next item
                var isCalendarByDateTime = fileItems.IsCalendarFolderMultiFiles;
                // Next is the sibling with the smallest CalendarDateTime later than the current
                // one. OrderBy is stable, so among equal times the first in source order wins.
                var nextFileItem = isCalendarByDateTime ?
                                        fileItems
                                        .Where(f => f.CalendarFileType == currFileItem.CalendarFileType && f.CalendarDateTime > currFileItem.CalendarDateTime && f.Prefix == currFileItem.Prefix && f.Suffix == currFileItem.Suffix)
                                        .OrderBy(f => f.CalendarDateTime)
                                        .FirstOrDefault() :
                                        fileItems
                                        .Where(f => f.CalendarFileType == currFileItem.CalendarFileType && f.CalendarDateTime > currFileItem.CalendarDateTime)
                                        .OrderBy(f => f.CalendarDateTime)
                                        .FirstOrDefault();

                // Get the previous item
                var prevFileItem = isCalendarByDateTime ?
                                        fileItems
                                        .Where(f => f.CalendarFileType == currFileItem.CalendarFileType && f.CalendarDateTime < currFileItem.CalendarDateTime && f.Prefix == currFileItem.Prefix && f.Suffix == currFileItem.Suffix)
                                        .OrderBy(f => f.CalendarDateTime)
                                        .LastOrDefault() :
                                        fileItems
                                        .Where(f => f.CalendarFileType == currFileItem.CalendarFileType && f.CalendarDateTime < currFileItem.CalendarDateTime)
                                        .OrderBy(f => f.CalendarDateTime)
                                        .LastOrDefault();

                // A Day item's parent is the Month item with the same year and month. A Month
                // item's parent is the Year item with the same year. Any other type leaves the
                // parent null, which disables the parent button.
                DVFileItem parentCalendarItem = null;
                // Get the parent item
                if (currFileItem.CalendarFileType == DVCalendarFileType.Day)
                {
                    // Find month item
                    parentCalendarItem = isCalendarByDateTime ?
                                        fileItems
                                            .Where(f => f.CalendarFileType == DVCalendarFileType.Month && f.CalendarDateTime.Year == currFileItem.CalendarDateTime.Year && f.CalendarDateTime.Month == currFileItem.CalendarDateTime.Month && f.Prefix == currFileItem.Prefix && f.Suffix == currFileItem.Suffix)
                                            .FirstOrDefault() :
                                        fileItems
                                            .Where(f => f.CalendarFileType == DVCalendarFileType.Month && f.CalendarDateTime.Year == currFileItem.CalendarDateTime.Year && f.CalendarDateTime.Month == currFileItem.CalendarDateTime.Month)
                                            .FirstOrDefault();
                }
                else if (currFileItem.CalendarFileType == DVCalendarFileType.Month)
                {
                    // Find Year item
                    parentCalendarItem = isCalendarByDateTime ?
                                             fileItems
                                                .Where(f => f.CalendarFileType == DVCalendarFileType.Year && f.CalendarDateTime.Year == currFileItem.CalendarDateTime.Year && f.Prefix == currFileItem.Prefix && f.Suffix == currFileItem.Suffix)
                                                .FirstOrDefault() :
                                            fileItems
                                                .Where(f => f.CalendarFileType == DVCalendarFileType.Year && f.CalendarDateTime.Year == currFileItem.CalendarDateTime.Year)
                                                .FirstOrDefault();
                }

                // The from-view type and the CalendarToolbar flag are passed into every shortcut
                // URL, so the target page keeps the same view and toolbar mode.
                var fromViewType = DVQS.GetFromViewType(Request.QueryString);
                // A missing neighbour disables its button instead of leaving it without a URL.
                if (prevFileItem != null)
                {
                    // The shortcut URL is built from the file item and the yyyyMMdd date string
                    // derived from it.
                    var yyyyMMddDate = DWDisplay.GetYYYYMMDDDateFromFileItem(prevFileItem);
                    ctrlNavBar.PreviousNavigateUrl = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, dvMenuCurrent, dvMenuItem, prevFileItem, yyyyMMddDate, fromViewType, CalendarToolbar);
                }
                else
                {
                    ctrlNavBar.PreviousEnabled = false;
                }

                if (nextFileItem != null)
                {
                    var yyyyMMddDate = DWDisplay.GetYYYYMMDDDateFromFileItem(nextFileItem);
                    ctrlNavBar.NextNavigateUrl = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, dvMenuCurrent, dvMenuItem, nextFileItem, yyyyMMddDate, fromViewType, CalendarToolbar);
                }
                else
                {
                    ctrlNavBar.NextEnabled = false;
                }

                if (parentCalendarItem != null)
                {
                    var yyyyMMddDate = DWDisplay.GetYYYYMMDDDateFromFileItem(parentCalendarItem);
                    ctrlNavBar.ParentNavigateUrl = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, dvMenuCurrent, dvMenuItem, parentCalendarItem, yyyyMMddDate, fromViewType, CalendarToolbar);
                }
                else
                {
                    ctrlNavBar.ParentEnabled = false;
                }
            }
        }
    }
}
