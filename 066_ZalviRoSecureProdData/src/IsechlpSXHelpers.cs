/*
 * Declares the helper calls ProdData makes for model parameters, user groups and properties,
 * secure menus and menu items, session groups and keyed data; sechlpSXHelpers implements it and
 * UserAndGroups accepts one optionally.
 */
namespace ZalviRo.Secure.ProdData {

    public interface IsechlpSXHelpers {

        void GetParameters(string User, string ModelFile, out object Names, out object Values);

        object GetUserGroups(string User);

        SECHLPSXLib.IGenericPropertiesStore GetUserProperties(string User);

        object GetSecureUserMenusEx(string UID, int Type, bool bManagePermissions);

        object GetSecureUserMenuItemsEx(string user, string[] groups, string menuPath, string menuDescription, int type = 1);

        void SetSessionUserGroups(string User, object tab);

        void SetData(string key, object data);

        object GetData(string key);
    }
}
