/*
 * Describes one node of a menu tree: identifiers, type, display text, CSS class, an optional
 * relative path and group shared folder, and child items. The constructors derive CanBrowse from
 * the item type, and AddMenuItem appends a child to MenuItems.
 */
using System.Collections.Generic;

namespace DVWEB
{
    /////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    public class ZalviRoMenuItem
    {
        public string MenuID;
        public string ItemName;
        public string ItemID;
        public ZalviroMenuItemType ItemType;
        public string GroupSharedFolder;
        public string RelPath;
        public List<ZalviRoMenuItem> MenuItems;
        public bool CanBrowse;
        public string CssClass;
        public string DisplayName;

        //*******************************************************************

        //------------------------------------------------------------------
        internal static bool IsFolderType(ZalviroMenuItemType itemType)
        {

            // Eight types count as folders: Menu, MenuFolder, SharedFolder, GroupFolder, Folder,
            // WFVFolder, QueriesFolder and ReportsFolder. Any other type is not browsable.
            if (itemType == ZalviroMenuItemType.Menu ||
                    itemType == ZalviroMenuItemType.MenuFolder ||
                    itemType == ZalviroMenuItemType.SharedFolder ||
                    itemType == ZalviroMenuItemType.GroupFolder ||
                    itemType == ZalviroMenuItemType.Folder ||
                    itemType == ZalviroMenuItemType.WFVFolder ||
                    itemType == ZalviroMenuItemType.QueriesFolder ||
                    itemType == ZalviroMenuItemType.ReportsFolder
                )
            {
                return true;
            }

            return false;
        }

        //------------------------------------------------------------------
        public ZalviRoMenuItem()
        {
        }

        //------------------------------------------------------------------
        public ZalviRoMenuItem(string sMenuID, string sItemName, string itemID, ZalviroMenuItemType itemType, string sCssClass)
        {
            MenuID = sMenuID;
            ItemName = sItemName;
            ItemID = itemID;
            ItemType = itemType;
            CssClass = sCssClass;
            // The short constructor uses the item name as the display name and leaves RelPath
            // null.
            DisplayName = sItemName;

            // CanBrowse is fixed at construction, so changing ItemType later does not update it.
            CanBrowse = IsFolderType(ItemType);
            GroupSharedFolder = null;
        }

        public ZalviRoMenuItem(string sMenuID, string sItemName, string itemID, ZalviroMenuItemType itemType, string sCssClass, string sDisplayName, string sGroupSharedFolder, string sRelPath)
        {
            MenuID = sMenuID;
            ItemName = sItemName;
            ItemID = itemID;
            ItemType = itemType;
            CssClass = sCssClass;
            RelPath = sRelPath;
            DisplayName = sDisplayName;

            // Uses the same derivation as the short constructor, but here the display name, group
            // shared folder and relative path come from the caller.
            CanBrowse = IsFolderType(ItemType);
            GroupSharedFolder = sGroupSharedFolder;
        }

        //------------------------------------------------------------------
        public void AddMenuItem(ZalviRoMenuItem menuItem)
        {
            // No constructor creates MenuItems, so the caller must assign a list before the first
            // call, or this throws NullReferenceException.
            MenuItems.Add(menuItem);
        }
    }
}
