/*
 * Turns DataViewer menus, menu items and shared-folder file items into MenuLink and FileLink
 * objects that the .aspx pages render as trees, grids and calendars. Each link's URL comes from
 * DWDisplay.BuildURLShortcutBase filling a path and a NameValueCollection, which DVQS then
 * serialises and can extend with navigation or date-folder values. CSS class strings are derived
 * from the runtime type names and file extensions of the source objects. The per-user menus and
 * grid items are read from DWState. The shared-folder listings add delete, rename and share-link
 * capabilities on top of the basic file link. The calendar views group file items by a date key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Web.UI.WebControls;
using ZalviRo.Configuration;

using System.Linq;
using System.Web;
using System.Globalization;
using DVBLL;
using ZalviRo;
using System.Web.Services;
using System.Web.SessionState;
using System.IO;
using System.Web.UI;

namespace DVWEB
{
    //**************************************
    // This file contain all virtual items associated with DataViewer shares
    //  (menu, shared folder, files, custom otlap...)

    /// <summary>
    /// Define all items related to the menu receive from DataViewer,
    /// or which simlilar objects defined in the application itself (shortcut,custom ?olap...).
    /// </summary>
    public static class DWMenuItems
    {
        /// <summary>
        /// Define all type of menu node
        /// </summary>
        public enum NodeType
        {
            /// <summary>
            /// Every member has an explicit number, so reordering members keeps the values that
            /// GetNodeType and other code rely on.
            /// </summary>
            Unknown = 0,
            Query = 1,
            Report = 2,
            Pivot = 3,
            Cube = 4,
            ReportBook = 6,
            CubeOlap = 7,
            File = 8,
            Folder = 9,
            SharedFolder = 10,
            QueriesFolder = 11,
            ReportsFolder = 12,
            CubesFolder = 13,
            GroupFolder = 14,
            WFVFolder = 15,
            Menu = 16,
            LinkFile = 17, 
            URL = 18,
            EBIS = 19,
            DSV = 20,
            StaticQuery = 21,
            StaticReport = 22,
            StaticCube = 23
        }
        /// <summary>
        /// Gives the node type associated to an objet taken from Dataviewer
        /// </summary>
        /// <param name="o">Datavieuver object</param>
        /// <returns>Type of THE NODE</returns>
        public static NodeType GetNodeType(Object o)
        {
            // Compares exact runtime types, so a subclass of any listed type falls through to
            // Unknown unless its own type is listed. A null argument throws NullReferenceException
            // on GetType. DVGroupFolderItem is mapped to File, which routes it through the
            // DVFileItem overload of IsFolder.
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
            else
                return NodeType.Unknown;
        }

      
        /// <summary>
        /// Detects if a file item is a folder
        /// </summary>
        /// <param name="file">item</param>
        /// <returns>true if it is a folder</returns>
        public static bool IsFolder(DVFileItem file)
        {
            // Only the six folder kinds of DVFileItemType count as folders; every other file type,
            // including links and plain files, returns false.
            switch (file.Type)
            {
                case DVFileItemType.Folder:
                case DVFileItemType.QueriesFolder:
                case DVFileItemType.ReportsFolder:
                case DVFileItemType.CubesFolder:
                case DVFileItemType.GroupFolder:
                case DVFileItemType.WFVFolder:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Menus, menu folders and shared folders are folders by node type alone. Anything typed as
        /// File needs its DVFileItemType checked, so it is cast to DVFileItem and passed to the
        /// other overload.
        /// </summary>
        public static bool IsFolder(object item)
        {
            var nodeType = GetNodeType(item);
            switch (nodeType)
            {
                case NodeType.Folder:
                case NodeType.SharedFolder:
                case NodeType.Menu:
                    return true;
                case NodeType.File:
                case NodeType.GroupFolder:
                    // The cast throws InvalidCastException if the item is not a DVFileItem.
                    return IsFolder((DVFileItem)item);
                default:
                    return false;
            }
        }
        /// <summary>
        /// Looks for the icon among the application's custom icons first and falls back to the
        /// current theme's Images folder. For example, iconName "x.png" with theme "Theme1" and no
        /// custom file gives the absolute form of "~/App_Themes/Theme1/Images/x.png". Needs
        /// HttpContext.Current, so it only works during a request.
        /// </summary>
        private static string GetImageUrl(string iconName)
        {
            if (!String.IsNullOrEmpty(iconName))
            {
                StringBuilder sb;
                sb = new StringBuilder("~/Images/CustomIcos/");
                sb.Append(iconName);
                // Only the custom-icon path is checked on disk. The theme path is returned whether
                // or not the file exists there.
                if (File.Exists(HttpContext.Current.Request.MapPath(sb.ToString())))
                    return VirtualPathUtility.ToAbsolute(sb.ToString());
                // Else we use theme
                sb = new StringBuilder("~/App_Themes/");
                sb.Append(DWCookie.Theme); //App_Themes/Theme1/Images/HandWrite.gif"
                sb.Append("/Images/");
                sb.Append(iconName);
                return VirtualPathUtility.ToAbsolute(sb.ToString());
            }
            // A null or empty icon name yields an empty URL, not null.
            return "";
        }
        /// <summary>
        /// Group folders can never be deleted. For every other item the shared folder's CanDelete
        /// flag decides, whatever the user.
        /// </summary>
        private static bool GetDeleteCapability(DVUser user, DVMenuSharedFolderItem shared, DVFileItem item)
        {
            switch (item.Type)
            {
                case DVFileItemType.GroupFolder:
                    return false;
            }
            return shared.CanDelete;
        }
        /// <summary>
        /// Group folders and WFV folders can never be renamed. Other items follow the shared
        /// folder's CanWrite flag.
        /// </summary>
        private static bool GetRenameCapability(DVUser user, DVMenuSharedFolderItem shared, DVFileItem item)
        {
            switch (item.Type)
            {
                case DVFileItemType.GroupFolder:
                case DVFileItemType.WFVFolder:
                    return false;
            }
            return shared.CanWrite;
        }

        /// <summary>
        /// Returns a share link only for items whose extension is exactly ".csv", ".gdt" or ".pdt".
        /// The string comparison is case-sensitive, so ".CSV" gets null, and FileLink.IsShareLink
        /// is then false.
        /// </summary>
        private static string GetShareLink(DVMenu dvMenu,DVMenuSharedFolderItem dvShared, DVFileItem item)
        {
            string sLink = null;
            if (item.Extension == ".csv" || item.Extension == ".gdt" || item.Extension == ".pdt")
            {
                string path = null;
                NameValueCollection QS = null;
                // ShareLink mode lets BuildURLShortcutBase fill path and QS with the form used for
                // sharing rather than for normal navigation.
                DWDisplay.BuildURLShortcutBase(dvMenu, dvShared, item, DWShortcutMode.ShareLink, ref path, ref QS);
                sLink = path + DVQS.BuildQS(QS);

            }
            return sLink;
        }

        /// <summary>
        /// Makes a string usable inside a CSS class name by replacing dots with "_d_" and slashes
        /// with "_sl_". For example, "A.B/C" becomes "A_d_B_sl_C" and ".csv" becomes "_d_csv". Null
        /// becomes "_null_" so the class is never empty.
        /// </summary>
        private static string String2HTMLclassname(string s)
        {
            if (s == null)
                return "_null_";
            else
                return s.Replace(".", "_d_").Replace("/", "_sl_");
        }

        /// <summary>
        /// CSS Class name associated to a Menu object
        /// </summary>
        /// <param name="mnu"></param>
        /// <returns></returns>
        public static string GetMenuCSSClass(DVMenu mnu)
        {
            // The class name is built from the runtime type name. A DVMenu with a loading error
            // gets "zalviroMNUTreeNode zalviroDVMenuError", which lets styles mark menus that
            // failed to load.
            if (mnu.LoadingError != null)
                return "zalviroMNUTreeNode zalviro" + mnu.GetType().Name.ToString() +"Error";
            return "zalviroMNUTreeNode zalviro" + mnu.GetType().Name.ToString();
        }
        /// <summary>
        /// CSS Class name associated to a Menu Item object
        /// </summary>
        /// <param name="mnuItem"></param>
        /// <returns></returns>
        public static string GetMenuItemCSSClass(DVMenuItem mnuItem)
        {
            // Items with a custom icon get the extra "zalviroCustIco" class, so styles can hide
            // the default type icon while GetImageUrl supplies the custom one.
            if (String.IsNullOrEmpty(mnuItem.CustomIcon))
            {
                return "zalviroMNUItemTreeNode zalviro" + mnuItem.GetType().Name.ToString();
            }
            else
            {
                return "zalviroMNUItemTreeNode zalviro" + mnuItem.GetType().Name.ToString() + " zalviroCustIco";
            }
        }

        /// <summary>
        /// CSS Class name associated to a Menu Item object
        /// </summary>
        /// <param name="mnuItem"></param>
        /// <returns></returns>
        public static string GetMenuFileItemCSSClass(DVFileItem mnuItem)
        {
            
            // The result starts with a space so it can be appended to other classes. It carries
            // three type markers: the DVFileItemType name, the sanitised extension, and the full
            // runtime type name. GetType().ToString() includes the namespace, so its dots become
            // "_d_".
            return " zalviroLinkIcon zalviro" + String2HTMLclassname(mnuItem.Type.ToString())
                               + " zalviro" + String2HTMLclassname(mnuItem.Extension)
                               + " zalviro" + String2HTMLclassname(mnuItem.GetType().ToString()) ;
        }

        /// <summary>
        /// Gives the link to a Menu item 
        /// </summary>
        /// <param name="menu">menu Object</param>
        /// <param name="t">target type</param>
        /// <returns></returns>
        public static MenuLink GetMenuLink(DVMenu menu, string t)
        {
            // Top-level menu link. No item or file is passed, so BuildURLShortcutBase targets the
            // menu itself in Standard mode, and no image is set.
            NameValueCollection QS = new NameValueCollection();
            string URL = "";
            DWDisplay.BuildURLShortcutBase(menu, null, null, DWShortcutMode.Standard, ref URL, ref QS);
            
            MenuLink lnk = new MenuLink();
            lnk.ImageUrl = "";
            lnk.Text = menu.Description;
            lnk.URL = URL + DVQS.BuildQS(QS);
            lnk.target = t;
            lnk.CssClass = DWMenuItems.GetMenuCSSClass(menu);
            lnk.AwesomeIco = null;
            
            return lnk;
        }


        /// <summary>
        /// Gives the link to a Menu item 
        /// </summary>
        /// <param name="menu">menu Object</param>
        /// <param name="item">Item</param>
        /// <returns></returns>
        public static MenuLink GetMenuItemLink(DVMenu menu, DVMenuItem item, string t)
        {
            // Passing a null request means no current query-string values are carried over and the
            // nav flag is not copied.
            return GetMenuItemLink(menu, item, t, null);
        }

        /// <summary>
        /// Gives the link to a Menu item 
        /// </summary>
        /// <param name="menu">menu Object</param>
        /// <param name="item">Item</param>
        /// <returns></returns>
        public static MenuLink GetMenuItemLink(DVMenu menu, DVMenuItem item, string t,HttpRequest request)
        {
            string URL = "";
            // Executable items start from a copy of the current request's query string, so
            // existing parameters survive into the new URL. All other items start empty.
            // ParseQueryString returns a new collection, so the request itself is not modified.
            NameValueCollection QS =  (item is DVMenuExeItem && request != null )  ?  HttpUtility.ParseQueryString(request.QueryString.ToString()) : new NameValueCollection();
            DWDisplay.BuildURLShortcutBase(menu, item, null, DWShortcutMode.Standard, ref URL, ref QS);
            
            // A nav value of "2" on the current request is copied to the new link, so following
            // the link keeps the same navigation mode.
            if (request != null && DVQS.GetNav(request.QueryString) == "2")
                DVQS.SetNav(QS, "2");

            // Uses the item's custom icon resolved through GetImageUrl. That yields "" when no
            // custom icon is set.
            return new MenuLink() { ImageUrl = GetImageUrl(item.CustomIcon), 
                URL = URL + DVQS.BuildQS(QS), 
                target = t, 
                Text = item.Text,
                CssClass = DWMenuItems.GetMenuItemCSSClass(item),
                AwesomeIco = null
            };
        }

        /// <summary>
        /// Gives the link to a file item
        /// </summary>
        /// <param name="menu">menu Object</param>
        /// <param name="shared">shared folder</param>
        /// <param name="item">file item</param>
        /// <returns></returns>
        public static MenuLink GetFileItemLink(DVMenu menu, DVMenuSharedFolderItem shared, DVFileItem item, string t, string dateFolder=null, HttpRequest request= null)
        {
            // Builds a standard-mode link to a file inside a shared folder. The return type is
            // MenuLink, but the object is always a FileLink, so callers cast it to reach the
            // file-specific properties.
            string URL = "";
            NameValueCollection QSFile = new NameValueCollection() ;
            DWDisplay.BuildURLShortcutBase(menu, shared, item, DWShortcutMode.Standard, ref URL, ref QSFile);

            // When the link is produced from a date-folder view, the date folder is stored in the
            // query string so the target page keeps the same date filter.
            if (dateFolder != null)
                DVQS.SetDateFolder(QSFile, dateFolder);

            if (request != null && DVQS.GetNav(request.QueryString) == "2") 
                DVQS.SetNav(QSFile, "2");

            string t1 = GetMenuFileItemCSSClass(item);
            // Invalid items get "#" as URL and the "zalviroNoValid" class, so they render but lead
            // nowhere. Text prefers NameOut and falls back to DisplayName when NameOut is null.
            // Delete, rename and share-link are left off here; GetMenuFileItems and
            // GetDateFolderMenuFileItems set them afterwards.
            return new FileLink()
            {
                ImageUrl = "",
                Text = item.NameOut ?? item.DisplayName,
                Title = item.Description,
                URL = (item.IsValid ? URL + DVQS.BuildQS(QSFile) : "#") ,
                target = t,
                CssClass = item.IsValid ? t1 :  t1 + " zalviroNoValid",
                Size = item.FileSize,
                Modification = item.ModificationTime,
                Creation = item.CreationTime,
                CanDelete = false,
                CanRename = false,
                ODataURL = item.ODataUrl,
                ShareLink = null,
                FileName = item.FileName
                };
        }

        /// <summary>
        /// Overload without a request: no query-string carry-over and no nav flag.
        /// </summary>
        public static MenuLink GetMenuFileItemLink(DVMenu menu, DVMenuItem item, DVFileItem fileItem, string t)
        {
            return GetMenuFileItemLink(menu, item, fileItem,t,null);
        }

        /// <summary>
        /// Same as GetFileItemLink, but the file sits under a menu item rather than a shared
        /// folder. Executable items inherit the current query string. Unlike GetFileItemLink, this
        /// path does not check IsValid and sets no ShareLink.
        /// </summary>
        public static MenuLink GetMenuFileItemLink(DVMenu menu, DVMenuItem item, DVFileItem fileItem, string t,HttpRequest request)
        {
            string URL = "";
            NameValueCollection QSFile = (item is DVMenuExeItem && request != null) ? HttpUtility.ParseQueryString(request.QueryString.ToString()) : new NameValueCollection();
            DWDisplay.BuildURLShortcutBase(menu, item, fileItem, DWShortcutMode.Standard, ref URL, ref QSFile);

            if (request != null && DVQS.GetNav(request.QueryString) == "2")
                DVQS.SetNav(QSFile, "2");

            return new FileLink()
            {
                ImageUrl = "",
                Text = fileItem.NameOut ?? fileItem.DisplayName,
                Title = fileItem.Description,
                URL = URL + DVQS.BuildQS(QSFile),
                target = t,
                CssClass = GetMenuFileItemCSSClass(fileItem),
                Size = fileItem.FileSize,
                Modification = fileItem.ModificationTime,
                Creation = fileItem.CreationTime,
                CanDelete = false,
                CanRename = false,
                ODataURL = fileItem.ODataUrl,
                FileName = fileItem.FileName                
            };
        }



        /// <summary>
        /// Return the current user askings
        /// </summary>
        /// <returns></returns>
        public static MenuLinkList GetGridItems()
        {
            // Returns whatever list DWState holds for the current user.
            // MenuLinkList.IsCorresponding can tell whether it was built for the current query
            // string.
            return DWState.GridItems;
        }

        /// <summary>
        /// Gives all menues associated with a user
        /// </summary>
        /// <param name="context">HTML Context</param>
        /// <param name="dvUser">DataViewer user instance</param>
        /// <returns>Liste of MenuItems</returns>
        public static MenuLinkList GetMenus(HttpContext context, DVUser dvUser)
        {
            // One link per menu the user has, in the user's menu order. A null target lets the
            // page decide where the link opens.
            MenuLinkList its = new MenuLinkList(context);

            foreach (DVMenu dvMenu in dvUser.DVMenus)
            {
                its.Add(GetMenuLink(dvMenu,null));
            }
            return its;
        }

        /// <summary>
        /// Gives all items located  in the top-level of a menu
        /// </summary>
        /// <param name="context">HTML Context</param>
        /// <param name="dvMenu">DataViewer Menu instance</param>
        /// <returns>Liste of MenuItems</returns>
        public static MenuLinkList GetMenuItems(HttpContext context, DVMenu dvMenu)
        {
            // Null folder means the menu's top-level items are listed.
            return GetMenuItems(context, dvMenu, null);
        }

        /// <summary>
        /// Gives all items located  in the top-level of a menu or in a DVFolder
        /// </summary>
        /// <param name="context">HTML Context</param>
        /// <param name="dvFolder">DataViewer Menu Folder instance</param>
        /// <param name="dvMenu">DataViewer Menu instance</param>
        /// <returns>Liste of MenuItems</returns>
        public static MenuLinkList GetMenuItems(HttpContext context, DVMenu dvMenu, DVMenuFolderItem dvFolder)
        {
            MenuLinkList its = new MenuLinkList(context);

            // The folder's items take precedence over the menu's top-level items. A null list
            // gives an empty result instead of throwing.
            DVMenuItemList dvml = (dvFolder != null) ? dvFolder.MenuItems : dvMenu.MenuItems;
            if (dvml != null)
            {
                foreach (DVMenuItem dvItem in dvml)
                {
                    string t = null;
                    // Only URL items carry their own target. All other items get a null target.
                    if (dvItem.GetType() == typeof(DVMenuURLItem))
                        t = (dvItem as DVMenuURLItem).Target;
                    // Invisible items are skipped but still kept in the menu model.
                    if (dvItem.Visible)
                        its.Add(GetMenuItemLink(dvMenu, dvItem,t));
                }
            }

            return its;
        }

        /// <summary>
        /// Gives all items of a sharedfolder
        /// </summary>
        /// <param name="context">HTML Context</param>
        /// <param name="dvMenu">DataViewer Menu instance</param>
        /// <param name="dvShared">DataViewer Shared Folder instance</param>
        /// <returns>Liste of MenuItems</returns>
        public static MenuLinkList GetMenuFileItems(HttpContext context, DVMenu dvMenu, DVMenuSharedFolderItem dvShared)
        {
            // Null folder means the shared folder's root file items are listed.
            return GetMenuFileItems(context, dvMenu, dvShared, null);
        }

        public static MenuLinkList GetMenuFileItems(HttpContext context, DVMenu dvMenu, DVMenuSharedFolderItem dvShared, DVFileItem dvFolder)
        {
            MenuLinkList its = new MenuLinkList(context);

            // Lists a subfolder's items when dvFolder is given, otherwise the shared folder root.
            // The user comes from session state through DWState.
            DVFileItemList dvfl = (dvFolder != null) ? dvFolder.Items : dvShared.FileItems;
            DVUser user = DWState.DVUser;
            foreach (DVFileItem item in dvfl)
            {
                // Hidden files are left out of the listing.
                if (!item.IsHidden)
                {
                    // The base link has delete and rename off and no share link. The capability
                    // helpers below then decide them per item from the shared folder's rights and
                    // the item type.
                    FileLink link = (FileLink)GetFileItemLink(dvMenu, dvShared, item, null);
                    link.CanDelete = GetDeleteCapability(user, dvShared, item);
                    link.CanRename = GetRenameCapability(user, dvShared, item);
                    link.ShareLink = GetShareLink(dvMenu, dvShared, item);
                    // An item that carries its own URL replaces the URL built by GetFileItemLink.
                    // The "#" given to an invalid item is replaced too.
                    if (item.URL != null)
                        link.URL = item.URL;

                    its.Add(link);
                }
            }

            return its;
        }

        /// <summary>
        /// Gives the file items of a shared folder matching a date folder (yyyy, yyyyMM or yyyyMMdd)
        /// </summary>
        /// <param name="context">HTML Context</param>
        /// <param name="DateFolder">Date folder</param>
        /// <param name="dvMenu">DataViewer Menu instance</param>
        /// <param name="dvMenuSharedFolderItem">DataViewer Shared Folder instance</param>
        /// <param name="dvFolder">Folder inside the shared folder</param>
        /// <returns>Liste of MenuItems</returns>
        public static MenuLinkList GetDateFolderMenuFileItems(HttpContext context, string DateFolder, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFolder)
        {
            // Lists the files of one date bucket. DateFolder length selects the granularity: 8
            // characters read year, month and day from positions 0-3, 4-5 and 6-7; 6 characters
            // read year and month; 4 characters read the year.
            MenuLinkList its = new MenuLinkList(context);

            DVFileItemList dvfl = (dvFolder != null) ? dvFolder.Items : dvMenuSharedFolderItem.FileItems;
            DVUser user = DWState.DVUser;
            
            DVCalendarFileType CalendarType = DVCalendarFileType.Empty;
            // Day and month default to 1 and year to 0. Any other length leaves CalendarType
            // Empty, and since Empty-typed items are skipped, nothing matches.
            int day = 1, month = 1, year = 0;

            if (DateFolder.Length == 8)
            {
                CalendarType = DVCalendarFileType.Day;
                // Convert.ToInt32 throws FormatException if the substring is not numeric, and a
                // null DateFolder throws on Length.
                day = Convert.ToInt32(DateFolder.Substring(6));
                month = Convert.ToInt32(DateFolder.Substring(4, 2));
                year = Convert.ToInt32(DateFolder.Substring(0, 4));
            }
            else if (DateFolder.Length == 6)
            {
                CalendarType = DVCalendarFileType.Month;
                month = Convert.ToInt32(DateFolder.Substring(4));
                year = Convert.ToInt32(DateFolder.Substring(0, 4));
            }
            else if (DateFolder.Length == 4)
            {
                CalendarType = DVCalendarFileType.Year;
                year = Convert.ToInt32(DateFolder);
            }

            foreach (DVFileItem item in dvfl)
            {
                bool match = false;
                
                if (!item.IsHidden && item.CalendarFileType != DVCalendarFileType.Empty)
                {
                    
                    // An item matches only if its own calendar type equals the requested
                    // granularity. A day-typed file is therefore not returned for a 6-character
                    // month folder, even if it falls in that month.
                    if (item.CalendarFileType == CalendarType) //Get only day/month/year of the Calendar type selected
                    {
                        switch (item.CalendarFileType)
                        {
                            case DVCalendarFileType.Day:
                                if (item.CalendarDateTime.Day == day && item.CalendarDateTime.Month == month && item.CalendarDateTime.Year == year)
                                    match = true;
                                break;
                            case DVCalendarFileType.Month:
                                if (item.CalendarDateTime.Month == month && item.CalendarDateTime.Year == year)
                                    match = true;
                                break;
                            case DVCalendarFileType.Year:
                                if (item.CalendarDateTime.Year == year)
                                    match = true;
                                break;
                        }
                    }
                    if (match)
                    {
                        // The date folder and the current request are passed so the link keeps
                        // both the date filter and a nav value of "2". No share link is set in
                        // this view.
                        FileLink link = (FileLink)GetFileItemLink(dvMenu, dvMenuSharedFolderItem, item, null, DateFolder, context.Request);
                        link.CanDelete = GetDeleteCapability(user, dvMenuSharedFolderItem, item);
                        link.CanRename = GetRenameCapability(user, dvMenuSharedFolderItem, item);
                        its.Add(link);
                    }
                }
            }

            return its;
        }

        /// <summary>
        /// Builds the data for a calendar display: a dictionary keyed by the date string of each
        /// visible calendar-typed file. Each entry holds its file names and a URL. The ref counters
        /// and lastDate report the folder/file totals and the highest date key seen. If the shared
        /// folder is not shown as a calendar, the result is empty with both counts zero, and
        /// lastDate is unchanged.
        /// </summary>
        public static Dictionary<string,DateFilesInfos> GetFilesbyDate(HttpContext context, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFolder, bool calendarToolbar, ref string lastDate, ref int nbFolders, ref int nbFiles)
        {
            Dictionary<string,DateFilesInfos> its = new Dictionary<string,DateFilesInfos>();
            // The counters are reset here, so the caller's incoming values do not matter. lastDate
            // is not reset: it only moves upward from what the caller passes, so callers start it
            // at String.Empty.
            nbFolders = nbFiles = 0;

            if (dvMenuSharedFolderItem.ShowAsCalendar)
            {
                string path2;
                // Reuses the current URL but swaps the calendar page for the plain list page, so a
                // date holding several files can link to a filtered list. The root of the share
                // and a subfolder use different list pages.
                if (dvFolder == null)
                    path2 = context.Request.Url.GetLeftPart(UriPartial.Path).Replace("MenuCalendarSharedFolder.aspx", "MenuShareFolder.aspx");
                else
                    path2 = context.Request.Url.GetLeftPart(UriPartial.Path).Replace("MenuCalendarSharedFolder.aspx", "MenuItemFileFolder.aspx");

                DVFileItemList dvfl = (dvFolder != null) ? dvFolder.Items : dvMenuSharedFolderItem.FileItems;

                foreach (DVFileItem item in dvfl)
                {
                    
                    // Counting happens before the hidden check, so hidden items are included in
                    // the totals. Only DVFileItemType.Folder counts as a folder; group, WFV and
                    // other folder kinds are counted as files.
                    if (item.Type == DVFileItemType.Folder)
                        nbFolders++;
                    else
                        nbFiles++;
                    
                    if (!item.IsHidden)
                    {
                        string a;
                        string d;
                        DateFilesInfos itemInfo;

                        // The day, month and year blocks below do the same work, differing only in
                        // which calendar type they accept. Items with any other calendar type are
                        // counted but not placed in the dictionary.
                        if (item.CalendarFileType == DVCalendarFileType.Day)
                        {
                            // An item with no usable date (null key) is skipped entirely.
                            d = DWDisplay.GetYYYYMMDDDateFromFileItem(item);
                            if (d != null)
                            {
                                // The first file for a date gets a direct link to that file built
                                // with the calendar settings.
                                if (!its.TryGetValue(d, out itemInfo))
                                {
                                    a = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, dvMenu, dvMenuSharedFolderItem, item, null, null, calendarToolbar);
                                    itemInfo = new DateFilesInfos(item.FileName, a);
                                }
                                else
                                { 
                                    // When a second file arrives for the same date (the count is
                                    // still 1), the direct link is replaced by a link to the list
                                    // page, filtered to that date through the current query string
                                    // plus the date folder. Later files only add their names, so
                                    // the URL is rebuilt once.
                                    if (itemInfo.GetCountFiles() == 1) //First time if item count =1
                                    {
                                        NameValueCollection QS = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
                                        DVQS.SetDateFolder(QS, d);
                                        itemInfo.Url = path2 + DVQS.BuildQS(QS);
                                    }
                                    itemInfo.AddFilename(item.FileName);
                                }
                                // The indexer both inserts a new entry and stores the updated one
                                // for an existing date.
                                its[d] = itemInfo;
                                // Keeps the numerically highest key seen. For example, keys "201"
                                // and "99" end with lastDate "201", whereas a string comparison
                                // would pick "99".
                                if (lastDate == String.Empty || Convert.ToInt32(d) > Convert.ToInt32(lastDate))
                                    lastDate = d;
                            }
                        }
                        if (item.CalendarFileType == DVCalendarFileType.Month)
                        {
                            d = DWDisplay.GetYYYYMMDDDateFromFileItem(item);
                            if (d != null)
                            {
                                if (!its.TryGetValue(d, out itemInfo))
                                {
                                    a = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, dvMenu, dvMenuSharedFolderItem, item, null, null, calendarToolbar);
                                    itemInfo = new DateFilesInfos(item.FileName, a);
                                }
                                else
                                {
                                    if (itemInfo.GetCountFiles() == 1)
                                    {
                                        NameValueCollection QS = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
                                        DVQS.SetDateFolder(QS, d);
                                        itemInfo.Url = path2 + DVQS.BuildQS(QS);
                                    }
                                    itemInfo.AddFilename(item.FileName);
                                }
                                its[d] = itemInfo;
                                if (lastDate == String.Empty || Convert.ToInt32(d) > Convert.ToInt32(lastDate))
                                    lastDate = d;
                            }
                        }
                        if (item.CalendarFileType == DVCalendarFileType.Year)
                        {

                            d = DWDisplay.GetYYYYMMDDDateFromFileItem(item);
                            if (d != null)
                            {
                                if (!its.TryGetValue(d, out itemInfo))
                                {
                                    a = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, dvMenu, dvMenuSharedFolderItem, item, null, null, calendarToolbar); ;
                                    itemInfo = new DateFilesInfos(item.FileName, a);
                                }
                                else
                                {
                                    if (itemInfo.GetCountFiles() == 1)
                                    {
                                        NameValueCollection QS = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
                                        DVQS.SetDateFolder(QS, d);
                                        itemInfo.Url = path2 + DVQS.BuildQS(QS);
                                    }
                                    itemInfo.AddFilename(item.FileName);
                                }
                                its[d] = itemInfo;
                                if (lastDate == String.Empty || Convert.ToInt32(d) > Convert.ToInt32(lastDate))
                                    lastDate = d;
                            }
                        }
                    }
                }
            }
            return its;
        }
               
          

        /// <summary>
        /// Linear search of the session user's menus by Description. Returns the first exact,
        /// case-sensitive match, or null if there is none.
        /// </summary>
        public static DVMenu GetMenuByName(string menuName)
        {
            DVUser dvUser = DWState.DVUser;
            foreach (DVMenu mnu in dvUser.DVMenus)
            {
                if (mnu.Description == menuName)
                    return mnu;
            }
            return null;
        }



        /// <summary>
        /// Speudonimise le type d'objets en faisant référence 
        /// aux objets qui le contiennent et aux variables individuelles
        /// 
        /// </summary>
        /// <param name="secHlpType">Type d'objets (passé à un objets qui le contient</param>
        /// <param name="bExec">Ajout l'information "Query Result" dans le cas d'une requête</param>
        /// <returns></returns>
        public static string GetDescItemType(SECHLPSXMenuItemType secHlpType, bool bExec = false)
        {
            // Maps a menu item type to a short label. bExec adds the "Result" form only for
            // queries, reports (including JSON_FH) and cubes (including pivots); the static types
            // never get it. Types not listed return null.
            string desc = null;
            switch (secHlpType)
            {
                case SECHLPSXMenuItemType.SECHLPSX_QUERY:
                    if (bExec)
                        desc = "QueryResult";
                    else
                        desc = "Query";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_REPORT:
                case SECHLPSXMenuItemType.SECHLPSX_JSON_FH:
                    if (bExec)
                        desc = "ReportResult";
                    else
                        desc = "Report";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_CUBE:
                case SECHLPSXMenuItemType.SECHLPSX_PIVOT:
                    if (bExec)
                        desc = "CubeResult";
                    else
                        desc = "Cube";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_STATIC_QUERY:
                    desc = "StaticQuery";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_STATIC_REPORT:
                    desc = "StaticReport";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_STATIC_CUBE:
                    desc = "StaticCube";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_SHARED_FOLDER:
                    desc= "SharedFolder";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_BUILDER_LINK:
                    desc= "BuilderLink";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_MENU_FOLDER:
                    desc= "Folder";
                    break;
                case SECHLPSXMenuItemType.SECHLPSX_PDF_PORTFOLIO:
                    desc = "LinkFile";
                    break;
            }
            return desc;
        }


        /// <summary>
        /// Menu Link Object for .aspx pages
        /// The properties needed said the menu is generated for a Menu or for a Menu Item
        /// </summary>
        public class MenuLink
        {
            /// <summary>
            /// Plain data holder read by the .aspx pages. All values are set by the DWMenuItems
            /// builder methods.
            /// </summary>
            public string ImageUrl{get;set;}
            public string Text{get;set;}
            public string Title { get; set; }
            public string URL{get;set;}
            public string target {get;set;}
            public string CssClass { get; set; }
            public string AwesomeIco { get; set; }

         }

        /// <summary>
        /// Adds the file details and per-item capabilities used by shared-folder listings. Its
        /// CanDelete, CanRename and ShareLink values may be set after construction.
        /// </summary>
        public class FileLink : MenuLink
        {
            public long Size { get; set; } 
            public DateTime Modification { get; set; }
            public DateTime Creation { get; set; }
            public bool CanDelete { get; set; }
            public bool CanRename { get; set; }
            public string ODataURL {get;set;}

            /// <summary>
            /// OData is offered only when the global licence flag is on and the item has an OData
            /// URL. Both conditions are checked on every read.
            /// </summary>
            public bool IsOData { get { return Global.IsLicenceOData && !string.IsNullOrEmpty(ODataURL); } }
            public string ShareLink {get;set;}
            /// <summary>
            /// True only when GetShareLink produced a link, which happens only in GetMenuFileItems
            /// and only for the three supported extensions.
            /// </summary>
            public bool IsShareLink { get { return !string.IsNullOrEmpty(ShareLink); } }
            public string FileName { get; set; }           
        }
        /// <summary>
        /// A link list that remembers the query string of the request that built it, so a stored
        /// list can be checked against a later request.
        /// </summary>
        public class MenuLinkList : List<MenuLink>
        {
            private string _key;

            public MenuLinkList(HttpContext context)
            {
                // The full query string is captured once, at construction. Later changes to the
                // request do not affect the stored key.
                _key = context.Request.QueryString.ToString();
            }

            public bool IsCorresponding(HttpContext context)
            {
                // Plain string comparison: the same parameters in a different order count as a
                // different request.
                return _key == context.Request.QueryString.ToString();
            }
        }
    }

    /// <summary>
    /// Support informations class.
    /// </summary>
    public class SupportInfo
    {
        /// <summary>
        /// Every property defaults to an empty string in the constructor, so readers get "" rather
        /// than null unless null is assigned later.
        /// </summary>
        public string Company
        {
            get;
            set;
        }

        public string Address
        {
            get;
            set;
        }

        public string Phone
        {
            get;
            set;
        }

        public string Contact
        {
            get;
            set;
        }

        public string Mail
        {
            get;
            set;
        }

        public string WebSite
        {
            get;
            set;
        }

        /// <summary>
        /// Empty strings rather than nulls let pages display any unset field without null checks.
        /// </summary>
        public SupportInfo()
        {
            Company = "";
            Address = "";
            Phone = "";
            Contact = "";
            Mail = "";
            WebSite = "";
        }

        /// <summary>
        /// Member-by-member copy. Strings are immutable, so changing a property on the copy never
        /// affects the source.
        /// </summary>
        public SupportInfo Copy()
        {
            SupportInfo copy = new SupportInfo();
            copy.Company = Company;
            copy.Address = Address;
            copy.Phone = Phone;
            copy.Contact = Contact;
            copy.Mail = Mail;
            copy.WebSite = WebSite;

            return copy;
        }
    }
}
