using System;
using System.IO;
using ZalviRo.RENRINO.Project;

namespace DVBLL
{
    /// <summary>
    /// A menu item showing a folder on disk (PhysicalPath): its files and sub-folders are read when a
    /// page loads them.
    /// </summary>
    [Serializable]
    public class DVMenuSharedFolderItem : DVMenuItem
    {
        public DVMenuSharedFolderItem(DVMenu menu, int id, string text, string physicalPath) : base(menu, id, text)
        {
            Alias = text;
            PhysicalPath = physicalPath;
            ItemPath = physicalPath;
            SECHLPSXItemType = SECHLPSXMenuItemType.SharedFolder;
            Formats = new string[0];
            FileItems = new DVFileItemList();
            CanWrite = true;
            CanDelete = true;
        }

        public string PhysicalPath { get; set; }
        public bool IsGroupSharedFolder { get; set; }
        public bool IsUserSharedFolder { get; set; }
        public bool ShowAsCalendar { get; set; }
        public bool ShowVisionItemTypeAsSubdirectory { get; set; }
        public bool CanWrite { get; set; }
        public bool CanDelete { get; set; }
        /// <summary>What the user may do in the folder (Read always; Write and Delete as CanWrite/CanDelete).</summary>
        public DVActionType Rights
        {
            get { return DVActionType.Read | (CanWrite ? DVActionType.Write : 0) | (CanDelete ? DVActionType.Delete : 0); }
        }
        /// <summary>The output formats the folder's projects are offered in (beside HTML and PDF).</summary>
        public string[] Formats { get; set; }
        public bool HTML { get; set; }
        public bool PDF { get; set; }
        /// <summary>Files are listed without their extension.</summary>
        public bool HideExtension { get; set; }
        /// <summary>The folder's sub-folders are listed (else only its files).</summary>
        public bool DisplaySubfolders { get; set; } = true;
        /// <summary>Sub-folders without files are left out of the list.</summary>
        public bool MaskEmptyDirs { get; set; }
        public DVFileItemList FileItems { get; private set; }

        /// <summary>Reads the first level of the folder (and, with recursive, every level below).</summary>
        public void LoadSharedFolderContent(DVUser dvUser, bool recursive)
        {
            FileItems.Clear();
            Load(PhysicalPath, FileItems, recursive);
        }

        /// <summary>As LoadSharedFolderContent; folders without files stay in the list.</summary>
        public void LoadSharedFolderContentWithEmptyGroupFolders(DVUser dvUser, bool recursive)
        {
            LoadSharedFolderContent(dvUser, recursive);
        }

        public void LoadFolderContent(DVUser dvUser, DVFileItem folder)
        {
            folder.Items.Clear();
            Load(folder.ItemPath, folder.Items, false);
        }

        /// <summary>The content of the folder at relPath under the shared folder (empty when there is none).</summary>
        public DVFileItemList LoadFolderContent(DVUser dvUser, string relPath)
        {
            DVFileItem folder = GetFolderItem(dvUser, relPath);
            return folder == null ? new DVFileItemList() : folder.Items;
        }

        private void Load(string dir, DVFileItemList list, bool recursive)
        {
            if (!Directory.Exists(dir))
                return;
            foreach (string sub in Directory.GetDirectories(dir))
            {
                DVFileItem item = new DVFileItem(sub, GetRelativePath(sub));
                if (recursive)
                    Load(sub, item.Items, true);
                list.Add(item);
            }
            foreach (string file in Directory.GetFiles(dir))
                list.Add(new DVFileItem(file, GetRelativePath(file)));
        }

        private string GetRelativePath(string fullPath)
        {
            return fullPath.Substring(PhysicalPath.TrimEnd(Path.DirectorySeparatorChar).Length).TrimStart(Path.DirectorySeparatorChar);
        }

        /// <summary>The full path of a path relative to the folder; null when it leaves the folder.</summary>
        public string GetFullFilePath(string relPath, bool mustExist)
        {
            string root = Path.GetFullPath(PhysicalPath).TrimEnd(Path.DirectorySeparatorChar);
            string full = Path.GetFullPath(Path.Combine(root, (relPath ?? string.Empty).Replace('\\', '/').TrimStart('/')));
            if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar))
                return null;
            if (mustExist && !File.Exists(full) && !Directory.Exists(full))
                return null;
            return full;
        }

        public string GetFilePath(DVFileItem item)
        {
            return GetFullFilePath(item.RelPath, false);
        }

        public DVFileItem GetFileItem(DVUser dvUser, string relPath)
        {
            string full = GetFullFilePath(relPath, true);
            return full == null || !File.Exists(full) ? null : new DVFileItem(full, GetRelativePath(full));
        }

        public DVFileItem GetFolderItem(DVUser dvUser, string relPath)
        {
            string full = GetFullFilePath(relPath, true);
            if (full == null || !Directory.Exists(full))
                return null;
            DVFileItem folder = new DVFileItem(full, GetRelativePath(full));
            Load(full, folder.Items, false);
            return folder;
        }

        /// <summary>The entry at relPath under the folder (a folder with its content, or a file); null at the folder's top or when there is none.</summary>
        public DVFileItem GetMenuItem(string relPath, DVUser dvUser, bool loadContent)
        {
            if (string.IsNullOrEmpty(relPath))
                return null;
            return GetFolderItem(dvUser, relPath) ?? GetFileItem(dvUser, relPath);
        }

        /// <summary>The entries from the folder's top down to the one at relPath (the pages' navigation bar).</summary>
        public System.Collections.Generic.List<DVFileItem> GetMenuItemPath(string relPath, DVUser dvUser)
        {
            var path = new System.Collections.Generic.List<DVFileItem>();
            string walked = string.Empty;
            foreach (string part in (relPath ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                walked = walked.Length == 0 ? part : walked + "/" + part;
                DVFileItem item = GetMenuItem(walked, dvUser, false);
                if (item == null)
                    break;
                path.Add(item);
            }
            return path;
        }

        /// <summary>
        /// As GetMenuItemPath; below a project (.wfv) the path goes on to the folder of its queries or reports
        /// (itemType, a DVFileItemType number) and to the query or report named itemName.
        /// </summary>
        public System.Collections.Generic.List<DVFileItem> GetMenuItemPath(string relPath, string itemType, string itemName, DVUser dvUser)
        {
            var path = GetMenuItemPath(relPath, dvUser);
            DVFileItem wfv = path.Count == 0 ? null : path[path.Count - 1];
            int type;
            if (wfv == null || wfv.Type != DVFileItemType.WFVFolder || !int.TryParse(itemType, out type))
                return path;
            DVFileItemType fileType = (DVFileItemType)type;
            bool report = fileType == DVFileItemType.Report || fileType == DVFileItemType.ReportsFolder;
            if (report || fileType == DVFileItemType.Query || fileType == DVFileItemType.QueriesFolder)
                path.Add(GetFolderItemFromWFV(dvUser, wfv, report ? DVFileItemType.ReportsFolder : DVFileItemType.QueriesFolder));
            if (!string.IsNullOrEmpty(itemName) && (fileType == DVFileItemType.Query || fileType == DVFileItemType.Report))
            {
                DVFileItem leaf = GetFileItemFromWFV(dvUser, wfv, itemName, fileType);
                if (leaf != null)
                    path.Add(leaf);
            }
            return path;
        }

        /// <summary>path without its index-th component ('/' or '\' separated).</summary>
        public static string PathRemoveComponent(string path, int index)
        {
            string[] parts = (path ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (index < 0 || index >= parts.Length)
                return path;
            var list = new System.Collections.Generic.List<string>(parts);
            list.RemoveAt(index);
            return string.Join(Path.DirectorySeparatorChar.ToString(), list);
        }

        /// <summary>The dated files of a folder of the shared folder, for the calendar view.</summary>
        public DVCalendarFolderContent GetXMLContentAsCalendar(DVUser dvUser, string relPath)
        {
            DVFileItem folder = string.IsNullOrEmpty(relPath) ? null : GetFolderItem(dvUser, relPath);
            if (folder == null)
                LoadSharedFolderContent(dvUser, false);
            DVCalendarFolderContent content = new DVCalendarFolderContent
            {
                MenuID = Menu == null ? null : Menu.Alias,
                MenuItemID = Id,
                PhysicalPath = PhysicalPath,
                RelativePath = relPath
            };
            foreach (DVFileItem item in folder == null ? FileItems : folder.Items)
                if (item.CalendarFileType != DVCalendarFileType.None)
                    content.Items.Add(item);
            return content;
        }

        /// <summary>
        /// The content of a project (.wfv) as the engine reads it: a folder of its queries and a folder of
        /// its reports, each entry named after its item.
        /// </summary>
        public void GetWFVItems(DVUser dvUser, DVFileItem wfv)
        {
            wfv.Items.Clear();
            wfv.Items.Add(GetFolderItemFromWFV(dvUser, wfv, DVFileItemType.QueriesFolder));
            wfv.Items.Add(GetFolderItemFromWFV(dvUser, wfv, DVFileItemType.ReportsFolder));
        }

        /// <summary>The folder of the project's queries (QueriesFolder) or reports (ReportsFolder).</summary>
        public DVFileItem GetFolderItemFromWFV(DVUser dvUser, DVFileItem wfv, DVFileItemType type)
        {
            string path = GetFilePath(wfv);
            bool queries = type == DVFileItemType.QueriesFolder;
            DVFileItem folder = new DVFileItem { Type = type, DisplayName = queries ? "Queries" : "Reports", RelPath = wfv.RelPath, ItemPath = path, FileName = wfv.FileName };
            foreach (string name in queries ? WFVProject.GetQueriesNames(path) : WFVProject.GetReportsName(path))
                folder.Items.Add(new DVFileItem
                {
                    Type = queries ? DVFileItemType.Query : DVFileItemType.Report,
                    DisplayName = name,
                    FileName = wfv.FileName,
                    RelPath = wfv.RelPath,
                    ItemPath = path,
                    ModificationTime = wfv.ModificationTime
                });
            return folder;
        }

        /// <summary>The project's query or report of that name (type Query/QueriesFolder or Report/ReportsFolder); null when it has none.</summary>
        public DVFileItem GetFileItemFromWFV(DVUser dvUser, DVFileItem wfv, string itemName, DVFileItemType type)
        {
            bool report = type == DVFileItemType.Report || type == DVFileItemType.ReportsFolder;
            DVFileItem folder = GetFolderItemFromWFV(dvUser, wfv, report ? DVFileItemType.ReportsFolder : DVFileItemType.QueriesFolder);
            return folder.Items.Find(i => i.DisplayName == itemName);
        }

        public DVMenuItem GetDVMenuExeItem(DVUser dvUser, string pwd, int timeout, DVFileItem item)
        {
            // a query of a project: the engine opens the project and gives the query's parameters (name, value)
            var exe = new DVMenuQueryItem { Menu = Menu, Id = Id, Text = item.DisplayName, ItemPath = item.ItemPath, FileName = item.ItemPath, QueryName = item.DisplayName, D7VEMItemType = D7VEMMenuItemType.Query, HTML = true };
            exe.BuildParamsList(null, dvUser, pwd, timeout, true, true);
            return exe;
        }
    }
}
