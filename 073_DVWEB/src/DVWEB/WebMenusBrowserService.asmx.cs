/*
 * Serves a session-bound script web service that lets a client-side picker browse the current
 * user's menus, menu folders and shared-folder contents, and then resolve a chosen item into
 * shortcut and file details. Browsing enters through GetMenuItems and GetBrowseInfosFromQS. These
 * build ZalviRoMenuItem trees from DWState.DVUser.DVMenus through _GetMenuItems, GetFolderContent
 * and GetWFVFolderContent, and filter the results by the item types, output formats, extensions
 * and mode in BrowseOptions. GetItemInfos and GetItemInfosFromQS both funnel into _GetItemInfos,
 * which locates the item through DWDisplay and builds its shortcut URL and query string. The
 * file-transfer methods decrypt a timestamp, reject requests older than
 * Global.WFVTransferAllowedTime, and then read or save file content in encrypted form.
 */
using ZalviRo.Core;
using ZalviRo.Security.Cryptography;
using DVBLL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Web.Script.Services;

namespace DVWEB
{
    /// <summary>
    /// Marked ScriptService so client script can call the WebMethods. Every public method catches
    /// all exceptions and rethrows them as a SoapException with ServerFaultCode, so callers always
    /// receive the same fault shape. Every method also reads per-session state through
    /// DWState.DVUser, which is why each one sets EnableSession.
    /// </summary>
    [WebService(Namespace = "http://webportal.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ScriptService]
    public class WebMenusBrowserService : System.Web.Services.WebService
    {
        /// <summary>
        /// Maps a menu item kind to the browse kind sent to the client. A kind with no case here
        /// falls to None. Only the kinds returned here are seen by CheckDVMenuItemTypeToBrowse and
        /// by the shared-folder test in _GetMenuItems.
        /// </summary>
        private ZalviroMenuItemType GetBrowseItemType(SECHLPSXMenuItemType sechlpsxItemType)
        {
            switch (sechlpsxItemType)
            {
                case SECHLPSXMenuItemType.mitMenu:
                    return ZalviroMenuItemType.MenuFolder;
                case SECHLPSXMenuItemType.mitQuery:
                    return ZalviroMenuItemType.Query;
                case SECHLPSXMenuItemType.mitReport:
                    return ZalviroMenuItemType.Report;
                case SECHLPSXMenuItemType.mitStatic_Query:
                    return ZalviroMenuItemType.StaticQuery;
                case SECHLPSXMenuItemType.mitStatic_Report:
                    return ZalviroMenuItemType.StaticReport;
                case SECHLPSXMenuItemType.mitStatic_Cube:
                    return ZalviroMenuItemType.StaticCube;
                case SECHLPSXMenuItemType.mitShared_Folder:
                    return ZalviroMenuItemType.SharedFolder;
                case SECHLPSXMenuItemType.mitLINK_FILE:
                    return ZalviroMenuItemType.LinkFile;
                case SECHLPSXMenuItemType.mitURL:
                    return ZalviroMenuItemType.URL;
                case SECHLPSXMenuItemType.mitBuilder:
                    return ZalviroMenuItemType.Builder;
                case SECHLPSXMenuItemType.mitReportBook:
                    return ZalviroMenuItemType.ReportBook;
                default:
                    return ZalviroMenuItemType.None;
            }
        }

        /// <summary>
        /// Maps a shared-folder file item kind to a browse kind. When bForceWFVFile is true, a WFV
        /// folder becomes a plain File; GetFolderContent passes true when .wfv files are being
        /// picked rather than queries or reports. Unlisted kinds fall to File, while fitNone stays
        /// None.
        /// </summary>
        private ZalviroMenuItemType GetBrowseItemType(DVFileItemType dvFileItemType, bool bForceWFVFile = false)
        {
            switch (dvFileItemType)
            {
                case DVFileItemType.fitFolder:
                    return ZalviroMenuItemType.Folder;
                case DVFileItemType.fitQueriesFolder:
                    return ZalviroMenuItemType.QueriesFolder;
                case DVFileItemType.fitReportsFolder:
                    return ZalviroMenuItemType.ReportsFolder;
                case DVFileItemType.fitGroupFolder:
                    return ZalviroMenuItemType.GroupFolder;
                case DVFileItemType.fitWFVFolder:
                    if (bForceWFVFile)
                        return ZalviroMenuItemType.File;
                    else
                        return ZalviroMenuItemType.WFVFolder;
                case DVFileItemType.fitQuery:
                    return ZalviroMenuItemType.Query;
                case DVFileItemType.fitReport:
                    return ZalviroMenuItemType.Report;
                case DVFileItemType.fitReportBook:
                    return ZalviroMenuItemType.ReportBook;
                case DVFileItemType.fitNone:
                    return ZalviroMenuItemType.None;
                default:
                    return ZalviroMenuItemType.File;
            }
        }

        /// <summary>
        /// Decides whether a menu item appears in the browse tree. Folder kinds always pass so the
        /// user can drill into them; _GetMenuItems later prunes empty menu folders. A query passes
        /// only when query is requested, and a report or report book only when report is requested.
        /// If browseOutputFlag is then non-empty, the item must also offer one of those formats,
        /// through Formats or through its HTML or PDF flag. Example: with flags ["PDF"], a report
        /// whose Formats lacks PDF but whose PDF flag is true passes at the last check. Other
        /// non-folder kinds return false.
        /// </summary>
        private bool CheckDVMenuItemTypeToBrowse(DVMenuItem dvMenuItem, BrowseOptions browseOptions)
        {
            ZalviroMenuItemType itemType = GetBrowseItemType(dvMenuItem.SECHLPSXItemType);

            if (ZalviRoMenuItem.IsFolderType(itemType))
                return true;

            if ((itemType == ZalviroMenuItemType.Query && browseOptions.browseItemType.Exists(o => o == BrowseItemType.query)) ||
                ((itemType == ZalviroMenuItemType.Report || itemType == ZalviroMenuItemType.ReportBook) && browseOptions.browseItemType.Exists(o => o == BrowseItemType.report)))
            {
                // An empty flag list means there is no format filter, so the matching kind alone
                // is enough.
                if (browseOptions.browseOutputFlag.Count == 0)
                    return true;

                // This line is reached only for query, report and report book kinds. The cast
                // relies on those items being DVMenuExeItem, and any other runtime type would
                // throw InvalidCastException.
                DVMenuExeItem dvMenuExeItem = (DVMenuExeItem)dvMenuItem;

                // Formats are compared here with exact case, whereas GetFolderContent compares
                // them with ToUpper on both sides.
                for (int i = 0; i < dvMenuExeItem.Formats.Length; i++)
                    if (browseOptions.browseOutputFlag.Exists(o => o == dvMenuExeItem.Formats[i]))
                        return true;

                if (browseOptions.browseOutputFlag.Exists(o => o == "HTML") && dvMenuExeItem.HTML)
                    return true;

                if (browseOptions.browseOutputFlag.Exists(o => o == "PDF") && dvMenuExeItem.PDF)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Lists the children of a WFV, queries or reports folder inside a shared folder.
        /// DWDisplay.GetMenuItem resolves menuID, sharedFolderItemID and RelPath into DV objects,
        /// and the listing is read from dvFileParentItem, so that lookup must fill it or the
        /// foreach throws NullReferenceException. When query is requested, queries folders and
        /// queries are kept. When report is requested, reports folders, reports and report books
        /// are kept. Every other child is skipped.
        /// </summary>
        private List<ZalviRoMenuItem> GetWFVFolderContent(string menuID, string sharedFolderItemID, string RelPath, string fType, BrowseOptions browseOptions)
        {
            DVMenu dvMenu = null;
            DVMenuSharedFolderItem dvSharedFolderItem = null;
            DVMenuItem dvMenuItem = null;
            DVFileItem dvFileItem = null;
            DVFileItem dvFileParentItem = null;
            DVMenuItem dvParentMenuItem = null;

            // Turns primary separators into the alternate '/' form used by the rest of this class
            // when it splits and joins paths.
            if (RelPath != null)
                RelPath = RelPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // A non-null fType selects a queries or reports sub-folder by its DVFileItemType
            // number and is sent together with the literal "vision". A null fType means a plain
            // WFV folder, so neither value is sent.
            DWDisplay.GetMenuItem(DWState.DVUser, DWState.DVUser.DVMenus, menuID, sharedFolderItemID, RelPath, fType == null ? null : "vision", fType, null, true, ref dvMenu, ref dvSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileParentItem, ref dvParentMenuItem);

            List<ZalviRoMenuItem> content = new List<ZalviRoMenuItem>();

            foreach (DVFileItem fileItem in dvFileParentItem.Items)
            {
                // className is the CSS class the client uses for the node; it only matters for
                // children that are kept.
                string className = string.Empty;
                bool bAddItem = false;

                // Both checks run on each child, so a request for queries and reports keeps both
                // kinds. No child matches both branches, so className is set at most once.
                if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.query))
                {
                    if (fileItem.Type == DVFileItemType.fitQueriesFolder || fileItem.Type == DVFileItemType.fitQuery)
                    {
                        if (fileItem.Type == DVFileItemType.fitQueriesFolder)
                            className = "zalviroMNUItemTreeNode zalviroQueriesFolder";
                        else if (fileItem.Type == DVFileItemType.fitQuery)
                            className = "zalviroMNUItemTreeNode zalviroDVMenuQueryItem";

                        bAddItem = true;
                    }
                }

                if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.report))
                {
                    if (fileItem.Type == DVFileItemType.fitReportsFolder || fileItem.Type == DVFileItemType.fitReport || fileItem.Type == DVFileItemType.fitReportBook)
                    {
                        if (fileItem.Type == DVFileItemType.fitReportsFolder)
                            className = "zalviroMNUItemTreeNode zalviroReportsFolder";
                        else if (fileItem.Type == DVFileItemType.fitReport || fileItem.Type == DVFileItemType.fitReportBook)
                            className = "zalviroMNUItemTreeNode zalviroDVMenuReportItem";

                        bAddItem = true;
                    }
                }

                // The shared-folder alias is attached only for group shared folders; GetMenuItems
                // and GetItemInfos later prefix relative paths with it. DisplayName is passed both
                // as the name and as the display text.
                if (bAddItem)
                {
                    content.Add(
                        new ZalviRoMenuItem(
                            menuID,
                            fileItem.DisplayName,
                            sharedFolderItemID,
                            GetBrowseItemType(fileItem.Type, false),
                            className,
                            fileItem.DisplayName,
                            dvSharedFolderItem.IsGroupSharedFolder ? dvSharedFolderItem.Alias : null,
                            fileItem.RelPath));
                }
            }

            return content;
        }

        /// <summary>
        /// Builds the top level of the tree: one Menu node per menu of the session user, made from
        /// the menu's alias, description and CSS class. Menu children are not loaded here;
        /// GetMenuItems or GetBrowseInfosFromQS fills them when needed.
        /// </summary>
        private List<ZalviRoMenuItem> GetWebMenus(BrowseOptions options)
        {
            ZalviRoMenuItem item;
            List<ZalviRoMenuItem> items = new List<ZalviRoMenuItem>();

            foreach (DVBLL.DVMenu dvMenu in DWState.DVUser.DVMenus)
            {
                item = new ZalviRoMenuItem(dvMenu.Alias, dvMenu.Description, dvMenu.Alias, ZalviroMenuItemType.Menu, DWMenuItems.GetMenuCSSClass(dvMenu));
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Recursively replaces zalviroMenuItem.MenuItems with the filtered children from
        /// dvMenuItems. Each entry must pass CheckDVMenuItemTypeToBrowse. Shared folders are hidden
        /// in save mode when the user cannot write to them and in delete mode when the user cannot
        /// delete from them. Menu folders are descended into and kept only when at least one
        /// filtered child remains, so branches with nothing selectable vanish.
        /// </summary>
        private void _GetMenuItems(DVMenuItemList dvMenuItems, BrowseOptions options, ref ZalviRoMenuItem zalviroMenuItem)
        {
            zalviroMenuItem.MenuItems = new List<ZalviRoMenuItem>();

            foreach (DVMenuItem dvMenuItem in dvMenuItems)
            {
                if (!CheckDVMenuItemTypeToBrowse(dvMenuItem, options))
                    continue;

                string groupSharedFolder = null;

                // The alias of a group shared folder travels with the node so later calls can
                // rebuild the group-prefixed relative path.
                if (GetBrowseItemType(dvMenuItem.SECHLPSXItemType) == ZalviroMenuItemType.SharedFolder)
                {
                    // The cast relies on items of the SharedFolder kind being
                    // DVMenuSharedFolderItem.
                    DVMenuSharedFolderItem dvmsItem = (DVMenuSharedFolderItem)dvMenuItem;
                    groupSharedFolder = dvmsItem.IsGroupSharedFolder ? dvmsItem.Alias : null;

                    // saveMode, check earlier if user has sharedfolder write access
                    if (options.mode == BrowseMode.save && !dvmsItem.CanWrite)
                        continue;
                    // deleteMode, check earlier if user has sharedfolder delete access
                    if (options.mode == BrowseMode.delete && !dvmsItem.CanDelete)
                        continue;
                }

                // The item id is the DV item's numeric Id as text, and GetMenuItems parses it back
                // with long.Parse. The menu id is inherited from the parent node.
                ZalviRoMenuItem item = new ZalviRoMenuItem(zalviroMenuItem.MenuID, dvMenuItem.Text, dvMenuItem.Id.ToString(), GetBrowseItemType(dvMenuItem.SECHLPSXItemType), DWMenuItems.GetMenuItemCSSClass(dvMenuItem));
                item.GroupSharedFolder = groupSharedFolder;

                // The recursion fills item.MenuItems before the keep test below reads it.
                if (item.ItemType == ZalviroMenuItemType.MenuFolder)
                {
                    DVMenuFolderItem dvFolder = (DVMenuFolderItem)dvMenuItem;
                    _GetMenuItems(dvFolder.MenuItems, options, ref item);
                }

                // Count is read only for menu folders, whose list the recursive call has just
                // created; shared folders and non-folder items are added once they pass the
                // filters above.
                if (item.ItemType == ZalviroMenuItemType.SharedFolder || item.ItemType != ZalviroMenuItemType.MenuFolder || item.MenuItems.Count > 0)
                    zalviroMenuItem.AddMenuItem(item);
            }
        }

        /// <summary>
        /// Lists a shared folder's content at RelPath, or its root when RelPath is null or empty.
        /// Folders and group folders are always listed. WFV folders appear as openable folders only
        /// when queries or reports are requested and, if flags are given, the shared folder
        /// supports a requested format. Otherwise a WFV entry appears only as a pickable file, when
        /// .wfv is an allowed extension. Plain files need file to be requested and a matching
        /// extension, or an empty extension list. Browsable items are sorted first.
        /// </summary>
        private List<ZalviRoMenuItem> GetFolderContent(DVMenu dvMenu, DVMenuSharedFolderItem dvSharedFolderItem, string RelPath, BrowseOptions browseOptions)
        {
            if (RelPath != null)
                RelPath = RelPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            DVFileItemList dvFileItems;

            // For the root, LoadSharedFolderContentWithEmptyGroupFolders must run before FileItems
            // is read, because that call fills the list. Deeper paths get their list directly from
            // LoadFolderContent.
            if (RelPath == null || RelPath.Length == 0)
            {
                dvSharedFolderItem.LoadSharedFolderContentWithEmptyGroupFolders(DWState.DVUser, false);
                dvFileItems = dvSharedFolderItem.FileItems;
            }
            else
                dvFileItems = dvSharedFolderItem.LoadFolderContent(DWState.DVUser, RelPath);

            bool bAllowWFVs = false;
            bool bAllowFiles = false;

            // bAllowWFVs and bAllowFiles never both start true. Queries or reports take
            // precedence, and only without them does a .wfv extension make WFV entries pickable as
            // files.
            if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.query) || browseOptions.browseItemType.Exists(o => o == BrowseItemType.report))
                bAllowWFVs = true;
            else if (browseOptions.extensionFile.Exists(x => x.ToLower() == ".wfv"))
                bAllowFiles = true;

            // Formats come from the shared folder, not from each file, so all WFVs in the folder
            // are in or out together. The comparison ignores case; for example, flag "pdf" matches
            // format "PDF".
            if (bAllowWFVs && browseOptions.browseOutputFlag.Count > 0)
            {
                bAllowWFVs = false;

                for (int i = 0; i < dvSharedFolderItem.Formats.Length; i++)
                {
                    if (browseOptions.browseOutputFlag.Exists(o => o.ToUpper() == dvSharedFolderItem.Formats[i].ToUpper()))
                    {
                        bAllowWFVs = true;
                        break;
                    }
                }

                // This is a fallback to the folder's HTML and PDF switches when none of its
                // Formats matched.
                if (!bAllowWFVs)
                {
                    if (browseOptions.browseOutputFlag.Exists(o => o.ToUpper() == "HTML") && dvSharedFolderItem.HTML)
                        bAllowWFVs = true;
                    else if (browseOptions.browseOutputFlag.Exists(o => o.ToUpper() == "PDF") && dvSharedFolderItem.PDF)
                        bAllowWFVs = true;
                }
            }

            List<ZalviRoMenuItem> content = new List<ZalviRoMenuItem>();

            int cnt = 0;
            foreach (DVFileItem fileItem in dvFileItems)
            {
                bool bAllowToAdd = true;

                // Invalid items stay in the list but get a zalviroNoValid prefix class.
                string className = fileItem.IsValid ? string.Empty : "zalviroNoValid ";

                // Folder kinds are tested first. Only entries that are not listed as folders reach
                // the file branch, including WFV folders when bAllowWFVs is false.
                if (fileItem.Type == DVFileItemType.fitFolder)
                    className += "zalviroLinkIcon zalviroFolder";
                else if (fileItem.Type == DVFileItemType.fitGroupFolder)
                    className += "zalviroMNUItemTreeNode zalviroGroupFolder";
                else if (fileItem.Type == DVFileItemType.fitWFVFolder && bAllowWFVs)
                    className += "zalviroMNUItemTreeNode zalviroWFVFolder";
                else
                {
                    if (browseOptions.browseItemType.Exists(o => o == BrowseItemType.file))
                    {
                        // Extensions are matched without regard to case; for example, ".WFV" in
                        // the options matches a file with ".wfv".
                        if (browseOptions.extensionFile.Count == 0 || browseOptions.extensionFile.Exists(x => x.ToLower() == fileItem.Extension.ToLower()))
                        {
                            // A WFV folder that passes the extension test is still dropped unless
                            // WFVs are being picked as files. Example: query and file are both
                            // requested, but the folder lacks the requested format. In that case
                            // bAllowWFVs ends false and bAllowFiles was never set, so the entry is
                            // dropped.
                            if (fileItem.Type == DVFileItemType.fitWFVFolder && !bAllowFiles)
                                bAllowToAdd = false;
                            else
                            {
                                // Dots become _d_ to form a CSS class name. For example, ".xlsx"
                                // gives "zalviro_d_xlsx", and a file with no extension gives
                                // "zalviro_null_".
                                string extension = fileItem.Extension.Length > 0 ? fileItem.Extension.Replace(".", "_d_") : "_null_";
                                className += "zalviroLinkIcon zalviroFile zalviro" + extension;
                            }

                        }
                        else
                            bAllowToAdd = false;
                    }
                    else
                        bAllowToAdd = false;
                }

                if (bAllowToAdd)
                {
                    cnt++;
                    string newItemName = fileItem.DisplayName;
                    
                    // NameOut replaces the display name, except when WFVs are picked as files,
                    // where the raw name is kept.
                    if (fileItem.NameOut != null && !bAllowFiles)
                        newItemName = fileItem.NameOut;

                    // When a .wfv WFV folder is listed without query or report browsing, its text
                    // is the file name, without the extension if the shared folder hides
                    // extensions. This extension test is case-sensitive.
                    if (fileItem.Extension == ".wfv" && fileItem.Type == DVFileItemType.fitWFVFolder)
                    {
                        if(!browseOptions.browseItemType.Exists(o => o == BrowseItemType.query || o == BrowseItemType.report))
                            newItemName = dvSharedFolderItem.HideExtension ? Path.GetFileNameWithoutExtension(fileItem.FileName) : fileItem.FileName;
                    }

                    // FileName becomes the item name used for path building, and newItemName
                    // becomes the display text. bAllowFiles makes WFV folders map to File.
                    content.Add(
                        new ZalviRoMenuItem(
                            dvMenu.Alias,
                            fileItem.FileName,
                            dvSharedFolderItem.Id.ToString(),
                            GetBrowseItemType(fileItem.Type, bAllowFiles),
                            className,
                            newItemName,
                            dvSharedFolderItem.IsGroupSharedFolder ? dvSharedFolderItem.Alias : null,
                            fileItem.RelPath));
                }
            }

            // The A or Z prefix puts items with CanBrowse true ahead of the others. For example, a
            // browsable "Sales" keys as "ASales" and a non-browsable "Budget" keys as "ZBudget",
            // so "Sales" sorts first even though B comes before S.
            content = content.OrderBy(x => x.CanBrowse ? ("A" + x.DisplayName) : ("Z" + x.DisplayName)).ToList();

            return content;
        }

        /// <summary>
        /// Resolves one item and describes how to open it. The item type selects a shortcut mode:
        /// "1" for queries, "2" for static cubes and static reports, and none otherwise. When a
        /// mode is set, "vision" is also sent to the lookup. The target is then classed as a query,
        /// a report or a file. DWDisplay.BuildURLShortcut and DVQS.BuildQS produce the shortcut URL
        /// and query string. File targets also report whether the physical file exists and is
        /// read-only.
        /// </summary>
        private ItemInfos _GetItemInfos(string menuID, string menuItemID, string relPath, ZalviroMenuItemType itemType, string itemName, BrowseOptions options)
        {
            string shortcutMode;
            switch (itemType)
            {
                case ZalviroMenuItemType.Query:
                    shortcutMode = 1.ToString();
                    break;
                case ZalviroMenuItemType.StaticCube:
                case ZalviroMenuItemType.StaticReport:
                    shortcutMode = 2.ToString();
                    break;
                default:
                    shortcutMode = null;
                    break;
            }

            DVMenu dvMenu = null;
            DVMenuSharedFolderItem dvSharedFolderItem = null;
            DVMenuItem dvMenuItem = null;
            DVFileItem dvFileItem = null;
            DVFileItem dvFileParentItem = null;
            DVMenuItem dvParentMenuItem = null;

            try
            {
                DWDisplay.GetMenuItem(DWState.DVUser, DWState.DVUser.DVMenus, menuID, menuItemID, relPath, shortcutMode == null ? null : "vision", shortcutMode, itemName, true, ref dvMenu, ref dvSharedFolderItem, ref dvParentMenuItem, ref dvFileParentItem, ref dvFileItem, ref dvMenuItem);
            }
            catch (Exception ex)
            {
                // The exception is rethrown as is; the public callers turn it into a SoapException
                // that keeps only its message.
                throw ex;
            }

            if (dvSharedFolderItem != null && dvFileItem == null)
            {
                if(options.mode != BrowseMode.save)
                  throw new Exception("The file does not exist!");
                else
                {
                  dvFileItem = new DVFileItem();
                  dvFileItem.Type = DVFileItemType.fitWFV;
                  // For a group shared folder the caller prefixed the relative path with the group
                  // alias. PathRemoveComponent(relPath, 0) removes it before the path is stored on
                  // the item.
                  if (dvSharedFolderItem.IsGroupSharedFolder)
                    dvFileItem.RelPath = DVMenuSharedFolderItem.PathRemoveComponent(relPath, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                  else
                      dvFileItem.RelPath = relPath;
                  dvFileItem.FileName = Path.GetFileName(relPath);
                  // ItemPath is the shared folder's path joined with '/' to the item's relative
                  // path, and fileFolder is later derived from it.
                  dvFileItem.ItemPath = dvSharedFolderItem.ItemPath + Path.AltDirectorySeparatorChar + dvFileItem.RelPath;
                }
            }

            DVMenuExeItem dvMenuExeItem = null;
            string bOpenParameters = "";

            // A menu query becomes the target when a shortcut mode is set or no file item was
            // found. The same test then picks reports and report books. Anything else that has a
            // file item opens as a file. With none of these, the item kind is rejected.
            if (dvMenuItem != null && dvMenuItem.SECHLPSXItemType == SECHLPSXMenuItemType.mitQuery && (shortcutMode != null || dvFileItem == null))
            {
                dvMenuExeItem = (DVMenuExeItem)dvMenuItem;
                bOpenParameters = "query";
            }
            else if (dvMenuItem != null && (shortcutMode != null || dvFileItem == null) && (dvMenuItem.SECHLPSXItemType == SECHLPSXMenuItemType.mitReport || dvMenuItem.SECHLPSXItemType == SECHLPSXMenuItemType.mitReportBook))
            {
                dvMenuExeItem = (DVMenuExeItem)dvMenuItem;
                bOpenParameters = "report";
            }
            else if (dvFileItem != null)
                bOpenParameters = "file";
            else
                throw new Exception("Browser does not support this type of item");

            NameValueCollection nvc = new NameValueCollection();
            string shortcutUrl;

            // nvc is filled by BuildURLShortcut and then converted into a query string with
            // DVQS.BuildQS for the result.
            DWDisplay.BuildURLShortcut(string.Empty, dvMenu, dvParentMenuItem, dvFileItem, dvMenuExeItem, false, options.shortcutMode, null, ref nvc, out shortcutUrl);

            bool readOnly = false;
            bool exists = false;
            string fileFolder;
            // Menu targets take their folder from the menu item path and their name from its text;
            // for them, exists and readOnly stay false.
            if (dvMenuItem != null && (shortcutMode != null || dvFileItem == null))
            {
                fileFolder = Path.GetDirectoryName(dvMenuItem.ItemPath).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                itemName = dvMenuItem.Text;
            }
            else
            {
                itemName = dvFileItem.FileName;
                FileInfo fileInfo = new FileInfo(dvSharedFolderItem.GetFilePath(dvFileItem));

                if (dvFileItem.Type == DVFileItemType.fitWFVFolder)
                    fileFolder = Path.GetDirectoryName(dvFileItem.ItemPath).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                else
                    fileFolder = Path.GetDirectoryName(dvFileItem.ItemPath).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                exists = fileInfo.Exists;
                readOnly = exists ? fileInfo.IsReadOnly : false;
            }

            return new ItemInfos(shortcutUrl, DVQS.BuildQS(nvc), fileFolder, itemName, bOpenParameters, readOnly, exists);
        }

        /// <summary>
        /// Returns the children to show for one node. A null node gives the top-level menus. A Menu
        /// node loads its menu by display name and fills it through _GetMenuItems. For any other
        /// node the menu is found by MenuID, and the item by its numeric ItemID plus the group
        /// alias when set. WFV, queries and reports folders are listed through GetWFVFolderContent,
        /// and other shared-folder nodes through GetFolderContent. If the item is not exactly a
        /// DVMenuSharedFolderItem, the folder branch yields null and the other branch an empty
        /// list.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<ZalviRoMenuItem> GetMenuItems(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options)
        {
            try
            {
                List<ZalviRoMenuItem> list = null;
                if (zalviroMenuItem == null)
                {
                    list = GetWebMenus(options);
                }
                else
                {
                    if (zalviroMenuItem.ItemType == ZalviroMenuItemType.Menu)
                    {
                        ZalviRoMenuItem menu = zalviroMenuItem;
                        DVMenu dvMenu = DWMenuItems.GetMenuByName(menu.DisplayName);
                        DVMenuItemList dvMenuitemList = dvMenu.MenuItems;

                        // A menu that failed to load is reported as a SOAP fault instead of being
                        // browsed.
                        if (dvMenu.LoadingError != null)
                            throw new SoapException(dvMenu.LoadingError, SoapException.ServerFaultCode);

                        _GetMenuItems(dvMenuitemList, options, ref menu);

                        list = menu.MenuItems;
                    }
                    else
                    {
                        DVMenu dvMenu = DWState.DVUser.DVMenus.FindByAlias(zalviroMenuItem.MenuID);
                        DVMenuItemList items2 = dvMenu.MenuItems;

                        if (dvMenu.LoadingError != null)
                            throw new SoapException(dvMenu.LoadingError, SoapException.ServerFaultCode);

                        if (zalviroMenuItem.ItemType == ZalviroMenuItemType.WFVFolder || zalviroMenuItem.ItemType == ZalviroMenuItemType.QueriesFolder || zalviroMenuItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                        {
                            if (dvMenu != null)
                            {
                                DVMenuItem dvMenuItem;

                                if (zalviroMenuItem.GroupSharedFolder != null)
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID), zalviroMenuItem.GroupSharedFolder);
                                else
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID));

                                if (dvMenuItem.GetType() == typeof(DVMenuSharedFolderItem))
                                {
                                    DVMenuSharedFolderItem dvSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;

                                    string fileType = null;
                                    // Queries and reports folders pass their DVFileItemType number
                                    // as text to select that sub-folder. A WFV folder leaves
                                    // fileType null.
                                    switch (zalviroMenuItem.ItemType)
                                    {
                                        case ZalviroMenuItemType.QueriesFolder:
                                            fileType = ((int)DVFileItemType.fitQueriesFolder).ToString();
                                            break;
                                        case ZalviroMenuItemType.ReportsFolder:
                                            fileType = ((int)DVFileItemType.fitReportsFolder).ToString();
                                            break;
                                    }

                                    // For a group shared folder the alias becomes the first path
                                    // segment. For example, alias "Team" and RelPath "a/b.wfv"
                                    // give "Team/a/b.wfv".
                                    string relPath = zalviroMenuItem.RelPath;
                                    if (zalviroMenuItem.GroupSharedFolder != null)
                                        relPath = zalviroMenuItem.GroupSharedFolder + Path.AltDirectorySeparatorChar + zalviroMenuItem.RelPath;

                                    list = GetWFVFolderContent(zalviroMenuItem.MenuID, zalviroMenuItem.ItemID, relPath, fileType, options);
                                }
                            }
                        }
                        else
                        {
                            list = new List<ZalviRoMenuItem>();
                            if (dvMenu != null)
                            {
                                DVMenuItem dvMenuItem;

                                if (zalviroMenuItem.GroupSharedFolder != null)
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID), zalviroMenuItem.GroupSharedFolder);
                                else
                                    dvMenuItem = dvMenu.GetMenuItem(long.Parse(zalviroMenuItem.ItemID));

                                if (dvMenuItem.GetType() == typeof(DVMenuSharedFolderItem))
                                {
                                    DVMenuSharedFolderItem dvSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;
                                    list = GetFolderContent(dvMenu, dvSharedFolderItem, zalviroMenuItem.RelPath, options);
                                }
                            }
                        }
                    }
                }

                return list;
            }
            catch (Exception exc)
            {
                // SoapExceptions raised above are wrapped again here, and only the message text is
                // kept.
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        [WebMethod(EnableSession = true)]
        public ItemInfos GetItemInfos(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options)
        {
            try
            {
                if (!Path.HasExtension(zalviroMenuItem.RelPath) && options.extensionFile.Count > 0)
                    zalviroMenuItem.RelPath = Path.ChangeExtension(zalviroMenuItem.RelPath, options.extensionFile[0]);

                string relPath = zalviroMenuItem.RelPath;
                if (zalviroMenuItem.GroupSharedFolder != null)
                    relPath = zalviroMenuItem.GroupSharedFolder + Path.AltDirectorySeparatorChar + zalviroMenuItem.RelPath;

                return _GetItemInfos(zalviroMenuItem.MenuID, zalviroMenuItem.ItemID, relPath, zalviroMenuItem.ItemType, zalviroMenuItem.ItemName, options);
            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Rebuilds the browser's position from a shortcut query string. pathItems holds the chain
        /// of nodes from the menu downward, currItems the listing to show, and currItemname the
        /// part of the path below the last node reached. The defaults are the top-level menus with
        /// an empty path; these are returned unchanged when the query string cannot be resolved, or
        /// when save or delete mode hits a shared folder without that right.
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

                DVUser dvUser = DWState.DVUser;
                NameValueCollection qs = HttpUtility.ParseQueryString(queryString);

                DVMenu dvMenu = null;
                DVMenuSharedFolderItem dvSharedFolderItem = null;
                DVMenuItem dvMenuItem = null;
                DVFileItem dvFileItem = null;
                DVFileItem dvFileParentItem = null;
                DVMenuItem dvParentMenuItem = null;

                try
                {
                    // Any failure to resolve the query string returns the default menu view
                    // instead of a fault.
                    DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, qs, true, ref dvMenu, ref dvSharedFolderItem, ref dvMenuItem, ref dvFileParentItem, ref dvFileItem, ref dvParentMenuItem);
                }
                catch (Exception ex)
                {
                    return browseInfos;
                }

                if (dvSharedFolderItem != null)
                {
                    // saveMode, check earlier if user has sharedfolder write access
                    if (options.mode == BrowseMode.save && !dvSharedFolderItem.CanWrite)
                    {
                        // In a denied mode only the file name is passed back, so the client can
                        // still show it.
                        if (dvFileItem != null)
                            browseInfos.currItemname = dvFileItem.FileName;

                        return browseInfos;
                    }
                    // deleteMode, check earlier if user has sharedfolder delete access
                    if (options.mode == BrowseMode.delete && !dvSharedFolderItem.CanDelete)
                    {
                        if (dvFileItem != null)
                            browseInfos.currItemname = dvFileItem.FileName;

                        return browseInfos;
                    }
                }

                List<string> itemPath;

                // The path to walk comes from the file item if there is one, otherwise from the
                // parent menu item, otherwise from the menu item followed by the relative path in
                // the query string.
                if (dvFileItem != null)
                    itemPath = dvFileItem.ItemPath.Split(Path.AltDirectorySeparatorChar).ToList();
                else if (dvParentMenuItem != null)
                    itemPath = dvParentMenuItem.ItemPath.Split(Path.AltDirectorySeparatorChar).ToList();
                else
                {
                    // WFV file, wfv folder
                    itemPath = dvMenuItem.ItemPath.Split(Path.AltDirectorySeparatorChar).ToList();

                    if (dvSharedFolderItem != null)
                    {
                        string[] relativePath = DVQS.GetRelativePath(qs).Split(Path.AltDirectorySeparatorChar);

                        int k = 0;
                        // A group shared folder's relative path starts with the group alias. That
                        // segment is skipped because it does not match a node.
                        if (dvSharedFolderItem.IsGroupSharedFolder)
                            k++;

                        for (; k < relativePath.GetLength(0); k++)
                            itemPath.Add(relativePath[k]);
                    }
                }

                List<ZalviRoMenuItem> items = browseInfos.menus;
                bool bRestricted = false;
                int i;
                int j;
                // Segment 0 is skipped, and each later segment is matched against the DisplayName
                // of the nodes at the current level, starting with the menus. The walk stops at a
                // node that cannot be browsed, at a segment with no match, or once a shared folder
                // is reached, because shared-folder content is listed from storage below.
                for (i = 1; i < itemPath.Count(); i++)
                {
                    for (j = 0; j < items.Count(); j++)
                    {
                        if (itemPath[i] == items[j].DisplayName)
                        {
                            if (items[j].CanBrowse)
                            {
                                browseInfos.pathItems.Add(items[j]);
                                break;
                            }
                            else
                            {
                                bRestricted = true;
                                break;
                            }
                        }
                    }

                    // j equals the list count when no node matched. The test on Last() is
                    // evaluated only after a node has been added on this pass.
                    if (bRestricted || j >= items.Count() || browseInfos.pathItems.Last().ItemType == ZalviroMenuItemType.SharedFolder)
                        break;

                    // A node with no loaded children is loaded as a menu by its DisplayName.
                    // subItem is the same object held in browseInfos.menus, so the loaded children
                    // also appear in the returned menus.
                    if (items[j].MenuItems == null)
                    {
                        ZalviRoMenuItem subItem = items[j];
                        DVMenu subDVMenu = DWMenuItems.GetMenuByName(subItem.DisplayName);
                        _GetMenuItems(subDVMenu.MenuItems, options, ref subItem);
                        items = subItem.MenuItems;
                    }
                    else
                        items = items[j].MenuItems;

                }

                // The last node reached decides how the remaining listing is built.
                ZalviRoMenuItem lastBrowseInfosItem = browseInfos.pathItems.Last();

                if (dvSharedFolderItem != null)
                {
                    bRestricted = false;
                    string relativePath = string.Empty;
                    // After the break, i still points at the segment that matched the shared
                    // folder, so i + 1 starts at the first segment inside it. Each pass lists the
                    // current folder and then looks for the next segment there.
                    for (i = i + 1; i < itemPath.Count(); i++)
                    {
                        if (lastBrowseInfosItem.ItemType == ZalviroMenuItemType.WFVFolder)
                            items = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), relativePath, null, options);
                        else if (lastBrowseInfosItem.ItemType == ZalviroMenuItemType.QueriesFolder)
                            items = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), relativePath, ((int)DVFileItemType.fitQueriesFolder).ToString(), options);
                        else if (lastBrowseInfosItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                            items = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), relativePath, ((int)DVFileItemType.fitReportsFolder).ToString(), options);
                        else
                            items = GetFolderContent(dvMenu, dvSharedFolderItem, relativePath, options);

                        for (j = 0; j < items.Count(); j++)
                        {
                            if (items[j].DisplayName == itemPath[i])
                            {
                                if (items[j].CanBrowse)
                                {
                                    lastBrowseInfosItem = items[j];
                                    browseInfos.pathItems.Add(lastBrowseInfosItem);

                                    // Queries and reports folders are listed by type rather than
                                    // by path, so relativePath stays unchanged and the next pass
                                    // lists that folder by its type.
                                    if (lastBrowseInfosItem.ItemType == ZalviroMenuItemType.QueriesFolder || lastBrowseInfosItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                                        break;
                                    else
                                        relativePath = Path.Combine(relativePath, lastBrowseInfosItem.ItemName);

                                    break;
                                }
                                else
                                {
                                    bRestricted = true;
                                    break;
                                }
                            }
                        }

                        // On a miss or a restricted node, i stays at that segment. When every
                        // segment matched, the loop ends with i equal to the count.
                        if (bRestricted || j >= items.Count())
                            break;
                    }

                    // The unmatched tail becomes the current item name. For example, a path ending
                    // in "Reports/new.wfv" where new.wfv is not listed gives "new.wfv".
                    // Path.Combine joins with the primary separator, so the result is converted
                    // back to '/'.
                    browseInfos.currItemname = string.Empty;
                    for (; i < itemPath.Count(); i++)
                        browseInfos.currItemname = Path.Combine(browseInfos.currItemname, itemPath[i]);

                    browseInfos.currItemname = browseInfos.currItemname.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                    // The listing shown is the content of the last node reached, built the same
                    // way as in the walk above.
                    if (lastBrowseInfosItem.ItemType == ZalviroMenuItemType.WFVFolder)
                        browseInfos.currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), relativePath, null, options);
                    else if (lastBrowseInfosItem.ItemType == ZalviroMenuItemType.QueriesFolder)
                        browseInfos.currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), relativePath, ((int)DVFileItemType.fitQueriesFolder).ToString(), options);
                    else if (lastBrowseInfosItem.ItemType == ZalviroMenuItemType.ReportsFolder)
                        browseInfos.currItems = GetWFVFolderContent(dvMenu.Alias, dvSharedFolderItem.Id.ToString(), relativePath, ((int)DVFileItemType.fitReportsFolder).ToString(), options);
                    else
                        browseInfos.currItems = GetFolderContent(dvMenu, dvSharedFolderItem, relativePath, options);

                }
                else
                    browseInfos.currItems = lastBrowseInfosItem.MenuItems;

                return browseInfos;
            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Reads the menu alias, item id, relative path, item name and type from the query string
        /// through DVQS, and resolves them with _GetItemInfos. Unlike GetItemInfos, it applies no
        /// default extension and no group prefix. A missing type means fitNone, which maps to None.
        /// Only fitQuery leads to a shortcut mode here, because the file-type mapping never yields
        /// the static kinds.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public ItemInfos GetItemInfosFromQS(string queryString, BrowseOptions options)
        {
            try
            {
                NameValueCollection qs = HttpUtility.ParseQueryString(queryString);
                string menuAlias = DVQS.GetMenuAlias(qs);
                string menuItemId = DVQS.GetMenuItemId(qs);
                string relativePath = DVQS.GetRelativePath(qs);
                string itemName = DVQS.GetItemName(qs);
                string itemType = DVQS.GetItemType(qs);
                DVFileItemType dvItemType = DVFileItemType.fitNone;
                // A type that is present must parse as a number; it is cast to DVFileItemType
                // without a range check.
                if(itemType != null)
                    dvItemType = (DVFileItemType)long.Parse(itemType);

                return _GetItemInfos(menuAlias, menuItemId, relativePath, GetBrowseItemType(dvItemType), itemName, options);
            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        #region File Management Methods
        /// <summary>
        /// Returns a shared-folder file's bytes, encrypted with the same AES setup. a must decrypt
        /// to an invariant "s" timestamp, which is compared with DateTime.UtcNow, so the client
        /// must send UTC time. b decrypts to a query string that locates the file. When no shared
        /// folder is found or it gives no file path, the result is null.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string _GWFV_(string a, string b)
        {
            try
            {
                AESProvider _aes = new AESProvider();
                // Every transfer method initialises AESProvider with the same password and salt,
                // so the client must encrypt and decrypt with identical settings.
                _aes.Initialize("CRYPTO_PASSWORD_PLACEHOLDER", "CRYPTO_SALT_PLACEHOLDER");

                DateTime dtDate = DateTime.ParseExact(_aes.Decrypt(a), "s", CultureInfo.InvariantCulture);
                TimeSpan ts = DateTime.UtcNow - dtDate;

                // For example, with an allowed time of 60, a timestamp 90 seconds old is rejected
                // before the query string is even decrypted.
                if (ts.TotalSeconds > Global.WFVTransferAllowedTime)
                    throw new TimeoutException("The client request has exceeded the allowed time. Check if the server or the client are correctly synchronised.");

                NameValueCollection dQS = HttpUtility.ParseQueryString(_aes.Decrypt(b));

                DVMenu dvMenu = null;
                DVMenuSharedFolderItem dvSharedFolderItem = null;
                DVMenuItem dvMenuItem = null;
                DVFileItem dvFileItem = null;
                DVFileItem dvFileParentItem = null;
                DVMenuItem dvParentMenuItem = null;
                DWDisplay.GetMenuItemFromQS(DWState.DVUser, DWState.DVUser.DVMenus, dQS, false, ref dvMenu, ref dvSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileParentItem, ref dvParentMenuItem);

                if (dvSharedFolderItem != null)
                {
                    string file = dvSharedFolderItem.GetFilePath(dvFileItem);
                    if (file != null)
                        return _aes.EncryptBytes(File.ReadAllBytes(file));
                }
                return null;
            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Runs the same steps as _GWFV_: the timestamp check, the query-string lookup and the
        /// encrypted read. Callers choose between the two by method name.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string _GFMT_(string a, string b)
        {
            try
            {
                AESProvider _aes = new AESProvider();
                _aes.Initialize("CRYPTO_PASSWORD_PLACEHOLDER", "CRYPTO_SALT_PLACEHOLDER");

                DateTime dtDate = DateTime.ParseExact(_aes.Decrypt(a), "s", CultureInfo.InvariantCulture);
                TimeSpan ts = DateTime.UtcNow - dtDate;

                if (ts.TotalSeconds > Global.WFVTransferAllowedTime)
                    throw new TimeoutException("The client request has exceeded the allowed time. Check if the server or the client are correctly synchronised.");

                NameValueCollection dQS = HttpUtility.ParseQueryString(_aes.Decrypt(b));

                DVMenu dvMenu = null;
                DVMenuSharedFolderItem dvSharedFolderItem = null;
                DVMenuItem dvMenuItem = null;
                DVFileItem dvFileItem = null;
                DVFileItem dvFileParentItem = null;
                DVMenuItem dvParentMenuItem = null;
                DWDisplay.GetMenuItemFromQS(DWState.DVUser, DWState.DVUser.DVMenus, dQS, false, ref dvMenu, ref dvSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileParentItem, ref dvParentMenuItem);

                if (dvSharedFolderItem != null)
                {
                    string file = dvSharedFolderItem.GetFilePath(dvFileItem);
                    if (file != null)
                        return _aes.EncryptBytes(File.ReadAllBytes(file));
                }
                return null;
            }
            catch (Exception exc)
            {
                throw new SoapException(exc.Message, SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Saves uploaded content. CheckTransferTime validates the timestamp and decrypts the
        /// target path into d and the bytes into content. The bytes are Base64-encoded because
        /// FileManager.SaveFile takes them as a string, and the call passes the WFV encoding. The
        /// fault text comes from ExceptionBase.GetMessage rather than from the bare message.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void _SWFV_(string a, string b, string c)
        {
            try
            {
                string d;
                byte[] content;

                CheckTransferTime(a, b, c, out d, out content); 
                string encoded = Convert.ToBase64String(content);
                FileManager.SaveFile(d, encoded, FileManager.Encoding.WFV);
            }
            catch (Exception exc)
            {
                throw new SoapException(ExceptionBase.GetMessage(true, exc, 5, true), SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Same steps as _SWFV_, except that FileManager.SaveFile receives the FMT encoding.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void _SFMT_(string a, string b, string c)
        {
            try
            {
                string d;
                byte[] content; 
                CheckTransferTime(a, b, c, out d, out content); 
                string encoded = Convert.ToBase64String(content);
                FileManager.SaveFile(d, encoded, FileManager.Encoding.FMT);
            }
            catch (Exception exc)
            {
                throw new SoapException(ExceptionBase.GetMessage(true, exc, 5, true), SoapException.ServerFaultCode);
            }
        }

        /// <summary>
        /// Shared step for both save methods. The timestamp is decrypted and checked first, so an
        /// expired request fails before the path or content is decrypted. The out values are
        /// assigned only when the check passes; otherwise the TimeoutException reaches the caller's
        /// catch.
        /// </summary>
        private void CheckTransferTime(string pDate, string pFile, string pContent, out string file, out byte[] byteContent)
        {
            AESProvider _aes = new AESProvider();
            _aes.Initialize("CRYPTO_PASSWORD_PLACEHOLDER", "CRYPTO_SALT_PLACEHOLDER");

            DateTime dtDate = DateTime.ParseExact(_aes.Decrypt(pDate), "s", CultureInfo.InvariantCulture);
            TimeSpan ts = DateTime.UtcNow - dtDate;

            if (ts.TotalSeconds > Global.WFVTransferAllowedTime)
                throw new TimeoutException("The client request has exceeded the allowed time. Check if the server or the client are correctly synchronised.");

            file = _aes.Decrypt(pFile);
            byteContent = _aes.DecryptBytes(pContent);
        }
        #endregion
    }
}
