/*
 * Implements IsechlpSXHelpers by forwarding each call to a COM object from SECHLPSXLib that is
 * created anew for that call and then dropped, so the class holds no fields and no state between
 * calls. Results come back as the COM objects return them, mostly untyped objects that callers
 * such as UserAndGroups cast.
 */
using SECHLPSXLib;

namespace ZalviRo.Secure.ProdData {
    /// <summary>
    /// It wraps sechlpSx.dllc library
    /// </summary>
    public class sechlpSXHelpers : IsechlpSXHelpers {
        public void GetParameters(string User, string ModelFile, out object Names, out object Values) {
            // Names and Values are filled by the COM call and passed back through the out
            // parameters unchanged.
            ID7GetSecureUserModelParametersValues security = new D7GetSecureUserModelParametersValuesX();
            security.GetParameters(User, ModelFile, out Names, out Values);
        }

        public object GetUserGroups(string User) {

            ID7GetUserGroups security = new D7GetUserGroupsX();
            return security.GetUserGroups(User);

        }

        public IGenericPropertiesStore GetUserProperties(string User) {
            // The cast uses as, so if the object does not expose IGetUserProperties, security is
            // null and the next line throws NullReferenceException.
            IGetUserProperties security = new D7GetAllSecureUsersX() as IGetUserProperties;
            return security.GetUserProperties(User);
        }

        public object GetSecureUserMenusEx(string UID, int Type, bool bManagePermissions) {
            ID7GetSecureUserMenus security = new D7GetSecureUserMenusX();
            return security.GetSecureUserMenusEx(UID, Type, bManagePermissions);
        }

        public object GetSecureUserMenuItemsEx(string user, string[] groups, string menuPath, string menuDescription, int type = 1) {

            // type defaults to 1 and is passed through unchanged together with the user's group
            // names.
            ID7GetSecureUserMenuItems security = new D7GetSecureUserMenuItemsX();

            return security.GetSecureUserMenuItemsEx(user, groups, menuPath, menuDescription,
                type);
        }

        public void SetSessionUserGroups(string User, object tab) {
            // Hands the group table for the user's session to the COM server; tab is passed on as
            // given.
            D7ServerMiscToolsX security = new D7ServerMiscToolsX();
            security.SetSessionUserGroups(User, tab);
        }

        public void SetData(string key, object data) {

            // SetData and GetData each create their own instance, so a value stored here is
            // readable by GetData only if the COM class keeps it beyond a single instance.
            ICnDOAuth2AuthorizedUserProperties d = new CnDOAuth2AuthorizedUserPropertiesXO();
            d.SetData(key, data);
        }

        public object GetData(string key) {

            ICnDOAuth2AuthorizedUserProperties d = new CnDOAuth2AuthorizedUserPropertiesXO();
            return d.GetData(key);

        }
    }
}
