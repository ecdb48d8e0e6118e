/*
 * Reads one of a user's menus from the COM helper and flattens its tree into MenuItemInfo records.
 * The public AsEnumerable asks sechlpSXHelpers for the menu's items, using the UserAndGroups given
 * to the constructor plus MenuPath and MenuDescription. The private iterator then walks those
 * items depth first, yielding each folder before its children. BuildItemBaseInfo turns one raw
 * item into a MenuItemInfo, and GetInterface later recasts the stored COM object according to the
 * item type.
 */
using SECHLPSXLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZalviRo.Secure.ProdData.Menus
{
    public class Menu
    {
        private UserAndGroups _userAndGroups;

        public string MenuId { get; set; }
        public string MenuDescription { get; set; }
        public string MenuPath { get; set; }

        public Menu(UserAndGroups userAndGroups)
        {
            _userAndGroups = userAndGroups;
        }

        internal static ID7SecureUserMenuItemsDatas[] ObjectArrayToID7SecureUserMenuItemsDatasArray(object[] array)
        {
            // Uses as, so an element that does not implement ID7SecureUserMenuItemsDatas becomes a
            // null entry here instead of throwing.
            return (from object data in array select data as ID7SecureUserMenuItemsDatas).ToArray();
        }

        private MenuItemInfo BuildItemBaseInfo(ID7SecureUserMenuItemsDatas item, int level)
        {
            MenuItemType type = (MenuItemType)item.Type;
            // Expects item.Item to be an object array and keeps only its first element, bound late
            // so that missing members fail only at run time.
            dynamic rawComObject = ((object[])item.Item)[0];

            string alias = default(string);

            // Each property is read in its own try, so a member the COM object lacks leaves just
            // that field null while the others are still filled.
            try
            {
                alias = rawComObject.Alias;
            }
            catch (Exception)
            {
            }

            string text = default(string);

            try
            {
                text = rawComObject.Text;
            }
            catch (Exception)
            {
            }

            int? id = null;

            try
            {
                id = rawComObject.Id;
            }
            catch (Exception)
            {
            }

            return new MenuItemInfo { Level = level, Type = type, Id = id, RawComObject = rawComObject, Alias = alias, Text = text };
        }

        private IEnumerable<MenuItemInfo> AsEnumerable(ID7SecureUserMenuItemsDatas[] items, int level)
        {
            foreach (ID7SecureUserMenuItemsDatas itemRaw in items)
            {
                MenuItemInfo item = BuildItemBaseInfo(itemRaw, level);

                // The folder is yielded before its children, giving pre-order: a folder at level 1
                // is followed by its contents at level 2, then by its next sibling at level 1.
                yield return item;

                if (item.Type == MenuItemType.Folder)
                {
                    ID7MenuFolderItemData menuItemRaw = item.RawComObject as ID7MenuFolderItemData;

                    string itemText = menuItemRaw.Text;
                    int itemId = menuItemRaw.Id;
                    int itemPreferredId = menuItemRaw.PreferredId;

                    // A folder's children come from the raw item's Right member, cast to an object
                    // array.
                    ID7SecureUserMenuItemsDatas[] items2 = ObjectArrayToID7SecureUserMenuItemsDatasArray((object[])itemRaw.Right);

                    foreach (MenuItemInfo i in AsEnumerable(items2, level + 1))
                        yield return i;
                }
            }
        }

        public IEnumerable<MenuItemInfo> AsEnumerable()
        {
            sechlpSXHelpers sechlp = new sechlpSXHelpers();

            // This call runs when AsEnumerable is called, not when the result is enumerated, so
            // each call queries the helper again, while the item walk itself stays lazy.
            object[] objs = (object[])sechlp.GetSecureUserMenuItemsEx(_userAndGroups.User, _userAndGroups.Groups, MenuPath, MenuDescription, 1);

            var allObjects = ObjectArrayToID7SecureUserMenuItemsDatasArray(objs);

            // Top-level items start at level 1.
            return AsEnumerable(allObjects, 1);
        }
        public class MenuItemInfo
        {
            public int Level { get; set; }
            public MenuItemType Type { get; set; }
            public int? Id { get; set; }
            public object RawComObject { get; set; }
            public string Alias { get; set; }
            public string Text { get; set; }

            public object Interface
            {
                get { return GetInterface(); }
            }

            public override string ToString()
            {
                return "Level = " + Level + ", Id = " + (Id.HasValue ? Id.Value.ToString() : "<null>") + ", Type = " + Type + ", Text = " + Text;
            }

            public object GetInterface()
            {
                object rv = null;

                // Query and Report items share the query interface and SharedFolder maps to its
                // own interface. Any other type, or an object lacking the interface, gives null.
                switch (Type)
                {
                    case MenuItemType.Query:
                    case MenuItemType.Report:
                        rv = RawComObject as ID7MenuQueryItemData;
                        break;

                    case MenuItemType.SharedFolder:
                        rv = RawComObject as ID7MenuSharedFolderItemData;
                        break;
                }

                return rv;
            }
        }
    }
}
