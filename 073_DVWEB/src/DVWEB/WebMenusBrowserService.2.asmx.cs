/*
 * Serves a session-enabled web service that lets page script browse the current user's menus, menu
 * folders and shared folders, and turn a chosen item into a link and query string. GetMenuItems
 * returns one level at a time: the user's menus, then menu items filtered by BrowseOptions, then
 * the files of a shared folder or the entries of a workspace folder. GetBrowseInfosFromQS replays
 * a query string to rebuild the opened path and the items to show at its end. GetItemInfos and
 * GetItemInfosFromQS both resolve one item through _GetItemInfos. The underscore-named methods
 * move file bytes encrypted with AES, after checking an encrypted UTC timestamp against
 * Global.WFVTransferAllowedTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections.Specialized;
using System.Web.UI;
using System.IO;

using ASCEventLog;
using ASCTriState;
using ZalviRo.Core;
using ZalviRo.Security.Cryptography;
using DataVisionDoc;
using Vision.DataVisionZoom.Configuration;
using DataVision.DWWebUIFramework;
using Vision.ReportBook.DAL;
using System.IO.Compression;
using System.Web.Security;
using ASCDataBase.DAO;
using CrescentUtils;
using ASCDataBase;
using Excel = DataVisionDoc.Excel;
using ASCBaseObjs;
using ASCSpreadSheet;
using DataVisionPlugIn;
using ZalviRo.RestTemplate;


namespace DVWEB
{
    /// <summary>
    /// The ScriptService attribute lets page script call these methods. Every web method below sets
    /// EnableSession, and each reads the current user through DWState.DVUser.
    /// </summary>
    [WebService(Namespace = "http://webportal.cylator.com/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class WebMenusBrowserService : 
        System.Web.Services.WebService
    {

        /// <summary>
        /// Maps a menu item's SECHLPSX type to the browser's item type, one case per kind. For
        /// example, sechlpsxMenuItemSharedFolder becomes SharedFolder. Any value not listed falls
        /// to None, so CheckDVMenuItemTypeToBrowse rejects it unless IsFolderType accepts None.
        /// </summary>
        ZalviroMenuItemType GetBrowseItemType(DVBLL.SECHLPSXMenuItemType sechlpsxItemType)
        {
            switch (sechlpsxItemType)
            {
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemFolder: return ZalviroMenuItemType.MenuFolder;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemQuery: return ZalviroMenuItemType.Query;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemReport: return ZalviroMenuItemType.Report;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemStaticQuery: return ZalviroMenuItemType.StaticQuery;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemStaticReport: return ZalviroMenuItemType.StaticReport;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemStaticCube: return ZalviroMenuItemType.StaticCube;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemSharedFolder: return ZalviroMenuItemType.SharedFolder;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemLinkFile: return ZalviroMenuItemType.LinkFile;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemURL: return ZalviroMenuItemType.URL;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemBuilder: return ZalviroMenuItemType.Builder;
                case DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemReportBook: return ZalviroMenuItemType.ReportBook;
                default: return ZalviroMenuItemType.None;
            }
        }

        /// <summary>
        /// Maps a file entry's type to the browser's item type. A workspace directory is normally a
        /// browsable WFVFolder. With bForceWFVFile it becomes a plain File, which is how
        /// GetFolderContent shows .wfv workspaces as pickable files. dvFileUnknown gives None,
        /// while any other unlisted type is treated as File.
        /// </summary>
        ZalviroMenuItemType GetBrowseItemType(DVBLL.DVFileItemType dvFileItemType, bool bForceWFVFile = false)
        {
            switch (dvFileItemType)
            {
                case DVBLL.DVFileItemType.dvFileSubDirectory: return ZalviroMenuItemType.Folder;
                case DVBLL.DVFileItemType.dvFileQueryDir: return ZalviroMenuItemType.QueriesFolder;
                case DVBLL.DVFileItemType.dvFileReportDirBuilder: return ZalviroMenuItemType.ReportsFolder;
                case DVBLL.DVFileItemType.dvFileDVGroupDirectory: return ZalviroMenuItemType.GroupFolder;
                case DVBLL.DVFileItemType.dvFileDVWorkspaceDirectory: return bForceWFVFile ? ZalviroMenuItemType.File : ZalviroMenuItemType.WFVFolder;
                case DVBLL.DVFileItemType.dvFileQuery: return ZalviroMenuItemType.Query;
                case DVBLL.DVFileItemType.dvFileReport: return ZalviroMenuItemType.Report;
                case DVBLL.DVFileItemType.dvFileReportBuilder: return ZalviroMenuItemType.ReportBook;
                case DVBLL.DVFileItemType.dvFileUnknown: return ZalviroMenuItemType.None;
                default: return ZalviroMenuItemType.File;
            }
        }

        /// <summary>
        /// Decides whether a menu item is shown for the given options. Folder types always pass so
        /// the tree stays walkable. A query passes only when query is requested, and a report or
        /// report book only when report is requested. Every other leaf type returns false.
        /// </summary>
        bool CheckDVMenuItemTypeToBrowse(DVBLL.DVMenuItem dvMenuItem, BrowseOptions browseOptions)
        {
            ZalviroMenuItemType menuItemType = GetBrowseItemType(dvMenuItem.SECHLPSXItemType);

            if (ZalviRoMenuItem.IsFolderType(menuItemType))
                return true;

            if ((menuItemType == ZalviroMenuItemType.Query && browseOptions.browseItemType.Exists(o => o == BrowseItemType.query)) ||
                ((menuItemType == ZalviroMenuItemType.Report || menuItemType == ZalviroMenuItemType.ReportBook) && (browseOptions.browseItemType.Exists(o => o == BrowseItemType.report))))
            {
                // An empty output-flag list puts no format restriction on queries and reports.
                if (browseOptions.browseOutputFlag.Count == 0)
                    return true;

                // The cast expects query, report and report book items to be DVMenuExeItem
                // instances, which carry Formats, HTML and PDF.
                DVBLL.DVMenuExeItem dvMenuExeItem = (DVBLL.DVMenuExeItem)dvMenuItem;

                // Formats are compared by exact string, so a flag "XLS" matches a format "XLS" but
                // not "xls". GetFolderContent compares the same flags without regard to case.
                for (int i = 0; i < dvMenuExeItem.Formats.Length; i++)
                {
                    if (browseOptions.browseOutputFlag.Exists(o => o == dvMenuExeItem.Formats[i]))
                        return true;
                }
                // HTML and PDF are separate boolean properties rather than entries in Formats, so
                // they are tested apart.
                if (browseOptions.browseOutputFlag.Exists(o => o == "HTML") && dvMenuExeItem.HTML)
                    return true;
           
                if (browseOptions.browseOutputFlag.Exists(o => o == "PDF") && dvMenuExeItem.PDF)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Lists the entries inside a workspace folder, or inside its queries or reports subfolder
        /// when fType carries that folder's numeric type. The folder is located through
        /// DWDisplay.GetMenuItem. Only query folders and queries are kept when query is requested,
        /// and only report folders, reports and report builders when report is requested. Every
        /// other entry is dropped.
        /// </summary>
        List<ZalviRoMenuItem> GetWFVFolderContent(string menuID, string sharedFolderItemID, string RelPath, string fType, BrowseOptions browseOptions)
        {
            DVBLL.DVMenu dvMenu = null;
            DVBLL.DVMenuSharedFolderItem dvSharedFolderItem = null;
            DVBLL.DVMenuItem dvMenuItem = null;
            DVBLL.DVFileItem dvFileFolderItem = null;
            DVBLL.DVFileItem dvFileItem = null;

            DVBLL.DVMenuItem dvQsMenuItem = null;

            // Replaces the platform separator with the alternate one, so the path uses the same
            // separator that ItemPath values are split on in GetBrowseInfosFromQS.
            if (RelPath != null)
                RelPath = RelPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // Resolves the menu, the shared folder and the workspace entry by ref. When a type
            // code is given, "vision" is passed with it. The resolved dvFileItem is the container
            // whose Items are listed, and dvSharedFolderItem supplies the group alias.
            DWDisplay.GetMenuItem(DWState.DVUser, DWState.DVUser.DVMenus, menuID, sharedFolderItemID, RelPath,
                fType == null ? null : "vision", fType, null, true, ref dvMenu, ref dvSharedFolderItem,
                ref dvMenuItem, ref dvFileFolderItem, ref dvFileItem, ref dvQsMenuItem);

            List<ZalviRoMenuItem> zalviroMenuItemList = new List<ZalviRoMenuItem>();

            foreach (DVBLL.DVFileItem item in dvFileItem.Items)
            {
                string cssClass = string.Empty;
                bool ok = false;

                // The query and report checks run independently, so asking for both lets both
                // kinds through. The two type sets do not overlap, so an entry gets at most one
                // class.
                if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.query))
                {
                    if (item.Type == DVBLL.DVFileItemType.dvFileQueryDir ||
                        item.Type == DVBLL.DVFileItemType.dvFileQuery)
                    {
                        if (item.Type == DVBLL.DVFileItemType.dvFileQueryDir)
                            cssClass = "zalviroMNUItemTreeNode zalviroQueriesFolder";
                        else if (item.Type == DVBLL.DVFileItemType.dvFileQuery)
                            cssClass = "zalviroMNUItemTreeNode zalviroDVMenuQueryItem";

                        ok = true;
                    }
                }

                if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.report))
                {
                    if (item.Type == DVBLL.DVFileItemType.dvFileReportDirBuilder ||
                        item.Type == DVBLL.DVFileItemType.dvFileReport ||
                        item.Type == DVBLL.DVFileItemType.dvFileReportBuilder)
                    {
                        if (item.Type == DVBLL.DVFileItemType.dvFileReportDirBuilder)
                            cssClass = "zalviroMNUItemTreeNode zalviroReportsFolder";
                        else if (item.Type == DVBLL.DVFileItemType.dvFileReport |
                            item.Type == DVBLL.DVFileItemType.dvFileReportBuilder)
                            cssClass = "zalviroMNUItemTreeNode zalviroDVMenuReportItem";

                        ok = true;
                    }
                }

                // The display name is used both as item name and display name. The group alias is
                // set only for group shared folders. RelPath is carried so a later GetMenuItems
                // call can open the entry.
                if (ok)
                    zalviroMenuItemList.Add(new ZalviRoMenuItem(menuID, item.DisplayName, sharedFolderItemID, GetBrowseItemType(item.Type),
                        cssClass, item.DisplayName, dvSharedFolderItem.IsGroupSharedFolder ? dvSharedFolderItem.Alias : null, item.RelPath));
            }

            return zalviroMenuItemList;
        }

        /// <summary>
        /// Builds the top level of the browser: one Menu-type item per menu in the user's list. The
        /// alias is passed as both the first and third constructor arguments, and the CSS class
        /// comes from DWMenuItems.GetMenuCSSClass.
        /// </summary>
        List<ZalviRoMenuItem> GetWebMenus(BrowseOptions options)
        {
            List<ZalviRoMenuItem> lista = new List<ZalviRoMenuItem>();

            DVBLL.DVMenuList dvMenus = DWState.DVUser.DVMenus;

            foreach (DVBLL.DVMenu dvMenu in dvMenus)
            {
                ZalviRoMenuItem c = new ZalviRoMenuItem(dvMenu.Alias, dvMenu.Description, dvMenu.Alias, ZalviroMenuItemType.Menu, DWMenuItems.GetMenuCSSClass(dvMenu));
                lista.Add(c);
            }

            return lista;
        }

        /// <summary>
        /// Fills zalviroMenuItem.MenuItems with the filtered children of a menu or menu folder,
        /// recursing into menu folders. Any list already present is replaced. Each child inherits
        /// the parent's MenuID, so every descendant carries the menu's alias.
        /// </summary>
        void _GetMenuItems(DVBLL.DVMenuItemList dvMenuItems, BrowseOptions options, ref ZalviRoMenuItem zalviroMenuItem)
        {
            zalviroMenuItem.MenuItems = new List<ZalviRoMenuItem>();

            foreach (DVBLL.DVMenuItem dvMenuItem in dvMenuItems)
            {
                // Items rejected by type or output format are skipped before anything else is
                // built for them.
                if (CheckDVMenuItemTypeToBrowse(dvMenuItem, options))
                {
                    string groupSharedFolder = null;

                    // A shared folder the user cannot write to is hidden in save mode, and one the
                    // user cannot delete from is hidden in delete mode. Its group alias is kept
                    // for later lookups.
                    if (GetBrowseItemType(dvMenuItem.SECHLPSXItemType) == ZalviroMenuItemType.SharedFolder)
                    {
                        DVBLL.DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVBLL.DVMenuSharedFolderItem)dvMenuItem;

                        groupSharedFolder = dvMenuSharedFolderItem.IsGroupSharedFolder ? dvMenuSharedFolderItem.Alias : null;

                        if ((options.mode == BrowseMode.save && !dvMenuSharedFolderItem.CanWrite) ||
                            (options.mode == BrowseMode.delete && !dvMenuSharedFolderItem.CanDelete))
                            continue;
                    }

                    // The numeric Id is stored as a string. GetMenuItems later reads it back with
                    // long.Parse to find the same menu item.
                    ZalviRoMenuItem zalviroItem = new ZalviRoMenuItem(zalviroMenuItem.MenuID, dvMenuItem.Text, dvMenuItem.Id.ToString(), GetBrowseItemType(dvMenuItem.SECHLPSXItemType), DWMenuItems.GetMenuItemCSSClass(dvMenuItem));
                    zalviroItem.GroupSharedFolder = groupSharedFolder;

                    // Nested menu folders are filled now rather than on demand, so the recursion
                    // goes as deep as the folder nesting.
                    if (zalviroItem.ItemType == ZalviroMenuItemType.MenuFolder)
                    {
                        DVBLL.DVMenuFolderItem dvMenuFolderItem = (DVBLL.DVMenuFolderItem)dvMenuItem;

                        _GetMenuItems(dvMenuFolderItem.MenuItems, options, ref zalviroItem);
                    }

                    // Only menu folders left with no children are omitted. For example, a folder
                    // holding only queries disappears when only reports are browsed.
                    if (zalviroItem.ItemType == ZalviroMenuItemType.SharedFolder || zalviroItem.ItemType != ZalviroMenuItemType.MenuFolder || zalviroItem.MenuItems.Count > 0)
                        zalviroMenuItem.AddMenuItem(zalviroItem);
                }
            }
        }

        /// <summary>
        /// Lists one level of a shared folder: its root when RelPath is null or empty, otherwise
        /// the named subfolder. The output is filtered by requested item types, extensions and
        /// output formats, then sorted with browsable items first.
        /// </summary>
        List<ZalviRoMenuItem> GetFolderContent(DVBLL.DVMenu dvMenu, DVBLL.DVMenuSharedFolderItem dvSharedFolderItem, string RelPath, BrowseOptions browseOptions)
        {
            DVBLL.DVFileItemList list;

            if (RelPath != null)
                RelPath = RelPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // Only the root load also brings in empty group folders. A subfolder is loaded by
            // relative path.
            if (RelPath == null || RelPath.Length == 0)
            {
                dvSharedFolderItem.LoadSharedFolderContentWithEmptyGroupFolders(DWState.DVUser);
                list = dvSharedFolderItem.FileItems;
            }
            else
                list = dvSharedFolderItem.LoadFolderContent(DWState.DVUser, RelPath);

            // Getting DV files
            bool getBIFile = false;
            // getBIFile is set when query or report is requested. getWFVFile is set only when
            // neither is and ".wfv" is among the extensions (compared in lower case). Both are
            // never true together.
            bool getWFVFile = false;

            if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.query) ||
                browseOptions.browseItemType.Exists(o => o == BrowseItemType.report))
                getBIFile = true;
            else if (browseOptions.extensionFile.Exists(x => x.ToLower() == ".wfv"))
                getWFVFile = true;

            // With output flags, workspace folders are offered for queries and reports only if the
            // shared folder allows a matching format. For example, flags ["pdf"] match when the
            // folder's PDF property is true, even if no entry in Formats matches.
            if (getBIFile && browseOptions.browseOutputFlag.Count > 0)
            {
                getBIFile = false;

                for (int i = 0; i < dvSharedFolderItem.Formats.Length; i++)
                {
                    if (browseOptions.browseOutputFlag.Exists(o => o.ToUpper() == dvSharedFolderItem.Formats[i].ToUpper()))
                    {
                        getBIFile = true;
                        break;
                    }
                }

                if (!getBIFile)
                {
                    if (browseOptions.browseOutputFlag.Exists(o => o.ToUpper() == "HTML") && dvSharedFolderItem.HTML)
                        getBIFile = true;
                    else if (browseOptions.browseOutputFlag.Exists(o => o.ToUpper() == "PDF") && dvSharedFolderItem.PDF)
                        getBIFile = true;
                }
            }

            List<ZalviRoMenuItem> menuItemList = new List<ZalviRoMenuItem>();

            // Each entry either gets a CSS class and is listed, or is dropped when ok turns false.
            foreach (DVBLL.DVFileItem fileItem in list)
            {

                bool ok = true;
                // Invalid entries are still listed, but their class starts with "zalviroNoValid ".
                string cssClass = fileItem.IsValid ? string.Empty : "zalviroNoValid ";

                // Subdirectories and group folders are always listed. Workspace directories appear
                // as WFV folders only when getBIFile is set. Anything else needs the file type
                // requested, an extension in the filter (an empty filter allows all), and, for a
                // workspace directory, getWFVFile.
                if (fileItem.Type == DVBLL.DVFileItemType.dvFileSubDirectory)
                    cssClass += "zalviroLinkIcon zalviroFolder";
                else if (fileItem.Type == DVBLL.DVFileItemType.dvFileDVGroupDirectory)
                    cssClass += "zalviroMNUItemTreeNode zalviroGroupFolder";
                else if (getBIFile != false && fileItem.Type == DVBLL.DVFileItemType.dvFileDVWorkspaceDirectory)
                    cssClass += "zalviroMNUItemTreeNode zalviroWFVFolder";
                else if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.file) &&
                     !(browseOptions.extensionFile.Count > 0 && !browseOptions.extensionFile.Exists(x => x.ToLower() == fileItem.Extension.ToLower())) &&
                        !(fileItem.Type == DVBLL.DVFileItemType.dvFileDVWorkspaceDirectory && getWFVFile == false))
                {
                    // The extension becomes part of a CSS class name with its dot replaced. For
                    // example, ".xlsx" gives "zalviro_d_xlsx", and no extension gives
                    // "zalviro_null_".
                    string extension = fileItem.Extension.Length > 0 ? fileItem.Extension.Replace(".", "_d_") : "_null_";
                    cssClass += "zalviroLinkIcon zalviroFile zalviro" + extension;
                }
                else
                    ok = false;

                if (ok)
                {
                    string displayName = fileItem.DisplayName;

                    // NameOut replaces the display name unless .wfv files are being picked.
                    if (fileItem.NameOut != null && getWFVFile == false)
                        displayName = fileItem.NameOut;

                    // A .wfv workspace listed as a file shows its file name instead. For example,
                    // "Sales.wfv" appears as "Sales" when the shared folder hides extensions.
                    if (fileItem.Type == DVBLL.DVFileItemType.dvFileDVWorkspaceDirectory && fileItem.Extension == ".wfv")
                    {
                        if (!browseOptions.browseItemType.Exists(o => o == BrowseItemType.query || o == BrowseItemType.report))
                            displayName = dvSharedFolderItem.HideExtension ? Path.GetFileNameWithoutExtension(fileItem.FileName) : fileItem.FileName;
                    }

                    // Every entry takes the shared folder's Id as its item id and is told apart by
                    // RelPath. getWFVFile forces workspace directories to the File type.
                    menuItemList.Add(new ZalviRoMenuItem(dvMenu.Alias, fileItem.FileName, dvSharedFolderItem.Id.ToString(), GetBrowseItemType(fileItem.Type, getWFVFile), cssClass, displayName, dvSharedFolderItem.IsGroupSharedFolder ? dvSharedFolderItem.Alias : null, fileItem.RelPath));
                }
            }

            // Prefixing "A" or "Z" puts items whose CanBrowse is true first. For example, a folder
            // "Zeta" sorts as "AZeta", ahead of a file "Alpha" sorted as "ZAlpha". Within each
            // group the order is by display name.
            menuItemList = menuItemList.OrderBy(x => x.CanBrowse ? "A" + x.DisplayName : "Z" + x.DisplayName).ToList();
            
            return menuItemList;
        }

        /// <summary>
        /// Resolves one item into an ItemInfos: the shortcut path, the query string, the directory,
        /// the name and kind, and, for files, whether the file exists and is read-only. In save
        /// mode a missing file inside a shared folder is made up as a new workspace entry. Outside
        /// save mode it is an error.
        /// </summary>
        ItemInfos _GetItemInfos(string menuID, string menuItemID, string relPath, ZalviroMenuItemType itemType, string itemName, BrowseOptions options)
        {
            string s = null;

            // Query, report and report book turn into the numeric file type string passed to
            // GetMenuItem. Any other type leaves s null, which asks for a plain lookup without
            // "vision".
            switch (itemType)
            {
                case ZalviroMenuItemType.Query: s = ((long)DVBLL.DVFileItemType.dvFileQuery).ToString(); break;
                case ZalviroMenuItemType.Report:
                case ZalviroMenuItemType.ReportBook:
                    s = ((long)DVBLL.DVFileItemType.dvFileReport).ToString(); break;
            }

            DVBLL.DVMenu dvMenu = null;
            DVBLL.DVMenuSharedFolderItem dvSharedFolderItem = null;
            DVBLL.DVMenuItem dvMenuItem = null;
            DVBLL.DVFileItem dvFileFolderItem = null;
            DVBLL.DVFileItem dvFileItem = null;
            DVBLL.DVMenuItem dvQsMenuItem = null;
            try
            {
                DWDisplay.GetMenuItem(DWState.DVUser, DWState.DVUser.DVMenus, menuID, menuItemID, relPath,
                s == null ? null : "vision", s, itemName, true, ref dvMenu, ref dvSharedFolderItem,
                ref dvMenuItem, ref dvFileFolderItem, ref dvFileItem, ref dvQsMenuItem);
            }
            catch(Exception ex)
            {
                throw ex;
            }

            // A shared folder resolved without a file means the path names nothing existing.
            if(dvSharedFolderItem != null && dvFileItem == null)
            {
                if(options.mode != BrowseMode.save)
                    throw new Exception("The file does not exist!");

                dvFileItem = new DVBLL.DVFileItem();
                dvFileItem.Type = DVBLL.DVFileItemType.dvFileDVWorkspace;
                // For group folders the relative path arrives with the group alias in front (see
                // GetItemInfos). PathRemoveComponent is given index 0 before the path is stored
                // with forward separators.
                if (dvSharedFolderItem.IsGroupSharedFolder)
                    dvFileItem.RelPath = DVBLL.DVMenuSharedFolderItem.PathRemoveComponent(relPath, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                else
                    dvFileItem.RelPath = relPath;
                dvFileItem.FileName = Path.GetFileName(relPath);
                // The made-up item's ItemPath is the shared folder path joined to the relative
                // path with the alternate separator, so the dirPath step below can read it.
                dvFileItem.ItemPath = dvSharedFolderItem.ItemPath + Path.AltDirectorySeparatorChar + dvFileItem.RelPath;
            }

            DVBLL.DVMenuExeItem dvExeItem = null;
            string path = "";

            // A menu query is used when a type was requested or no file was resolved. The same
            // condition selects a report or report book next. Otherwise a resolved file gives
            // "file", and nothing resolved raises an error.
            if (dvQsMenuItem != null && dvQsMenuItem.SECHLPSXItemType == DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemQuery && (s != null || dvFileItem == null))
            {
                dvExeItem = (DVBLL.DVMenuExeItem)dvQsMenuItem;
                path = "query";
            }
            else if (dvQsMenuItem != null && (s != null || dvFileItem == null) &&
                    (dvQsMenuItem.SECHLPSXItemType == DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemReport ||
                    dvQsMenuItem.SECHLPSXItemType == DVBLL.SECHLPSXMenuItemType.sechlpsxMenuItemReportBook))
            {
                dvExeItem = (DVBLL.DVMenuExeItem)dvQsMenuItem;
                path = "report";
            }
            else if (dvFileItem != null)
                path = "file";
            else
                throw new Exception("Browser does not support this type of item");

            string fullFullPath;
            NameValueCollection qs = new NameValueCollection();

            // Fills qs and fullFullPath for whichever of menu item, file item or executable item
            // is set, using the shortcut mode from the options.
            DWDisplay.BuildURLShortcut(string.Empty, dvMenu, dvMenuItem, dvFileItem, dvExeItem, false, options.shortcutMode, null, ref qs, out fullFullPath);

            bool isReadOnly = false;
            bool exists = false;
            string dirPath;


            // Menu queries and reports take their directory from ItemPath and their name from
            // Text. exists and isReadOnly stay false for them.
            if (dvQsMenuItem != null && (s != null || dvFileItem == null))
            {
                dirPath = Path.GetDirectoryName(dvQsMenuItem.ItemPath).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                itemName = dvQsMenuItem.Text;
            }
            else
            {
                itemName = dvFileItem.FileName;
                // File entries are checked on disk at the shared folder's path for that entry. A
                // new name in save mode simply reports exists as false.
                FileInfo fileInfo = new FileInfo(dvSharedFolderItem.GetFilePath(dvFileItem));

                if (dvFileItem.Type == DVBLL.DVFileItemType.dvFileDVWorkspaceDirectory)
                {
                    dirPath = Path.GetDirectoryName(dvFileItem.ItemPath).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                }
                else
                {
                    dirPath = Path.GetDirectoryName(dvFileItem.ItemPath).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                }
                exists = fileInfo.Exists;
                // The read-only flag is read only for a file that exists.
                isReadOnly = exists ? fileInfo.IsReadOnly : false;
            }

            // The collected query parameters are turned into a string by DVQS.BuildQS.
            return new ItemInfos(fullFullPath, DVBLL.DVQS.BuildQS(qs), dirPath, itemName, path, isReadOnly, exists);
        }

        /// <summary>
        /// Returns one level of children for the browser. A null item gives the user's menus. A
        /// Menu gives its filtered items. A WFV, queries or reports folder gives workspace entries.
        /// Anything else is treated as a shared folder path.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<ZalviRoMenuItem> GetMenuItems(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options)
        {
            try
            {
                List<ZalviRoMenuItem> list = null;

                if (zalviroMenuItem == null)
                    list = GetWebMenus(options);
                else
                {
                    if (zalviroMenuItem.ItemType == ZalviroMenuItemType.Menu)
                    {
                        ZalviRoMenuItem rootMenuItem = zalviroMenuItem;
                        // Top-level menus are found by the item's display name here, while the
                        // other branch finds the menu by alias through MenuID.
                        DVBLL.DVMenu dvMenu = DWMenuItems.GetMenuByName(rootMenuItem.DisplayName);

                        DVBLL.DVMenuItemList dvMenuItemsList = dvMenu.MenuItems;

                        // A menu that failed to load is reported as a SOAP fault carrying its
                        // loading error.
                        if (dvMenu.LoadingError != null)
                            throw new SoapException(dvMenu.LoadingError, SoapException.ServerFaultCode);

                        _GetMenuItems(dvMenuItemsList, options, ref rootMenuItem);

                        list = rootMenuItem.MenuItems;
                    }
                    else
                    {
                        DVBLL.DVMenu dvMenu = DWState.DVUser.DVMenus.FindByAlias(zalviroMenuItem.MenuID);

                        DVBLL.DVMenuItemList dvMenuItemsList = dvMenu.MenuItems;

                        if (dvMenu.LoadingError != null)
                            throw new SoapException(dvMenu.LoadingError, SoapException.ServerFaultCode);

                        if (zalviroMenuItem.ItemType == ZalviroMenuItemType.WFVFolder ||
                            zalviroMenuItem.ItemType == ZalviroMenuItemType.QueriesFolder ||
                            zalviroMenuItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                        {
                            if (dvMenu != null)
                            {
                                DVBLL.DVMenuItem dvMenuItem = null;

                                // Items inside group shared folders are looked up with the group
                                // alias as well as the numeric id.
                                if (zalviroMenuItem.GroupSharedFolder != null)
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID), zalviroMenuItem.GroupSharedFolder);
                                else
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID));

                                // The exact-type check leaves list null in this branch when the
                                // item is not a shared folder. The other branch returns an empty
                                // list in that case.
                                if (dvMenuItem.GetType() == typeof(DVBLL.DVMenuSharedFolderItem))
                                {
                                    DVBLL.DVMenuSharedFolderItem folderItem = (DVBLL.DVMenuSharedFolderItem)dvMenuItem;

                                    string subFolderType = null;

                                    // A WFVFolder leaves subFolderType null, so the workspace
                                    // itself is listed rather than one of its typed subfolders.
                                    switch (zalviroMenuItem.ItemType)
                                    {
                                        case ZalviroMenuItemType.QueriesFolder:
                                            subFolderType = ((long)DVBLL.DVFileItemType.dvFileQueryDir).ToString();
                                            break;
                                        case ZalviroMenuItemType.ReportsFolder:
                                            subFolderType = ((long)DVBLL.DVFileItemType.dvFileReportDirBuilder).ToString();
                                            break;
                                    }

                                    string relPath = zalviroMenuItem.RelPath;

                                    // For a group folder the alias is put in front of the path.
                                    // For example, "Team" and "sub/x.wfv" give "Team/sub/x.wfv".
                                    if (zalviroMenuItem.GroupSharedFolder != null)
                                        relPath = zalviroMenuItem.GroupSharedFolder + Path.AltDirectorySeparatorChar + zalviroMenuItem.RelPath;

                                    list = GetWFVFolderContent(zalviroMenuItem.MenuID, zalviroMenuItem.ItemID, relPath, subFolderType, options);
                                }
                            }
                        }
                        else
                        {
                            // Defaults to an empty list when the menu item is not a shared folder.
                            list = new List<ZalviRoMenuItem>();

                            if (dvMenu != null)
                            {
                                DVBLL.DVMenuItem dvMenuItem = null;

                                if (zalviroMenuItem.GroupSharedFolder != null)
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID), zalviroMenuItem.GroupSharedFolder);
                                else
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID));

                                if (dvMenuItem.GetType() == typeof(DVBLL.DVMenuSharedFolderItem))
                                {
                                    DVBLL.DVMenuSharedFolderItem folderItem = (DVBLL.DVMenuSharedFolderItem)dvMenuItem;

                                    list = GetFolderContent(dvMenu, folderItem, zalviroMenuItem.RelPath, options);
                                }
                            }
                        }
                    }
                }

                return list;

            }
            catch (Exception exc)
            {
                // Any failure reaches the client as a server fault carrying only the exception
                // message.
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }


        /// <summary>
        /// Resolves a chosen item by passing its fields to _GetItemInfos. Before that, it fills in
        /// a default extension and prefixes a group folder's alias.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public ItemInfos GetItemInfos(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options)
        {
            try
            {
                // A path without an extension takes the first requested extension. For example,
                // "Reports/Q1" with [".wfv"] becomes "Reports/Q1.wfv". This changes the passed
                // object as well.
                if (!Path.HasExtension(zalviroMenuItem.RelPath) && options.extensionFile.Count > 0)
                    zalviroMenuItem.RelPath = Path.ChangeExtension(zalviroMenuItem.RelPath, options.extensionFile[0]);

                string relPath = zalviroMenuItem.RelPath;

                if (zalviroMenuItem.GroupSharedFolder != null)
                    relPath = zalviroMenuItem.GroupSharedFolder + Path.AltDirectorySeparatorChar + zalviroMenuItem.RelPath;

                return _GetItemInfos(zalviroMenuItem.MenuID, zalviroMenuItem.ItemID, relPath,
                    zalviroMenuItem.ItemType, zalviroMenuItem.ItemName, options);
            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Rebuilds the browser state from a query string. It walks the item's path through menu
        /// levels and then shared-folder levels, records each browsable step in pathItems, lists
        /// the items at the last step, and returns the unmatched rest of the path as currItemname.
        /// It starts from the root menus, which are returned unchanged when the string cannot be
        /// resolved.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public BrowseInfos GetBrowseInfosFromQS(string queryString, BrowseOptions options)
        {
            try
            {
                BrowseInfos browseInfos = new BrowseInfos();

                browseInfos.menus = GetWebMenus(options);
                browseInfos.pathItems = new List<ZalviRoMenuItem>();
                browseInfos.currItems = browseInfos.menus;

                DVBLL.DVUser dvUser = DWState.DVUser;
                NameValueCollection qsNameValueCollection = System.Web.HttpUtility.ParseQueryString(queryString);

                DVBLL.DVMenu dvMenu = null;
                DVBLL.DVMenuSharedFolderItem dvSharedFolderItem = null;
                DVBLL.DVMenuItem dvMenuItem = null;
                DVBLL.DVFileItem dvFileFolderItem = null;
                DVBLL.DVFileItem dvFileItem = null;
                DVBLL.DVMenuItem dvQsMenuItem = null;

                try
                {
                    DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, qsNameValueCollection, true, 
                        ref dvMenu, ref dvSharedFolderItem, ref dvMenuItem, 
                        ref dvFileFolderItem, ref dvFileItem, ref dvQsMenuItem);
                }
                catch (Exception) 
                {
                    // A query string that does not resolve leaves the browser at the menu root.
                    return browseInfos; 
                }

                // Without write rights in save mode, or delete rights in delete mode, the browser
                // stays at the root. Only the file name is proposed.
                if (dvSharedFolderItem != null && ((options.mode == BrowseMode.save && !dvSharedFolderItem.CanWrite) || (options.mode == BrowseMode.delete && !dvSharedFolderItem.CanDelete)))
                {
                    if (dvFileItem != null)
                        browseInfos.currItemname = dvFileItem.FileName;
                    return browseInfos;
                }

                List<string> itemPathList;
                string itemPath;

                // The path comes from the file item first, then the menu query or report, then the
                // menu item. In the last case the relative path inside the shared folder is
                // appended to it.
                if (dvFileItem != null)
                    itemPathList = dvFileItem.ItemPath.Split(Path.AltDirectorySeparatorChar).ToList();
                else if (dvQsMenuItem != null)
                    itemPathList = dvQsMenuItem.ItemPath.Split(Path.AltDirectorySeparatorChar).ToList();
                else
                {
                    itemPathList = dvMenuItem.ItemPath.Split(Path.AltDirectorySeparatorChar).ToList();

                    if (dvSharedFolderItem != null)
                    {
                        string[] relPath = DVBLL.DVQS.GetRelativePath(qsNameValueCollection).Split(Path.AltDirectorySeparatorChar);

                        int sharedFolderSkips = 0;

                        // A group folder's relative path starts with the group alias, which the
                        // menu path does not repeat, so that component is skipped.
                        if (dvSharedFolderItem.IsGroupSharedFolder)
                            sharedFolderSkips = 1;

                        for (int i = sharedFolderSkips; i < relPath.GetLength(0); i++)
                            itemPathList.Add(relPath[i]);
                    }
                }

                int m;

                List<ZalviRoMenuItem> currItems = browseInfos.menus;
                bool ok = false;
                // Component 0 is skipped. Each later component is matched by display name against
                // the current level. A browsable match is recorded and descended into, while a
                // non-browsable match ends the walk.
                for (m = 1; m < itemPathList.Count(); m++)
                {
                    int n;
                    for (n = 0; n < currItems.Count(); n++)
                    {
                        if (itemPathList[m] == currItems[n].DisplayName)
                        {
                            if (currItems[n].CanBrowse)
                            {
                                browseInfos.pathItems.Add(currItems[n]);
                                break;
                            }
                            else
                            {
                                ok = true;
                                break;
                            }
                        }
                    }

                    // The walk stops at a non-browsable match, at a component not found, or after
                    // entering a shared folder, whose contents are walked below.
                    if (ok || n >= currItems.Count() || browseInfos.pathItems.Last().ItemType == ZalviroMenuItemType.SharedFolder)
                        break;

                    // Top-level menus carry no children until _GetMenuItems fills them here.
                    // Nested folders were already filled by that method's recursion.
                    if (currItems[n].MenuItems == null)
                    {
                        ZalviRoMenuItem rootMenuItem = currItems[n];
                        DVBLL.DVMenu dvMenu2 = DWMenuItems.GetMenuByName(rootMenuItem.DisplayName);

                        _GetMenuItems(dvMenu2.MenuItems, options, ref rootMenuItem);

                        currItems = rootMenuItem.MenuItems;
                    }
                    else
                        currItems = currItems[n].MenuItems;

                }

                // The last opened item decides whether listing continues inside a shared folder or
                // a menu folder.
                ZalviRoMenuItem lastPathItem = browseInfos.pathItems.Last();

                if (dvSharedFolderItem != null)
                {
                    ok = false;
                    itemPath = string.Empty;
                    int i;
                    // Index m is the shared folder's own component, so matching inside it starts
                    // one after.
                    for (i = m + 1; i < itemPathList.Count(); i++)
                    {
                        // Lists the current level with the function matching the type of the last
                        // opened item, as GetMenuItems does.
                        if (lastPathItem.ItemType == ZalviroMenuItemType.WFVFolder)
                            currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), itemPath, null, options);
                        else if (lastPathItem.ItemType == ZalviroMenuItemType.QueriesFolder)
                            currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), itemPath, ((long)DVBLL.DVFileItemType.dvFileQueryDir).ToString(), options);
                        else if (lastPathItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                            currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), itemPath, ((long)DVBLL.DVFileItemType.dvFileReportDirBuilder).ToString(), options);
                        else
                            currItems = GetFolderContent(dvMenu, dvSharedFolderItem, itemPath, options);

                        int j;
                        for (j = 0; j < currItems.Count(); j++)
                        {
                            if (currItems[j].DisplayName == itemPathList[i])
                            {
                                if (currItems[j].CanBrowse)
                                {
                                    lastPathItem = currItems[j];
                                    browseInfos.pathItems.Add(lastPathItem);
                                    // For queries and reports folders itemPath is not extended, so
                                    // the next listing reaches the subfolder through its type code
                                    // rather than its name.
                                    if (lastPathItem.ItemType == ZalviroMenuItemType.QueriesFolder || lastPathItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                                        break;
                                    // Path.Combine may insert the platform separator.
                                    // GetFolderContent and GetWFVFolderContent normalise it when
                                    // they receive the path.
                                    itemPath = Path.Combine(itemPath, lastPathItem.ItemName);
                                    break;
                                }
                                else
                                {
                                    ok = true;
                                    break;
                                }
                            }
                        }

                        // Matching stops at the first component that is missing or not browsable,
                        // leaving i at the first component that was not opened.
                        if (ok || j >= currItems.Count())
                            break;
                    }

                    browseInfos.currItemname = string.Empty;

                    // The unopened components form the proposed item name. For example, if only
                    // "Data" is opened from "Data", "sub", "Q1.wfv", the name becomes
                    // "sub/Q1.wfv".
                    for (; i < itemPathList.Count(); i++)
                        browseInfos.currItemname = Path.Combine(browseInfos.currItemname, itemPathList[i]);

                    browseInfos.currItemname = browseInfos.currItemname.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                    // The final listing repeats the loop's choice, now for the deepest path
                    // opened.
                    if (lastPathItem.ItemType == ZalviroMenuItemType.WFVFolder)
                        browseInfos.currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), itemPath, null, options);
                    else if (lastPathItem.ItemType == ZalviroMenuItemType.QueriesFolder)
                        browseInfos.currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), itemPath, ((long)DVBLL.DVFileItemType.dvFileQueryDir).ToString(), options);
                    else if (lastPathItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                        browseInfos.currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), itemPath, ((long)DVBLL.DVFileItemType.dvFileReportDirBuilder).ToString(), options);
                    else
                        browseInfos.currItems = GetFolderContent(dvMenu, dvSharedFolderItem, itemPath, options);
                }
                else
                    browseInfos.currItems = lastPathItem.MenuItems;

                return browseInfos;

            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Reads the menu alias, item id, relative path, name and numeric type from a query string
        /// and resolves them through _GetItemInfos. A missing type stays dvFileUnknown, which maps
        /// to None and so asks for a plain lookup.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public ItemInfos GetItemInfosFromQS(string queryString, BrowseOptions options)
        {
            try
            {
                NameValueCollection qsNameValueCollection = System.Web.HttpUtility.ParseQueryString(queryString);

                string alias = DVBLL.DVQS.GetMenuAlias(qsNameValueCollection);
                string itemId = DVBLL.DVQS.GetMenuItemId(qsNameValueCollection);
                string relPath = DVBLL.DVQS.GetRelativePath(qsNameValueCollection);
                string itemName = DVBLL.DVQS.GetItemName(qsNameValueCollection);
                string stype = DVBLL.DVQS.GetItemType(qsNameValueCollection);
                DVBLL.DVFileItemType type = DVBLL.DVFileItemType.dvFileUnknown;

                // The type travels as its numeric enum value, so a non-numeric value makes
                // long.Parse throw, and the client gets a fault.
                if (stype != null)
                    type = (DVBLL.DVFileItemType)long.Parse(stype);

                return _GetItemInfos(alias, itemId, relPath, GetBrowseItemType(type), itemName, options);
            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Returns a file's bytes encrypted with the same AES provider. The request must carry an
        /// encrypted timestamp no older than Global.WFVTransferAllowedTime seconds and an encrypted
        /// query string naming the item. Null comes back when no shared folder or file path is
        /// resolved.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string _GWFV_(string encDateTime, string encQueryString)
        {
           try
           {
                AESProvider cndsecurity = new AESProvider();

                cndsecurity.Initialize("<AES_PASSWORD>", "<AES_SALT>");

                // The decrypted time must be in the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss. It
                // is compared with DateTime.UtcNow, so the client is expected to send UTC.
                DateTime dtTrans = DateTime.ParseExact(cndsecurity.Decrypt(encDateTime), "s", System.Globalization.CultureInfo.InvariantCulture);

                TimeSpan span = DateTime.UtcNow - dtTrans;

                // For example, with an allowed time of 60 seconds, a timestamp 75 seconds old is
                // rejected with a TimeoutException.
                if (span.TotalSeconds > Global.WFVTransferAllowedTime)
                    throw new TimeoutException("The client request has exceeded the allowed time. Check if the server or the client are correctly synchronised.");

                NameValueCollection qsNameValueCollection = System.Web.HttpUtility.ParseQueryString(cndsecurity.Decrypt(encQueryString));

                DVBLL.DVMenu dvMenu = null;
                DVBLL.DVMenuSharedFolderItem dvSharedFolderItem = null;
                DVBLL.DVMenuItem dvMenuItem = null;
                DVBLL.DVFileItem dvFileFolderItem = null;
                DVBLL.DVFileItem dvFileItem = null;
                DVBLL.DVMenuItem dvQsMenuItem = null;

                // The resolved items come back through the ref arguments, which all start as null.
                DWDisplay.GetMenuItemFromQS(DWState.DVUser, DWState.DVUser.DVMenus, qsNameValueCollection, false,
                    ref dvMenu, ref dvSharedFolderItem, ref dvMenuItem, 
                    ref dvFileFolderItem, ref dvFileItem, ref dvQsMenuItem);

                if (dvSharedFolderItem != null)
                {
                    // The file path is taken from the shared folder for dvFileFolderItem.
                    string f = dvSharedFolderItem.GetFilePath(dvFileFolderItem);

                    if (f != null)
                    {
                        byte[] byteContent = File.ReadAllBytes(f);
                        return cndsecurity.EncryptBytes(byteContent);
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                throw new SoapException(e.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Follows the same steps as _GWFV_: timestamp check, query-string resolution, file read,
        /// and encrypted return.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string _GFMT_(string encDateTime, string encQueryString)
        {
            try
            {
                AESProvider cndsecurity = new AESProvider();

                cndsecurity.Initialize("<AES_PASSWORD>", "<AES_SALT>");

                DateTime dtTrans = DateTime.ParseExact(cndsecurity.Decrypt(encDateTime), "s", System.Globalization.CultureInfo.InvariantCulture);

                TimeSpan span = DateTime.UtcNow - dtTrans;

                if (span.TotalSeconds > Global.WFVTransferAllowedTime)
                    throw new TimeoutException("The client request has exceeded the allowed time. Check if the server or the client are correctly synchronised.");

                NameValueCollection qsNameValueCollection = System.Web.HttpUtility.ParseQueryString(cndsecurity.Decrypt(encQueryString));

                DVBLL.DVMenu dvMenu = null;
                DVBLL.DVMenuSharedFolderItem dvSharedFolderItem = null;
                DVBLL.DVMenuItem dvMenuItem = null;
                DVBLL.DVFileItem dvFileFolderItem = null;
                DVBLL.DVFileItem dvFileItem = null;
                DVBLL.DVMenuItem dvQsMenuItem = null;

                DWDisplay.GetMenuItemFromQS(DWState.DVUser, DWState.DVUser.DVMenus, qsNameValueCollection, false,
                    ref dvMenu, ref dvSharedFolderItem, ref dvMenuItem, 
                    ref dvFileFolderItem, ref dvFileItem, ref dvQsMenuItem);

                if (dvSharedFolderItem != null)
                {
                    string f = dvSharedFolderItem.GetFilePath(dvFileFolderItem);

                    if (f != null)
                    {
                        byte[] byteContent = File.ReadAllBytes(f);
                        return cndsecurity.EncryptBytes(byteContent);
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                throw new SoapException(e.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Saves uploaded content after CheckTransferTime validates the timestamp and decrypts the
        /// target path and bytes. The bytes are turned back into Base64 for FileManager.SaveFile
        /// with the WFV encoding. Errors are formatted by ExceptionBase.GetMessage before becoming
        /// a fault.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void _SWFV_(string encDateTime, string encFile, string encContent)
        {
            try
            {
                this.CheckTransferTime(encDateTime, encFile, encContent, out string file, out byte[] byteContent);

                string data = Convert.ToBase64String(byteContent);

                FileManager.SaveFile(file, data, FileManager.Encoding.WFV);
            }
            catch (Exception ex)
            {
                string msgEx = ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 5, true);

                throw new SoapException(msgEx, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Same save path as _SWFV_, but FileManager.SaveFile is given the FMT encoding.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void _SFMT_(string encDateTime, string encFile, string encContent)
        {
            try
            {
                this.CheckTransferTime(encDateTime, encFile, encContent, out string file, out byte[] byteContent);

                string data = Convert.ToBase64String(byteContent);

                FileManager.SaveFile(file, data, FileManager.Encoding.FMT);
            }
            catch (Exception ex)
            {
                string msgEx = ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 5, true);

                throw new SoapException(msgEx, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Shared check for the save methods. It decrypts the timestamp and rejects it when older
        /// than Global.WFVTransferAllowedTime seconds, then decrypts the file path as text and the
        /// content as bytes. The out values are set only when no exception is thrown.
        /// </summary>
        void CheckTransferTime(string encDateTime, string encFile, string encContent, out string file, out byte[] byteContent)
        {
            AESProvider cndsecurity = new AESProvider();

            cndsecurity.Initialize("<AES_PASSWORD>", "<AES_SALT>");

            DateTime dtTrans = DateTime.ParseExact(cndsecurity.Decrypt(encDateTime), "s", System.Globalization.CultureInfo.InvariantCulture);

            TimeSpan span = DateTime.UtcNow - dtTrans;

            if (span.TotalSeconds > Global.WFVTransferAllowedTime)
                throw new TimeoutException("The client request has exceeded the allowed time. Check if the server or the client are correctly synchronised.");

            file = cndsecurity.Decrypt(encFile);

            byteContent = cndsecurity.DecryptBytes(encContent);
        }

       
    }
}
