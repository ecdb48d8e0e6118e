/*
 * Builds the list of menus a user may see, fetched once in the constructor from the SECHLPSXLib
 * helper. It also locates a single item inside one of them. Every Menu created here shares one
 * UserAndGroups instance, which each Menu later uses to fetch its own items.
 */
using System;
using System.Collections.Generic;
using SECHLPSXLib;
using System.Linq;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData.Menus
{
    public class Menus
    {
        private UserAndGroups _userAndGroups;
        private Menu[] _menus;

        /// <summary>
        /// Unpacks the argument so that both constructors build their own UserAndGroups copy rather
        /// than keeping the caller's object.
        /// </summary>
        public Menus(UserAndGroups userAndGroups) : this(userAndGroups.User, userAndGroups.Groups, userAndGroups.AuthMode) { }
        public Menus(string user, string[] groups, UserAndAuthenticationMode.AuthMode authMode)
        {
            _userAndGroups = new UserAndGroups() { User = user, Groups = groups, AuthMode = authMode };

            sechlpSXHelpers helper = new sechlpSXHelpers();

            // The helper takes the user and authentication mode as a single string, produced by
            // UserAndAuthenticationMode.ToString().
            UserAndAuthenticationMode userAndAuthenticationMode = new UserAndAuthenticationMode { AuthenticationMode = authMode, User = user };
            string userAndAuthenticationModeStr = userAndAuthenticationMode.ToString();

            Object[] rightsObjs = (Object[])helper.GetSecureUserMenusEx(userAndAuthenticationModeStr, 1, false);
            // On a null result _menus stays null, and AsEnumerable then yields nothing.
            if (rightsObjs == null)
                return;

            var en = rightsObjs.Select(data => (data as ID7SecureUserMenusDatas));
            _menus = en.Select(data => new Menu(_userAndGroups) { MenuId = data.MenuAlias, MenuDescription = data.MenuDescription, MenuPath = data.MenuPath }).ToArray();
        }

        public IEnumerable<Menu> AsEnumerable()
        {
            if (_menus == null)
                yield break;

            foreach (var menu in _menus)
                yield return menu;
        }

        /// <summary>
        /// Takes the first menu whose description equals the argument exactly. It then searches
        /// every level of that menu's tree for the Id, so items with a null Id never match. A
        /// missing menu raises MenuException(MenuNotFoundForUser), while a missing item raises a
        /// plain System.Exception.
        /// </summary>
        public Menu.MenuItemInfo FindMenuItem(string menuDescription, int menuItemId)
        {
            var menu = AsEnumerable().Where(data => data.MenuDescription == menuDescription).FirstOrDefault();

            if (menu == null)
                throw new MenuException("Menu [" + menuDescription + "] not found for user [" + _userAndGroups.User + "] (" + _userAndGroups.AuthMode.ToString() + ")", MenuExceptionEnum.MenuNotFoundForUser);

            var item = menu.AsEnumerable().Where(data => data.Id == menuItemId).FirstOrDefault();
            if (item == null)
                throw new System.Exception("Menu Item [" + menuItemId.ToString() + "] not found in menu [" + menuDescription + "]");

            return item;
        }
    }
}
