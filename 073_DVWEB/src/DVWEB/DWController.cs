/*
 * Builds the link models that the menu, folder and calendar pages render, turning menus, menu
 * items and shared-folder files into MenuLink or FileLink objects with text, URL, target and CSS
 * classes. Each URL comes from DWDisplay.BuildURLShortcutBase, which fills a base URL and a
 * query-string collection that DVQS.BuildQS then serializes. When a request is passed in, a nav
 * value of "2" on it is carried into the new link. File lists add delete, rename and share-link
 * settings taken from the shared folder. Calendar views filter or group date-stamped files by a
 * date string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections.Specialized;

using ZalviRo.Security;
using ZalviRo.DataFormat.Converters;
using ZalviRo.RENRINO.Project;
using ZalviRo.Net;
using ZalviRo.Data;
using ZalviRo.Core;
using DVBLL;
using ZalviRo.Driver.Interop;

namespace DVWEB
{
/// <summary>
/// Holds the files that share one calendar date and the URL that date points to. It is never empty,
/// because its only constructor adds the first filename.
/// </summary>
public class DateFilesInfos
{
    public List<string> Filenames { get; set; }
    public string Url{ get; set; }
 
    public DateFilesInfos(string filename, string url)
    {
        Filenames = new List<string>();
        Filenames.Add(filename);
        Url = url;
    }

    public void AddFilename(string filename)
    {
        Filenames.Add(filename);
    }

    public int GetCountFiles()
    {
        return Filenames.Count;
    }
}   

public static class DWMenuItems
{
    /// <summary>
    /// ReportBook is fixed at 6, so the value 5 is unused and later members count on from there:
    /// CubeOlap is 7 and File is 8. Adding a member after ReportBook shifts every value below it.
    /// </summary>
    public enum NodeType
    {
        Unknown,
        Query,
        Report,
        Pivot,
        Cube,
        ReportBook = 6,
        CubeOlap,
        File,
        Folder,
        SharedFolder,
        QueriesFolder,
        ReportsFolder,
        CubesFolder,
        GroupFolder,
        WFVFolder,
        Menu,
        LinkFile,
        URL,
        EBIS,
        DSV,
        StaticQuery,
        StaticReport,
        StaticCube
    }

    /// <summary>
    /// A plain model for one rendered link. The builders here always set AwesomeIco to null and
    /// pass the target through as given, which may be null.
    /// </summary>
    public class MenuLink
    {
        public string ImageUrl { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        public string target { get; set; }
        public string CssClass { get; set; }
        public string AwesomeIco { get; set; }
    }

    /// <summary>
    /// Adds file metadata and per-file rights. The builders here create it with CanDelete and
    /// CanRename false and ShareLink null, and the list methods fill those in afterwards.
    /// </summary>
    public class FileLink : MenuLink
    {
        public long Size { get; set; }
        public DateTime Modification { get; set; }
        public DateTime Creation { get; set; }
        public bool CanDelete { get; set; }
        public bool CanRename { get; set; }
        public string ODataURL { get; set; }
        public bool IsOData { get; set; }
        public string ShareLink { get; set; }
        /// <summary>
        /// Both an empty string and null count as having no share link.
        /// </summary>
        public bool IsShareLink
        {
            get
            {
                return !string.IsNullOrEmpty(ShareLink);
            }
        }
        public string FileName { get; set; }

    }

    /// <summary>
    /// Remembers the raw query string it was built from. IsCorresponding compares that string
    /// exactly, so any change to a parameter's value or order makes the list count as different.
    /// </summary>
    public class MenuLinkList : List<MenuLink>
    {
        private string _key;

        public MenuLinkList(HttpContext context)
        {
            _key = context.Request.QueryString.ToString();
        }

        public bool IsCorresponding(HttpContext context)
        {
            return _key == context.Request.QueryString.ToString();
        }
    }

    #region Private Helper Methods

    /// <summary>
    /// Matches exact runtime types, so a subclass of a listed type falls through to Unknown.
    /// DVFileItem and DVGroupFolderItem both map to File. A null argument throws
    /// NullReferenceException at the first GetType call.
    /// </summary>
    public static NodeType GetNodeType(object o)
    {
        if (o.GetType() == typeof(DVMenu))
            return NodeType.Menu;
        else if (o.GetType() == typeof(DVMenuFolderItem))
            return NodeType.Folder;
        else if (o.GetType() == typeof(DVMenuSharedFolderItem))
            return NodeType.SharedFolder;
        else if (o.GetType() == typeof(DVMenuQueryItem))
            return NodeType.Query;
        else if (o.GetType() == typeof(DVMenuReportItem))
            return NodeType.Report;
        else if (o.GetType() == typeof(DVMenuPivotItem))
            return NodeType.Pivot;
        else if (o.GetType() == typeof(DVMenuCubeItem))
            return NodeType.Cube;
        else if (o.GetType() == typeof(DVMenuReportBookItem))
            return NodeType.ReportBook;
        else if (o.GetType() == typeof(DVMenuCubeOlapItem))
            return NodeType.CubeOlap;
        else if (o.GetType() == typeof(DVMenuStaticQueryItem))
            return NodeType.StaticQuery;
        else if (o.GetType() == typeof(DVMenuStaticReportItem))
            return NodeType.StaticReport;
        else if (o.GetType() == typeof(DVMenuStaticCubeItem))
            return NodeType.StaticCube;
        else if (o.GetType() == typeof(DVMenuLinkFileItem))
            return NodeType.LinkFile;
        else if (o.GetType() == typeof(DVMenuURLItem))
            return NodeType.URL;
        else if (o.GetType() == typeof(DVMenuEBISItem))
            return NodeType.EBIS;
        else if (o.GetType() == typeof(DVMenuDSVItem))
            return NodeType.DSV;
        else if (o.GetType() == typeof(DVFileItem))
            return NodeType.File;
        else if (o.GetType() == typeof(DVGroupFolderItem))
            return NodeType.File;
        return NodeType.Unknown;

    }

    /// <summary>
    /// Security folders, groups and users count as folders, along with the plain, group and WFV
    /// folder types. Every other file type returns false.
    /// </summary>
    public static bool IsFolder(DVFileItem file)
    {
        switch (file.Type)
        {
            case DVFileItemType.Folder:
            case DVFileItemType.GroupFolder:
            case DVFileItemType.WFVFolder:
            case DVFileItemType.SecurityFolder:
            case DVFileItemType.SecurityGroup:
            case DVFileItemType.SecurityUser:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Menus, folders and shared folders are always containers. File nodes are decided by the
    /// overload above from their DVFileItemType. Unknown and every other node type return false.
    /// </summary>
    public static bool IsFolder(object item)
    {
        switch (GetNodeType(item))
        {
            case NodeType.Folder:
            case NodeType.SharedFolder:
            case NodeType.Menu:
                return true;
            case NodeType.File:
            case NodeType.GroupFolder:
                return IsFolder((DVFileItem)item);
            default:
                return false;
        }
    }

    /// <summary>
    /// Looks first for a custom icon under ~/Images/CustomIcos. If that file is missing, it falls
    /// back to the Images folder of the active theme without checking that this file exists. For
    /// icon "a.png" and theme "Blue" with no custom file, the result is the app-absolute form of
    /// ~/App_Themes/Blue/Images/a.png. A null or empty name returns "". This method needs
    /// HttpContext.Current.
    /// </summary>
    private static string GetImageUrl(string iconName)
    {
        if (!string.IsNullOrEmpty(iconName))
        {
            var sb = new System.Text.StringBuilder("~/Images/CustomIcos/");
            sb.Append(iconName);
            if (!System.IO.File.Exists(HttpContext.Current.Request.MapPath(sb.ToString())))
            {
                sb = new System.Text.StringBuilder("~/App_Themes/");
                sb.Append(DWCookie.Theme);
                sb.Append("/Images/");
                sb.Append(iconName);
            }
            return VirtualPathUtility.ToAbsolute(sb.ToString());
        }
        return "";
    }

    /// <summary>
    /// A group folder can never be deleted. Every other item follows the shared folder's CanDelete.
    /// </summary>
    private static bool GetDeleteCapability(DVUser user, DVMenuSharedFolderItem shared, DVFileItem item)
    {
        if (item.Type == DVFileItemType.GroupFolder)
            return false;

        return shared.CanDelete;
    }

    /// <summary>
    /// Group and WFV folders can never be renamed. Every other item follows the shared folder's
    /// CanWrite.
    /// </summary>
    private static bool GetRenameCapability(DVUser user, DVMenuSharedFolderItem shared, DVFileItem item)
    {
        switch (item.Type)
        {
            case DVFileItemType.GroupFolder:
            case DVFileItemType.WFVFolder:
                return false;
            default:
                return shared.CanWrite;
        }
    }

    /// <summary>
    /// Only .csv, .gdt and .pdt items get a link, built in ShareLink mode. The extension comparison
    /// is case-sensitive, so ".CSV" returns null just like any other type.
    /// </summary>
    private static string GetShareLink(DVMenu dvMenu, DVMenuSharedFolderItem dvShared, DVFileItem item)
    {
        string ret = null;
        if (item.Extension == ".csv" || item.Extension == ".gdt" || item.Extension == ".pdt")
        {
            string s = null;
            NameValueCollection nvc = null;
            DWDisplay.BuildURLShortcutBase(dvMenu, dvShared, item, DWShortcutMode.ShareLink, ref s, ref nvc);
            ret = s + DVQS.BuildQS(nvc);
        }
        return ret;
    }

    /// <summary>
    /// Turns a value into a usable class-name fragment: "." becomes "_d_" and "/" becomes "_sl_",
    /// so ".csv" gives "_d_csv". Null gives "_null_", so an item with no extension still gets a
    /// class.
    /// </summary>
    private static string String2HTMLclassname(string s)
    {
        if (s == null)
            return "_null_";
        else
            return s.Replace(".", "_d_").Replace("/", "_sl_");
    }

    /// <summary>
    /// A menu that failed to load gets an "Error" suffix, for example "zalviroMNUTreeNode
    /// zalviroDVMenuError", so styles can mark it.
    /// </summary>
    public static string GetMenuCSSClass(DVMenu mnu)
    {
        if (mnu.LoadingError != null)
            return "zalviroMNUTreeNode zalviro" + mnu.GetType().Name.ToString() + "Error";
        else
            return "zalviroMNUTreeNode zalviro" + mnu.GetType().Name.ToString();
    }
    /// <summary>
    /// The class follows the item's runtime type name, for example "zalviroMNUItemTreeNode
    /// zalviroDVMenuQueryItem". " zalviroCustIco" is added when a custom icon is set.
    /// </summary>
    public static string GetMenuItemCSSClass(DVMenuItem mnuItem)
    {
        if (string.IsNullOrEmpty(mnuItem.CustomIcon))
            return "zalviroMNUItemTreeNode zalviro" + mnuItem.GetType().Name.ToString();
        else
            return "zalviroMNUItemTreeNode zalviro" + mnuItem.GetType().Name.ToString() + " zalviroCustIco";
    }

    /// <summary>
    /// Produces three classes, built from the file type, the extension and the full runtime type
    /// name. Type.ToString gives the namespace-qualified name, whose dots become "_d_". The result
    /// starts with a space.
    /// </summary>
    public static string GetMenuFileItemCSSClass(DVFileItem mnuItem)
    {
        return " zalviroLinkIcon zalviro" + String2HTMLclassname(mnuItem.Type.ToString()) +
                " zalviro" + String2HTMLclassname(mnuItem.Extension) +
                " zalviro" + String2HTMLclassname(mnuItem.GetType().ToString());
    }

    /// <summary>
    /// A top-level menu entry has no image. Its URL comes from BuildURLShortcutBase called with the
    /// menu alone, with no item or file.
    /// </summary>
    public static DWMenuItems.MenuLink GetMenuLink(DVMenu menu, string t)
    {
        NameValueCollection qs = new NameValueCollection();
        string base_url = "";
        DWDisplay.BuildURLShortcutBase(menu, null, null, DWShortcutMode.Standard, ref base_url, ref qs);

        MenuLink link = new MenuLink
        {
            ImageUrl = "",
            Text = menu.Description,
            URL = base_url + DVQS.BuildQS(qs),
            target = t,
            CssClass = GetMenuCSSClass(menu),
            AwesomeIco = null
        };

        return link;
    }

    public static DWMenuItems.MenuLink GetMenuItemLink(DVMenu menu, DVMenuItem item, string t)
    {
        return GetMenuItemLink(menu, item, t, null);
    }

    /// <summary>
    /// For an executable item with a request, the current query string is parsed into a new
    /// writable collection and passed as the starting point, so the request's parameters are
    /// available to BuildURLShortcutBase. Every other item starts from an empty collection.
    /// </summary>
    public static DWMenuItems.MenuLink GetMenuItemLink(DVMenu menu, DVMenuItem item, string t, HttpRequest request)
    {
        string base_url = "";
        NameValueCollection qs = (item is DVMenuExeItem && request != null)
            ? System.Web.HttpUtility.ParseQueryString(request.QueryString.ToString())
            : new NameValueCollection();

        DWDisplay.BuildURLShortcutBase(menu, item, null, DWShortcutMode.Standard, ref base_url, ref qs);

        // Only nav mode "2" is copied from the current request. Any other nav value is left to
        // whatever BuildURLShortcutBase set.
        if (request != null && DVQS.GetNav(request.QueryString) == "2")
        {
            DVQS.SetNav(qs, "2");
        }

        MenuLink link = new MenuLink
        {
            ImageUrl = GetImageUrl(item.CustomIcon),
            URL = base_url + DVQS.BuildQS(qs),
            target = t,
            Text = item.Text,
            CssClass = GetMenuItemCSSClass(item),
            AwesomeIco = null,

        };

        return link;
    }

    /// <summary>
    /// Returns a FileLink typed as MenuLink, which the list methods cast back to FileLink to fill
    /// in rights. When dateFolder is given, it is written into the query string with
    /// DVQS.SetDateFolder.
    /// </summary>
    public static DWMenuItems.MenuLink GetFileItemLink(DVMenu menu, DVMenuSharedFolderItem shared, DVFileItem item, string t, string dateFolder = null, HttpRequest request = null)
    {
        string base_url = "";
        NameValueCollection qs = new NameValueCollection();
        DWDisplay.BuildURLShortcutBase(menu, shared, item, DWShortcutMode.Standard, ref base_url, ref qs);

        if (dateFolder != null)
        {
            DVQS.SetDateFolder(qs, dateFolder);
        }

        if (request != null && DVQS.GetNav(request.QueryString) == "2")
        {
            DVQS.SetNav(qs, "2");
        }


        String fileCSSItem = GetMenuFileItemCSSClass(item);

        // Invalid items still appear, but with a dead "#" link and the zalviroNoValid class. OData is
        // offered only when OData is licensed and the item is a WFV folder.
        FileLink link = new FileLink
        {
            ImageUrl = "",
            Text = item.NameOut != null ? item.NameOut : item.DisplayName,
            Title = item.Description,
            URL = item.IsValid ? (base_url + DVQS.BuildQS(qs)) : "#",
            target = t,
            CssClass = !item.IsValid ? (fileCSSItem + " zalviroNoValid") : fileCSSItem,
            Size = item.FileSize,
            Modification = item.ModificationTime,
            Creation = item.CreationTime,
            CanDelete = false,
            CanRename = false,
            IsOData = Global.IsLicenceOData && item.Type == DVFileItemType.WFVFolder,
            ShareLink = null,
            FileName = item.FileName
        };

        return link;
    }

    public static DWMenuItems.MenuLink GetMenuFileItemLink(DVMenu menu, DVMenuItem item, DVFileItem fileItem, string t)
    {
        return GetMenuFileItemLink(menu, item, fileItem, t, null);
    }

    /// <summary>
    /// Unlike GetFileItemLink, this ignores IsValid and always builds the URL. It also leaves
    /// IsOData and ShareLink at their defaults.
    /// </summary>
    public static DWMenuItems.MenuLink GetMenuFileItemLink(DVMenu menu, DVMenuItem item, DVFileItem fileItem, string t, HttpRequest request)
    {
        string base_url = "";
        NameValueCollection qs = (item is DVMenuExeItem && request != null) ?
            HttpUtility.ParseQueryString(request.QueryString.ToString()) : new NameValueCollection();

        DWDisplay.BuildURLShortcutBase(menu, item, fileItem, DWShortcutMode.Standard, ref base_url, ref qs);

        if (request != null && DVQS.GetNav(request.QueryString) == "2")
        {
            DVQS.SetNav(qs, "2");
        }

        MenuLink link = new FileLink
        {
            ImageUrl = "",
            Text = fileItem.NameOut != null ? fileItem.NameOut : fileItem.DisplayName,
            Title = fileItem.Description,
            URL = base_url + DVQS.BuildQS(qs),
            target = t,
            CssClass = GetMenuFileItemCSSClass(fileItem),
            Size = fileItem.FileSize,
            Modification = fileItem.ModificationTime,
            Creation = fileItem.CreationTime,
            CanDelete = false,
            CanRename = false,
            FileName = fileItem.FileName
        };

        return link;
    }

    /// <summary>
    /// Returns the list stored in DWState instead of building one. IsCorresponding shows whether
    /// that list matches the current query string.
    /// </summary>
    public static MenuLinkList GetGridItems()
    {
        return DWState.GridItems;
    }

    /// <summary>
    /// Produces one link per user menu, in the order of dvUser.DVMenus, each with a null target.
    /// </summary>
    public static MenuLinkList GetMenus(HttpContext context, DVUser dvUser)
    {
        var items = new MenuLinkList(context);
        foreach (DVMenu mnu in dvUser.DVMenus)
        {
            items.Add(GetMenuLink(mnu, null));
        }
        return items;
    }

    public static MenuLinkList GetMenuItems(HttpContext context, DVMenu dvMenu)
    {
        return GetMenuItems(context, dvMenu, null);
    }

    /// <summary>
    /// Lists the folder's items when dvFolder is given, otherwise the menu's top-level items. A
    /// null item list gives an empty MenuLinkList. Only URL items get a target, and items that are
    /// not Visible are skipped.
    /// </summary>
    public static MenuLinkList GetMenuItems(HttpContext context, DVMenu dvMenu, DVMenuFolderItem dvFolder)
    {
        var items = new MenuLinkList(context);
        DVMenuItemList mnuItems = dvFolder != null ? dvFolder.MenuItems : dvMenu.MenuItems;
        if (mnuItems != null)
        {
            foreach (DVMenuItem mnuitm in mnuItems)
            {
                string t = null;
                if (mnuitm.GetType() == typeof(DVMenuURLItem))
                    t = ((DVMenuURLItem)mnuitm).Target;

                if (mnuitm.Visible)
                {
                    items.Add(GetMenuItemLink(dvMenu, mnuitm, t));
                }
            }
        }
        return items;
    }

    public static MenuLinkList GetMenuFileItems(HttpContext context, DVMenu dvMenu, DVMenuSharedFolderItem dvShared)
    {
        return GetMenuFileItems(context, dvMenu, dvShared, null);
    }

    /// <summary>
    /// Lists dvFolder's children when it is given, otherwise the root of the shared folder, and
    /// skips hidden items. An item's own URL, when set, replaces the built one, including the "#"
    /// that invalid items otherwise get.
    /// </summary>
    public static MenuLinkList GetMenuFileItems(HttpContext context, DVMenu dvMenu, DVMenuSharedFolderItem dvShared, DVFileItem dvFolder)
    {
        var items = new MenuLinkList(context);
        DVFileItemList fileItems = dvFolder != null ? dvFolder.Items : dvShared.FileItems;
        var user = DWState.DVUser;

        foreach (DVFileItem flitm in fileItems)
        {
            if (!flitm.IsHidden)
            {
                FileLink link = (FileLink)GetFileItemLink(dvMenu, dvShared, flitm, null);
                link.CanDelete = GetDeleteCapability(user, dvShared, flitm);
                link.CanRename = GetRenameCapability(user, dvShared, flitm);
                link.ShareLink = GetShareLink(dvMenu, dvShared, flitm);
                if (flitm.URL != null)
                    link.URL = flitm.URL;

                items.Add(link);
            }
        }
        return items;
    }

    /// <summary>
    /// The date folder is read by its length. With 8 characters, characters 0–3 are the year, 4–5
    /// the month and 6–7 the day. With 6 characters, it is year then month; with 4, the year alone.
    /// Any other length leaves the type None, which no dated file can match, so the list is empty.
    /// Non-numeric characters make Convert.ToInt32 throw FormatException, and a null DateFolder
    /// throws NullReferenceException.
    /// </summary>
    public static MenuLinkList GetDateFolderMenuFileItems(HttpContext context, String DateFolder, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFolder)
    {
        MenuLinkList items = new MenuLinkList(context);
        DVFileItemList fileItems = dvFolder != null ? dvFolder.Items : dvMenuSharedFolderItem.FileItems;
        var user = DWState.DVUser;

        DVCalendarFileType CalendarFileType = DVCalendarFileType.None;
        Int32 Day = 1;
        Int32 Month = 1;
        Int32 Year = 0;

        if (DateFolder.Length == 8)
        {
            CalendarFileType = DVCalendarFileType.YYYYMMDD;
            Year = Convert.ToInt32(DateFolder.Substring(0, 4));
            Month = Convert.ToInt32(DateFolder.Substring(4, 2));
            Day = Convert.ToInt32(DateFolder.Substring(6));
        }
        else if (DateFolder.Length == 6)
        {
            CalendarFileType = DVCalendarFileType.YYYYMM;
            Year = Convert.ToInt32(DateFolder.Substring(0, 4));
            Month = Convert.ToInt32(DateFolder.Substring(4));
        }
        else if (DateFolder.Length == 4)
        {
            CalendarFileType = DVCalendarFileType.YYYY;
            Year = Convert.ToInt32(DateFolder);
        }

        foreach (DVFileItem flitm in fileItems)
        {
            if (!flitm.IsHidden)
            {
                // Files with no calendar type are never listed in a date-folder view.
                if (flitm.CalendarFileType != DVCalendarFileType.None)
                {
                    bool match = false;

                    // A file matches only at the same granularity. For example, a YYYYMM file is
                    // not listed under an 8-character folder even when its month agrees.
                    if (flitm.CalendarFileType == CalendarFileType)
                    {
                        switch (flitm.CalendarFileType)
                        {
                            case DVCalendarFileType.YYYYMMDD:
                                match = (flitm.CalendarDateTime.Day == Day) && (flitm.CalendarDateTime.Month == Month) && (flitm.CalendarDateTime.Year == Year);
                                break;
                            case DVCalendarFileType.YYYYMM:
                                match = (flitm.CalendarDateTime.Month == Month) && (flitm.CalendarDateTime.Year == Year);
                                break;
                            case DVCalendarFileType.YYYY:
                                match = (flitm.CalendarDateTime.Year == Year);
                                break;
                        }
                    }

                    if (match)
                    {
                        // Passing the date folder and the request keeps the date and nav mode "2"
                        // in each file's URL.
                        FileLink link = (FileLink)GetFileItemLink(dvMenu, dvMenuSharedFolderItem, flitm, null, DateFolder, context.Request);
                        link.CanDelete = GetDeleteCapability(user, dvMenuSharedFolderItem, flitm);
                        link.CanRename = GetRenameCapability(user, dvMenuSharedFolderItem, flitm);
                        items.Add(link);
                    }
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Returns an empty dictionary unless the shared folder is shown as a calendar. Otherwise it
    /// groups the visible dated files by the date string from GetYYYYMMDDDateFromFileItem. Through
    /// the ref parameters it reports folder and file counts, hidden items included, and the largest
    /// date seen.
    /// </summary>
    public static Dictionary<string, DateFilesInfos> GetFilesbyDate(HttpContext context, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFolder,
                        Boolean calendarToolbar, ref string lastDate, ref int nbFolders, ref int nbFiles)
    {
        Dictionary<string, DateFilesInfos> items = new Dictionary<string, DateFilesInfos>();
        // The counters are reset on entry, so the values passed in are ignored. lastDate is not
        // reset.
        nbFolders = nbFiles = 0;

        if (dvMenuSharedFolderItem.ShowAsCalendar)
        {
            string url;
            // The calendar page's URL is rewritten to a folder page, which becomes the link for
            // any date that has more than one file. The root uses MenuShareFolder.aspx and a
            // subfolder uses MenuItemFileFolder.aspx.
            if (dvFolder == null)
              url = context.Request.Url.GetLeftPart(UriPartial.Path).Replace("MenuCalendarSharedFolder.aspx", "MenuShareFolder.aspx");
            else
                url = context.Request.Url.GetLeftPart(UriPartial.Path).Replace("MenuCalendarSharedFolder.aspx", "MenuItemFileFolder.aspx");

            DVFileItemList fileItems = dvFolder != null ? dvFolder.Items : dvMenuSharedFolderItem.FileItems;

            foreach (DVFileItem flitm in fileItems)
            {
                // Only the Folder type counts as a folder here. Group and WFV folders are counted
                // as files.
                if (flitm.Type == DVFileItemType.Folder)
                    nbFolders++;
                else
                    nbFiles++;

                if (!flitm.IsHidden)
                {
                    if (flitm.CalendarFileType == DVCalendarFileType.YYYYMMDD)
                    {
                        string date = DWDisplay.GetYYYYMMDDDateFromFileItem(flitm);

                        if (date != null)
                        {
                            DateFilesInfos d;
                            // The first file of a date links straight to that file. When a second
                            // file arrives, the URL is switched once to the folder page, with the
                            // date folder added to the current query string. Later files only add
                            // their names.
                            if (!items.TryGetValue(date, out d))
                            {
                                var u = DWDisplay.BuildURLShortcutWithCalendarInfos("", dvMenu, dvMenuSharedFolderItem, flitm, null, null, calendarToolbar);
                                d = new DateFilesInfos(flitm.FileName, u);
                            }
                            else
                            {
                                if (d.GetCountFiles() == 1)
                                    {
                                        // Parsing gives a writable copy, so SetDateFolder leaves
                                        // the request's read-only collection untouched.
                                        NameValueCollection qs = System.Web.HttpUtility.ParseQueryString(context.Request.QueryString.ToString());

                                        DVQS.SetDateFolder(qs, date);
                                        d.Url = url + DVQS.BuildQS(qs);
                                    }
                                d.AddFilename(flitm.FileName);
                            }
                            // Storing the entry is needed for a new date. For an existing date it
                            // stores the same object again.
                            items[date] = d;

                            // An empty lastDate takes the first date found. After that, a date
                            // replaces it only when it is numerically larger.
                            if (lastDate == string.Empty || Convert.ToInt32(date) > Convert.ToInt32(lastDate))
                                lastDate = date;
                        }
                    }

                    // Repeats the YYYYMMDD grouping for month-level files, keyed by the same date
                    // helper.
                    if (flitm.CalendarFileType == DVCalendarFileType.YYYYMM)
                    {
                        string date = DWDisplay.GetYYYYMMDDDateFromFileItem(flitm);

                        if (date != null)
                        {
                            DateFilesInfos d;
                            if (!items.TryGetValue(date, out d))
                            {
                                var u = DWDisplay.BuildURLShortcutWithCalendarInfos("", dvMenu, dvMenuSharedFolderItem, flitm, null, null, calendarToolbar);
                                d = new DateFilesInfos(flitm.FileName, u);
                            }
                            else
                            {
                                if (d.GetCountFiles() == 1)
                                {
                                    NameValueCollection qs = System.Web.HttpUtility.ParseQueryString(context.Request.QueryString.ToString());

                                    DVQS.SetDateFolder(qs, date);
                                    d.Url = url + DVQS.BuildQS(qs);
                                }
                                d.AddFilename(flitm.FileName);
                            }

                            items[date] = d;


                            if (lastDate == string.Empty || Convert.ToInt32(date) > Convert.ToInt32(lastDate))
                                lastDate = date;
                        }
                    }

                    // Repeats the same grouping for year-level files.
                    if (flitm.CalendarFileType == DVCalendarFileType.YYYY)
                    {
                        string date = DWDisplay.GetYYYYMMDDDateFromFileItem(flitm);
                        if (date != null)
                        {
                            DateFilesInfos d;
                            if (!items.TryGetValue(date, out d))
                            {
                                var u = DWDisplay.BuildURLShortcutWithCalendarInfos("", dvMenu, dvMenuSharedFolderItem, flitm, null, null, calendarToolbar);
                                d = new DateFilesInfos(flitm.FileName, u);
                            }
                            else
                            {
                                if (d.GetCountFiles() == 1)
                                {
                                    NameValueCollection qs = System.Web.HttpUtility.ParseQueryString(context.Request.QueryString.ToString());

                                    DVQS.SetDateFolder(qs, date);
                                    d.Url = url + DVQS.BuildQS(qs);
                                }
                                d.AddFilename(flitm.FileName);
                            }
                            items[date] = d;

                            if (lastDate == string.Empty || Convert.ToInt32(date) > Convert.ToInt32(lastDate))
                                lastDate = date;
                        }
                    }
                }
            }
        }
        return items;
    }



    /// <summary>
    /// Returns the first menu of the DWState user whose Description equals menuName exactly,
    /// case-sensitive, or null if there is none.
    /// </summary>
    public static DVMenu GetMenuByName(string menuName)
    {
        foreach (DVMenu mnu in DWState.DVUser.DVMenus)
        {
            if (mnu.Description == menuName)
                return mnu;
        }
        return null;
    }

    /// <summary>
    /// bExec chooses the result form for queries, reports and cubes. Report books share the report
    /// names, OLAP cubes share the cube names, and Menu maps to "Folder". Any type not listed
    /// returns null.
    /// </summary>
    public static string GetDescItemType(SECHLPSXMenuItemType secHlpType, bool bExec = false)
    {
        string typeDesc = null;
        switch (secHlpType)
        {
            case SECHLPSXMenuItemType.Query:
                if (bExec)
                    typeDesc = "QueryResult";
                else
                    typeDesc = "Query";
                break;

            case SECHLPSXMenuItemType.Report:
            case SECHLPSXMenuItemType.ReportBook:
                if (bExec)
                    typeDesc = "ReportResult";
                else
                    typeDesc = "Report";
                break;

            case SECHLPSXMenuItemType.Cube:
            case SECHLPSXMenuItemType.CubeOlap:
                if (bExec)
                    typeDesc = "CubeResult";
                else
                    typeDesc = "Cube";
                break;

            case SECHLPSXMenuItemType.StaticQuery:
                typeDesc = "StaticQuery";
                break;

            case SECHLPSXMenuItemType.StaticReport:
                typeDesc = "StaticReport";
                break;

            case SECHLPSXMenuItemType.StaticCube:
                typeDesc = "StaticCube";
                break;

            case SECHLPSXMenuItemType.SharedFolder:
                typeDesc = "SharedFolder";
                break;

            case SECHLPSXMenuItemType.BuilderLink:
                typeDesc = "BuilderLink";
                break;

            case SECHLPSXMenuItemType.Menu:
                typeDesc = "Folder";
                break;

            case SECHLPSXMenuItemType.LinkFile:
                typeDesc = "LinkFile";
                break;
        }
        return typeDesc;
    }

    #endregion
}
}
