/*
 * Loads the list of menus a user may see and finds single items inside them. The constructor asks
 * the COM helper for the user's menus and wraps each one in a Menu, and all of these Menus share
 * one UserAndGroups instance. FindMenuItem then picks a menu by description and searches that
 * menu's whole item tree by Id.
 */
using SECHLPSXLib;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData.Menus
{
    public class Menus
    {
        private UserAndGroups _userAndGroups;
        private Menu[] _menus;

        public Menus(UserAndGroups userAndGroups) : this(userAndGroups.User, userAndGroups.Groups, userAndGroups.AuthMode)
        {
        }

        public Menus(string user, string[] groups, UserAndAuthenticationMode.AuthMode authMode)
        {
            _userAndGroups = new UserAndGroups { User = user, Groups = groups, AuthMode = authMode };

            sechlpSXHelpers sechlp = new sechlpSXHelpers();

            object[] objs = (object[])sechlp.GetSecureUserMenusEx(new UserAndAuthenticationMode { AuthenticationMode = authMode, User = user }.ToString(), 1, false);

            // With no result _menus stays null, and AsEnumerable then yields nothing instead of
            // failing.
            if (objs == null)
                return;

            var valids = from data in objs select data as ID7SecureUserMenusDatas;

            var actualMenus = from data in valids select new Menu(_userAndGroups) { MenuId = data.MenuAlias, MenuDescription = data.MenuDescription, MenuPath = data.MenuPath };

            _menus = actualMenus.ToArray();
        }

        public IEnumerable<Menu> AsEnumerable()
        {
            if (_menus == null)
                yield break;

            foreach(Menu menu in _menus)
                yield return menu;
        }

        public Menu.MenuItemInfo FindMenuItem(string menuDescription, int menuItemId)
        {
            // Compares descriptions with ordinal, case-sensitive string equality and takes the
            // first menu when several share a description.
            Menu menu = AsEnumerable().Where(data => data.MenuDescription == menuDescription).FirstOrDefault();

            if (menu == null)
                throw new MenuException("Menu [" + menuDescription + "] not found for user [" + _userAndGroups.User + "] (" + _userAndGroups.AuthMode.ToString() + ")", MenuExceptionEnum.MenuNotFoundForUser);

            // Each call queries the helper again for this menu's items. The search covers nested
            // folders and stops at the first item whose Id equals menuItemId; items with a null Id
            // never match.
            Menu.MenuItemInfo menuItem = menu.AsEnumerable().Where(data => data.Id == menuItemId).FirstOrDefault();

            if (menuItem == null)
                throw new Exception("Menu Item [" + menuItemId + "] not found in menu [" + menuDescription + "]");

            return menuItem;
        }

    }
}
