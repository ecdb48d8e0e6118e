/*
 * Declares a WCF service contract for a company's menus: listing them, listing those reachable
 * from given groups, and adding, updating, removing and restoring them. Menus are addressed by an
 * int ID, except in GetMenuByAlias.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface IMenus
    {
        [OperationContract]
        ZalviRoMenu_wcf[] GetMenus(string company);

        [OperationContract]
        ZalviRoMenu_wcf[] GetGroupsMenus(string company, string[] groups);
        
        [OperationContract]
        bool MenuExists(string company, int menuID);

        /// <summary>
        /// ZalviRoMenu_wcf is a struct, so GetMenu and GetMenuByAlias never return null.
        /// MenuExists answers presence by ID.
        /// </summary>
        [OperationContract]
        ZalviRoMenu_wcf GetMenu(string company, int menuID);

        [OperationContract]
        int AddNewMenu(string company, string menuAlias, string menuPath, int menuType);

        [OperationContract]
        bool RemoveMenu(string company, int menuID);

        [OperationContract]
        void UpdateMenu(string company, int menuID, string newMenuAlias, string newMenuPath);

        /// <summary>
        /// Takes menuAlias. ZalviRoMenu_wcf has no description member; besides Company, MenuID and
        /// MenuType it holds only MenuAlias and MenuPath.
        /// </summary>
        [OperationContract]
        void SetMenuDescription(string company, int menuID, string menuAlias);

        [OperationContract]
        void SetMenuPath(string company, int menuID, string menuPath);

        /// <summary>
        /// Unlike AddNewMenu, which returns an int, this takes menuID from the caller.
        /// </summary>
        [OperationContract]
        void RestoreMenu(string company, int menuID, string menuAlias, string menuPath, int menuType);

        /// <summary>
        /// Unlike GetMenu, the lookup takes the caller's groups as well as the alias.
        /// </summary>
        [OperationContract]
        ZalviRoMenu_wcf GetMenuByAlias(string company, string menuAlias, string[] groups);
    }
}
