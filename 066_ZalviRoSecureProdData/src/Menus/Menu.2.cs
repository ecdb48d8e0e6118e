/*
 * Flattens a user's menu tree from the SECHLPSXLib helper into a depth-first sequence of
 * MenuItemInfo records. The public AsEnumerable fetches the top-level items with the stored user,
 * groups, MenuPath and MenuDescription, then hands them to the private recursive AsEnumerable at
 * level 1. BuildItemBaseInfo reads each item's raw object late-bound. Folder items recurse into
 * their children one level deeper.
 */
using SECHLPSXLib;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Secure.UserManagement;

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

        /// <summary>
        /// Uses "as", so any element that does not implement ID7SecureUserMenuItemsDatas becomes a
        /// null entry instead of throwing.
        /// </summary>
        internal static ID7SecureUserMenuItemsDatas[] ObjectArrayToID7SecureUserMenuItemsDatasArray(Object[] array)
        {
            var en = array.Select(data => (data as ID7SecureUserMenuItemsDatas));
            return en.ToArray();
        }

        /// <summary>
        /// Item.Item is expected to be an object array whose first element is the payload. Each
        /// late-bound property read has its own try/catch, so a payload that lacks Alias, Text or
        /// Id leaves just that field null.
        /// </summary>
        private MenuItemInfo BuildItemBaseInfo(ID7SecureUserMenuItemsDatas item, int level)
        {
            MenuItemType type = (MenuItemType)item.Type;

            dynamic objItem = ((Object[])item.Item)[0];
            string alias = null;
            string text = null;
            int? id = null;
            try { alias = objItem.Alias; } catch (Exception) { }
            try { text = objItem.Text; } catch (Exception) { }
            try { id = objItem.Id; } catch (Exception) { }

            MenuItemInfo item_info = new MenuItemInfo()
            {
                Level = level,
                Type = type,
                Id = id,
                RawComObject = objItem,
                Alias = alias,
                Text = text
            };

            return item_info;
        }

        /// <summary>
        /// The order is pre-order: each item is yielded before its children. For example, a level-1
        /// folder with two children yields the folder (1), child (2), child (2), and then the next
        /// level-1 item.
        /// </summary>
        private IEnumerable<MenuItemInfo> AsEnumerable(ID7SecureUserMenuItemsDatas[] items, int level)
        {
            foreach (var item in items)
            {
                var item_info = BuildItemBaseInfo(item, level);
                yield return item_info;

                switch (item_info.Type)
                {
                    case MenuItemType.Folder:
                        ID7MenuFolderItemData item_info_folder_item = (item_info.RawComObject as ID7MenuFolderItemData);
                        string text = item_info_folder_item.Text;
                        int id = item_info_folder_item.Id;
                        int pid = item_info_folder_item.PreferredId;

                        // A folder's children come from item.Right, not from the payload, and are
                        // walked with level + 1.
                        ID7SecureUserMenuItemsDatas[] subitems = ObjectArrayToID7SecureUserMenuItemsDatasArray((Object[])item.Right);

                        var submitem_infos = AsEnumerable(subitems, level + 1);
                        foreach (var submitem_info in submitem_infos)
                        {
                            yield return submitem_info;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// The COM call runs as soon as this method is called. The tree walk runs lazily as the
        /// result is enumerated, and every call fetches the items again.
        /// </summary>
        public IEnumerable<MenuItemInfo> AsEnumerable()
        {
            sechlpSXHelpers helper = new sechlpSXHelpers();
            Object[] items = helper.GetSecureUserMenuItemsEx(_userAndGroups.User, _userAndGroups.Groups, MenuPath, MenuDescription, 1);

            var en = ObjectArrayToID7SecureUserMenuItemsDatasArray(items);
            return AsEnumerable(en, 1);
        }

        public class MenuItemInfo
        {
            public int Level { get; set; }
            public MenuItemType Type { get; set; }
            public int? Id { get; set; }
            public Object RawComObject { get; set; }

            public string Alias { get; set; }
            public string Text { get; set; }

            /// <summary>
            /// This is recomputed on each access through GetInterface.
            /// </summary>
            public Object Interface { get { return GetInterface(); } }

            public override string ToString()
            {
                string str = "Level = " + Level.ToString() + ", Id = " + (Id.HasValue ? Id.Value.ToString() : "<null>") +
                       ", Type = " + Type.ToString() + ", Text = " + Text;

                return str ?? "<null>";
            }

            /// <summary>
            /// Query and Report share the query interface, and SharedFolder gets its own. Every
            /// other type, folders included, returns null, as does a payload that lacks the
            /// interface.
            /// </summary>
            public Object GetInterface()
            {
                Object ret = null;

                switch (Type)
                {
                    case MenuItemType.Query:
                    case MenuItemType.Report:
                        ret = (RawComObject as ID7MenuQueryItemData);
                        break;
                    case MenuItemType.SharedFolder:
                        ret = (RawComObject as ID7MenuSharedFolderItemData);
                        break;
                }

                return ret;
            }
        }
    }
}
