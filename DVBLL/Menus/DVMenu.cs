using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    /// <summary>
    /// One of the user's menus as the Driver service keeps it (alias and folder, or web menu file). Its items
    /// are the folders of the menu folder on disk, each one a shared folder of files, or those of the web menu.
    /// </summary>
    [Serializable]
    public class DVMenu
    {
        public DVMenu(IZalviRoMenu menu)
        {
            Alias = menu.MenuAlias;
            Description = menu.MenuAlias;
            MenuPath = menu.MenuPath;
            MenuItems = new DVMenuItemList();
            try
            {
                int id = 0;
                if (File.Exists(MenuPath))   // a web menu (.wmu, as the menu builder saves it), read as the engine's converter gives it
                    AddWebMenuItems(WebMenuRoot(), MenuItems);
                else
                    foreach (string dir in Directory.GetDirectories(MenuPath))
                        MenuItems.Add(new DVMenuSharedFolderItem(this, ++id, System.IO.Path.GetFileName(dir), dir));
            }
            catch (Exception ex)
            {
                LoadingError = ex.Message;
            }
        }

        /// <summary>
        /// The root of the web menu's XML. In a method of its own: under Mono, compiling the constructor with the
        /// converter's types in it held up the loading of every menu (not only web menus) in the site.
        /// </summary>
        private System.Xml.XmlNode WebMenuRoot()
        {
            return new ZalviRo.DVWeb.WebMenu.Client.WMUConnection(MenuPath).XmlDoc.SelectSingleNode("/document/root");
        }

        /// <summary>The web menu's folders, query items and shared folders under that node of its XML.</summary>
        private void AddWebMenuItems(System.Xml.XmlNode parent, DVMenuItemList items)
        {
            foreach (System.Xml.XmlElement node in parent.SelectNodes("right/data/item"))
            {
                int id = int.Parse(node["id"].InnerText);
                string text = node["text"].InnerText;
                if (node.GetAttribute("classname") == "xmlCOneMenuFolderItemData")
                {
                    var folder = new DVMenuFolderItem { Menu = this, Id = id, Text = text, Alias = text };
                    AddWebMenuItems(node, folder.MenuItems);
                    items.Add(folder);
                }
                else if (node.GetAttribute("classname") == "xmlCOneMenuQueryItemData")
                    items.Add(new DVMenuQueryItem { Menu = this, Id = id, Text = text, Alias = text, ItemPath = node["filename"].InnerText, FileName = node["filename"].InnerText,
                        QueryName = node["queryorreportname"].InnerText, D7VEMItemType = D7VEMMenuItemType.Query, HTML = true });
                else if (node.GetAttribute("classname") == "xmlCOneMenuSharedFolderItemData")
                    items.Add(new DVMenuSharedFolderItem(this, id, text, node["physicalpath"].InnerText) { ShowAsCalendar = node["bshowfolderascalendar"].InnerText == "1" });
            }
        }

        public string Alias { get; private set; }
        public string Description { get; private set; }
        public string MenuPath { get; private set; }
        /// <summary>The menu's folder (MenuPath).</summary>
        public string Path { get { return MenuPath; } }
        public DVMenuItemList MenuItems { get; private set; }
        /// <summary>The signed-in user may make an export task of this menu's items (his CanCreateTask right).</summary>
        public bool CanCreateExportTask { get { DVUser user = DVUser.SignedIn; return user != null && user.CanCreateTask; } }
        /// <summary>null unless the menu's folder could not be read.</summary>
        public string LoadingError { get; private set; }

        public DVMenuItem GetMenuItem(int id)
        {
            return GetMenuItem(MenuItems, id);
        }

        public DVMenuItem GetMenuItem(long id)
        {
            return GetMenuItem(id, null);
        }

        public DVMenuItem GetMenuItem(long id, string relativePath)
        {
            return id > int.MaxValue || id < int.MinValue ? null : GetMenuItem((int)id);
        }

        /// <summary>
        /// The shared folder that a path of item names (the menu's folders, then the shared folder) leads to, or null;
        /// relativeItemPath is left at the shared folder's name and the path under it.
        /// </summary>
        public DVMenuItem GetSharedFolderFromPath(DVMenuItemList items, ref string[] relativeItemPath)
        {
            if (relativeItemPath.Length == 0)
                return null;
            foreach (DVMenuItem item in items)
            {
                if (!string.Equals(item.Text, relativeItemPath[0], StringComparison.OrdinalIgnoreCase))
                    continue;
                if (item is DVMenuSharedFolderItem)
                    return item;
                DVMenuFolderItem folder = item as DVMenuFolderItem;
                string[] under = relativeItemPath.Skip(1).ToArray();
                DVMenuItem found = folder == null ? null : GetSharedFolderFromPath(folder.MenuItems, ref under);
                if (found != null)
                {
                    relativeItemPath = under;
                    return found;
                }
            }
            return null;
        }

        /// <summary>The items from the menu's top down to the item of that id (empty when the menu has none).</summary>
        public List<DVMenuItem> GetMenuItemPath(long id, string relativePath = null)
        {
            List<DVMenuItem> path = new List<DVMenuItem>();
            FindPath(MenuItems, id, path);
            return path;
        }

        private static bool FindPath(DVMenuItemList items, long id, List<DVMenuItem> path)
        {
            foreach (DVMenuItem item in items)
            {
                path.Add(item);
                DVMenuFolderItem folder = item as DVMenuFolderItem;
                if (item.Id == id || (folder != null && FindPath(folder.MenuItems, id, path)))
                    return true;
                path.RemoveAt(path.Count - 1);
            }
            return false;
        }

        private static DVMenuItem GetMenuItem(DVMenuItemList items, int id)
        {
            foreach (DVMenuItem item in items)
            {
                if (item.Id == id)
                    return item;
                DVMenuFolderItem folder = item as DVMenuFolderItem;
                DVMenuItem found = folder == null ? null : GetMenuItem(folder.MenuItems, id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    [Serializable]
    public class DVMenuList : List<DVMenu>
    {
        public DVMenu FindByAlias(string alias)
        {
            return Find(m => string.Equals(m.Alias, alias, StringComparison.OrdinalIgnoreCase));
        }

        public DVMenu FindByDescription(string description)
        {
            return Find(m => string.Equals(m.Description, description, StringComparison.OrdinalIgnoreCase));
        }
    }
}
