/*
 * Implements IsechlpSXHelpers by creating a COM object from its class id on each call and
 * forwarding the call to one method of that object. No object is kept between calls, so every call
 * pays the activation cost and works on a fresh instance. Results are returned as the COM methods
 * give them, mostly as untyped objects that callers cast themselves.
 */
using System;
using System.Runtime.InteropServices;
using SECHLPSXLib;

namespace ZalviRo.Secure.ProdData
{
    public class sechlpSXHelpers : IsechlpSXHelpers
    {
        /// <summary>
        /// Looks up the type registered for the class id and creates an instance.
        /// Activator.CreateInstance throws if the class cannot be created.
        /// </summary>
        private static object CreateComObject(string clsid)
        {
            return Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid(clsid)));
        }

        public void GetParameters(string User, string ModelFile, out object Names, out object Values)
        {
            D7GetSecureUserModelParametersValuesX parametersValues = (D7GetSecureUserModelParametersValuesX)CreateComObject("98496015-2A34-11D3-8794-0000B45E9E36");
            // Names and Values come back as untyped out values, which ModelParameters casts to
            // string arrays.
            parametersValues.GetParameters(User, ModelFile, out Names, out Values);
        }
        
        public object GetUserGroups(string User)
        {
            D7GetUserGroupsX userGroups = (D7GetUserGroupsX)CreateComObject("98496012-2A34-11D3-8794-0000B45E9E36");
            return userGroups.GetUserGroups(User);
        }

        public IGenericPropertiesStore GetUserProperties(string User)
        {
            D7GetAllSecureUsersX allSecureUsers = (D7GetAllSecureUsersX)CreateComObject("639AB085-3808-11D2-87AA-0000B45E9E36");
            // Calls through the IGetUserProperties interface of the same object. If the object
            // lacks that interface, "as" yields null and the call throws.
            return (allSecureUsers as IGetUserProperties).GetUserProperties(User);
        }

        public object GetSecureUserMenusEx(string UID, int Type, bool bManagePermissions)
        {
            D7GetSecureUserMenusX userMenus = (D7GetSecureUserMenusX)CreateComObject("2923B074-04EF-11D2-BFDE-400000000113");
            return userMenus.GetSecureUserMenusEx(UID, Type, bManagePermissions);
        }

        public object GetSecureUserMenuItemsEx(string user, string[] groups, string menuPath, string menuDescription, int type = 1)
        {
            D7GetSecureUserMenuItemsX userMenuItems = (D7GetSecureUserMenuItemsX)CreateComObject("E9C8BE89-A0BC-4639-BCA2-001E4936A89D");
            // type is 1 when the caller leaves it out.
            return userMenuItems.GetSecureUserMenuItemsEx(user, groups, menuPath, menuDescription, type);
        }

        public void SetData(string key, object data)
        {
            // SetData and GetData each create a separate instance of the same class on every call.
            CnDOAuth2AuthorizedUserPropertiesXO userProperties = (CnDOAuth2AuthorizedUserPropertiesXO)CreateComObject("0F04D46C-4C82-4D2E-A286-4FEB0D41A5C3");
            userProperties.SetData(key, data);
        }
        public object GetData(string key)
        {
            CnDOAuth2AuthorizedUserPropertiesXO userProperties = (CnDOAuth2AuthorizedUserPropertiesXO)CreateComObject("0F04D46C-4C82-4D2E-A286-4FEB0D41A5C3");
            return userProperties.GetData(key);
        }

        public void SetSessionUserGroups(string User, object tab)
        {
            D7ServerMiscToolsX serverMiscTools = (D7ServerMiscToolsX)CreateComObject("CC93A902-59FE-11D3-87CC-0000B45E9E36");
            // tab is passed to the COM method untyped, exactly as received.
            serverMiscTools.SetSessionUserGroups(User, tab);
        }
    }
}
