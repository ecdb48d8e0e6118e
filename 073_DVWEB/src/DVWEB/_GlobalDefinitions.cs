/*
 * Plain data classes describe a tree of menu and folder items and the details of a single item.
 * Each ZalviRoMenuItem can hold child items in its MenuItems list, and its CanBrowse flag is
 * derived from its item type through IsFolderType. BrowseInfos groups three lists of these items
 * with a current item name, and ItemInfos carries URL parts, a display path and file flags for one
 * item.
 */
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using ZalviRo.Security.Cryptography.ASE;
using DVAccess;
using DVAccess.WCFService;

namespace DVWEB
{
    public class ZalviRoMenuItem
    {
        public string MenuID;
        public string ItemName;
        public string ItemID;
        public ZalviroMenuItemType ItemType;
        public string GroupSharedFolder;
        public string RelPath;
        /// <summary>
        /// No constructor creates this list, so a caller must assign it before AddMenuItem is used.
        /// </summary>
        public List<ZalviRoMenuItem> MenuItems;
        public bool CanBrowse;
        public string CssClass;
        public string DisplayName;
        /// <summary>
        /// Eight kinds count as browsable: Menu, MenuFolder, SharedFolder, GroupFolder, Folder,
        /// WFVFolder, QueriesFolder and ReportsFolder. Any other value returns false.
        /// </summary>
        internal static bool IsFolderType(ZalviroMenuItemType itemType)
        {
            if ((itemType == ZalviroMenuItemType.Menu) ||
                (itemType == ZalviroMenuItemType.MenuFolder) ||
                (itemType == ZalviroMenuItemType.SharedFolder) ||
                (itemType == ZalviroMenuItemType.GroupFolder) ||
                (itemType == ZalviroMenuItemType.Folder) ||
                (itemType == ZalviroMenuItemType.WFVFolder) ||
                (itemType == ZalviroMenuItemType.QueriesFolder) ||
                (itemType == ZalviroMenuItemType.ReportsFolder)
                )
                return true;
            return false;
        }

        public ZalviRoMenuItem()
        {

        }
        /// <summary>
        /// Here DisplayName simply copies the item name, RelPath stays unset and GroupSharedFolder
        /// is null.
        /// </summary>
        public ZalviRoMenuItem(string sMenuID,
            string sItemName,
            string itemID,
            ZalviroMenuItemType itemType,
            string sCssClass)
        {
            MenuID = sMenuID;
            ItemName = sItemName;
            ItemID = itemID;
            ItemType = itemType;
            CssClass = sCssClass;
            DisplayName = sItemName;
            // CanBrowse is computed only here, so assigning ItemType later does not update it.
            CanBrowse = IsFolderType(ItemType);
            GroupSharedFolder = null;
        }
        /// <summary>
        /// Unlike the shorter constructor, the display name is passed separately from the item
        /// name, and the shared folder and relative path are set from arguments.
        /// </summary>
        public ZalviRoMenuItem(string sMenuID, string sItemName, string itemID, ZalviroMenuItemType itemType, string sCssClass, string sDisplayName, string sGroupSharedFolder, string sRelPath)
        {
            MenuID = sMenuID;
            ItemName = sItemName;
            ItemID = itemID;
            ItemType = itemType;
            CssClass = sCssClass;
            RelPath = sRelPath;
            DisplayName = sDisplayName;
            CanBrowse = IsFolderType(ItemType);
            GroupSharedFolder = sGroupSharedFolder;
        }
        public void AddMenuItem(ZalviRoMenuItem menuItem)
        {
            MenuItems.Add(menuItem);
        }
    }
 
    public class ItemInfos
    {
        public string UrlBase;
        public string QueryString;
        public string DisplayPath;
        public string ItemName;
        /// <summary>
        /// This is a plain string, not the ZalviroMenuItemType enum used by menu items.
        /// </summary>
        public string ItemType;
        public bool ReadOnlyFile;
        public bool ExistsFile;
        public ItemInfos() { }
        public ItemInfos(string sUrlBase, string sQueryString, string sDisplayPath, string sItemName, string sItemType, bool bReadOnlyFile, bool bExistsFile)
        {
            UrlBase = sUrlBase;
            QueryString = sQueryString;
            DisplayPath = sDisplayPath;
            ItemName = sItemName;
            ItemType = sItemType;
            ReadOnlyFile = bReadOnlyFile;
            ExistsFile = bExistsFile;
        }

    }

    /// <summary>
    /// Holds four values together: three lists of menu items and the name of the current item.
    /// </summary>
    public class BrowseInfos
    {
        public List<ZalviRoMenuItem> menus;
        public List<ZalviRoMenuItem> pathItems;
        public List<ZalviRoMenuItem> currItems;
        public string currItemname;
        public BrowseInfos() { }
    }
}
