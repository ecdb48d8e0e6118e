/*
 * Declares a COM-visible contract for menus in a company, addressed by an integer menuID. Menus
 * are created from an alias, a path and an integer type. They can be read all at once, filtered by
 * a string array of groups, or looked up by alias. AddNewMenu is the only member that returns an
 * int; every other lookup or change takes menuID from the caller.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("48A45370-D95A-47BC-B216-9F7E3967FBC1")]
    public interface IMenusManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        IZalviRoMenu[] GetMenus(string company);

        [ComVisible(true)]
        IZalviRoMenu[] GetGroupsMenus(string company, string[] groups);

        [ComVisible(true)]
        bool MenuExists(string company, int menuID);
       
        [ComVisible(true)]
        IZalviRoMenu GetMenu(string company, int menuID);

        [ComVisible(true)]
        IZalviRoMenu GetMenuByAlias(string company, string menuAlias, string[] groups);
        
        [ComVisible(true)]
        int AddNewMenu(string company, string menuAlias, string menuPath, int menuType);

        [ComVisible(true)]
        bool RemoveMenu(string company, int menuID);

        [ComVisible(true)]
        void UpdateMenu(string company, int menuID, string newMenuAlias, string newMenuPath);

        [ComVisible(true)]
        void SetMenuDescription(string company, int menuID, string menuAlias);

        [ComVisible(true)]
        void SetMenuPath(string company, int menuID, string menuPath);

        /// <summary>
        /// Unlike AddNewMenu, RestoreMenu takes the menuID from the caller rather than returning
        /// one. It also carries the menuType that UpdateMenu does not accept.
        /// </summary>
        [ComVisible(true)]
        void RestoreMenu(string company, int menuID, string menuAlias, string menuPath, int menuType);
    }
}
