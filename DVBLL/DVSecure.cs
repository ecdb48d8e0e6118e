using System;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    /// <summary>
    /// The security administration of the portal (users, groups, rights, properties, data-source
    /// logins, menus and the lock of the security database), through the Driver service client of
    /// 070, connected as the signed-in user. (RemoveAllLocksForUser: DVBLL/Locks/DVSecureLocks.cs.)
    /// </summary>
    public partial class DVSecure
    {
        // the menus added from the portal's security page are web menus (.wmu files)
        const int WebMenuType = 1;
        // the model of the security properties (model properties belong to the report engine)
        const string SecurePropModel = "#";

        static T Connect<T>(T management, DVUser user, Action<T, string, string> init)
        {
            init(management, user.DVUserName, user.LeoCnxID);
            return management;
        }

        static ZalviroUsersManagement Users(DVUser user) { return Connect(new ZalviroUsersManagement(), user, (m, u, c) => m.InitConnection(u, c)); }
        static ZalviroGroupsManagement Groups(DVUser user) { return Connect(new ZalviroGroupsManagement(), user, (m, u, c) => m.InitConnection(u, c)); }
        static ZalviroUsersGroupsManagement UsersGroups(DVUser user) { return Connect(new ZalviroUsersGroupsManagement(), user, (m, u, c) => m.InitConnection(u, c)); }
        static ZalviroRightsManagement Rights(DVUser user) { return Connect(new ZalviroRightsManagement(), user, (m, u, c) => m.InitConnection(u, c)); }
        static ZalviroPropertiesManagement Properties(DVUser user) { return Connect(new ZalviroPropertiesManagement(), user, (m, u, c) => m.InitConnection(u, c)); }
        static ZalviroDDIsManagement DDIs(DVUser user) { return Connect(new ZalviroDDIsManagement(), user, (m, u, c) => m.InitConnection(u, c)); }
        static ZalviroMenusManagement Menus(DVUser user) { return Connect(new ZalviroMenusManagement(), user, (m, u, c) => m.InitConnection(u, c)); }
        static ZalviroSecureManagement Secure(DVUser user) { return Connect(new ZalviroSecureManagement(), user, (m, u, c) => m.InitConnection(u, c)); }

        #region directory attributes
        /// <summary>The directory attributes a property of type AD_User / AD_Group can read (the Driver service's lists).</summary>
        public static string[] GetADUserAttrList(DVUser user)
        {
            using (var m = Properties(user)) return m.GetADUserAttrList();
        }

        public static string[] GetADGroupAttrList(DVUser user)
        {
            using (var m = Properties(user)) return m.GetADGroupAttrList();
        }
        #endregion

        #region users
        public static IZalviRoUser[] GetSecureUsers(DVUser user, string company)
        {
            using (var m = Users(user)) return m.GetUsers(company);
        }

        public static IZalviRoUser GetSecureUser(DVUser user, string company, string userName)
        {
            using (var m = Users(user)) return m.GetUser(company, userName);
        }

        public static void AddNewUser(DVUser user, string company, string userName, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder)
        {
            using (var m = Users(user)) m.AddNewUser(company, userName, lastName, password, bActive, bCal, bWebBuilder);
        }

        /// <summary>userName names the user before the change (the new values may rename him).</summary>
        public static void UpdateUserInfos(DVUser user, string company, string userName, ZalviRoUser zalviroUser)
        {
            using (var m = Users(user)) m.UpdateUser(company, userName, zalviroUser);
        }

        public static bool DeleteUser(DVUser user, string company, string userName)
        {
            using (var m = Users(user)) return m.RemoveUser(company, userName);
        }

        public static string[] GetWindowsUserGroups(DVUser user, string company, string userName)
        {
            using (var m = Users(user)) return m.GetWindowsUserGroups(company, userName);
        }

        public static ICnDDSLogin[] GetSecureUserDSLogins(DVUser user, string company, string userName)
        {
            using (var m = Users(user)) return m.GetUserDataSourceLogins(company, userName);
        }

        /// <summary>Replaces the user's data-source logins (for a cloned user, those copied from the source user).</summary>
        public static void UpdateUserLogins(DVUser user, string company, string userName, CnDDSLogin[] logins, bool bCloneUser)
        {
            using (var m = Users(user)) m.SetUserLogins(company, userName, logins);
        }

        public static string[] GetSecureUserGroups(DVUser user, string company, string userName)
        {
            using (var m = UsersGroups(user)) return m.GetUserGroups(company, userName);
        }

        public static void UpdateUserGroups(DVUser user, string company, string userName, string[] groups)
        {
            using (var m = UsersGroups(user)) m.SetUserGroups(company, userName, groups);
        }

        public static IZalviRoRight[] GetSecureUserRights(DVUser user, string company, string userName)
        {
            using (var m = Rights(user)) return m.GetUserAllRights(company, userName);
        }

        public static void UpdateUserRights(DVUser user, string company, string userName, ZalviRoRight[] rights)
        {
            using (var m = Rights(user)) m.SetUserRights(company, userName, rights);
        }

        public static IZalviRoProperty[] GetSecureUserProperties(DVUser user, string company, string userName)
        {
            using (var m = Properties(user)) return m.GetUserProperties(company, userName, false);
        }

        public static void UpdateUserProperties(DVUser user, string company, string userName, ZalviRoProperty[] properties)
        {
            using (var m = Properties(user)) m.SetUserProperties(company, userName, properties);
        }

        /// <summary>The user's own value of the property; null when he has none.</summary>
        public static string GetSecureUserPropValue(DVUser user, string company, string userName, int propID)
        {
            using (var m = Properties(user))
            {
                return m.PropertyByIDHasUserValue(company, userName, propID) ? m.GetUserPropertyByIDValue(company, userName, propID).PropertyValue : null;
            }
        }
        #endregion

        #region groups
        public static IZalviRoGroup[] GetSecureGroups(DVUser user, string company)
        {
            using (var m = Groups(user)) return m.GetGroups(company);
        }

        public static IZalviRoGroup GetSecureGroup(DVUser user, string company, string groupName)
        {
            using (var m = Groups(user)) return m.GetGroup(company, groupName);
        }

        public static void AddNewGroup(DVUser user, string company, string groupName, string description, bool bActive, bool bAdmin)
        {
            using (var m = Groups(user)) m.AddNewGroup(company, groupName, bActive, bAdmin, description);
        }

        /// <summary>groupName names the group before the change (the new values may rename it).</summary>
        public static void UpdateGroupInfos(DVUser user, string leoCnxID, string company, string groupName, ZalviRoGroup zalviroGroup)
        {
            using (var m = Connect(new ZalviroGroupsManagement(), user, (g, u, c) => g.InitConnection(u, leoCnxID ?? c)))
                m.UpdateGroup(company, groupName, zalviroGroup);
        }

        public static bool DeleteGroup(DVUser user, string company, string groupName)
        {
            using (var m = Groups(user)) return m.RemoveGroup(company, groupName);
        }

        public static string[] GetSecureGroupUsers(DVUser user, string company, string groupName)
        {
            using (var m = UsersGroups(user)) return m.GetGroupUsers(company, groupName);
        }

        public static void UpdateGroupUsers(DVUser user, string company, string groupName, string[] users)
        {
            using (var m = UsersGroups(user)) m.SetGroupUsers(company, groupName, users);
        }

        public static string[] GetSecureGroupMenus(DVUser user, string company, string groupName)
        {
            using (var m = Groups(user)) return m.GetGroupMenus(company, groupName);
        }

        public static void UpdateGroupMenus(DVUser user, string company, string groupName, string[] menus)
        {
            using (var m = Groups(user)) m.SetGroupMenus(company, groupName, menus);
        }

        public static ICnDDDIPath[] GetSecureGroupDDIPaths(DVUser user, string company, string groupName)
        {
            using (var m = Groups(user)) return m.GetGroupDDIPaths(company, groupName);
        }

        public static void UpdateGroupDDIPaths(DVUser user, string company, string groupName, CnDDDIPath[] ddiPaths)
        {
            using (var m = Groups(user)) m.SetGroupDDIPaths(company, groupName, ddiPaths);
        }

        public static IZalviRoRight[] GetSecureGroupRights(DVUser user, string company, string groupName)
        {
            using (var m = Rights(user)) return m.GetGroupAllRights(company, groupName);
        }

        public static void UpdateGroupRights(DVUser user, string company, string groupName, ZalviRoRight[] rights)
        {
            using (var m = Rights(user)) m.SetGroupRights(company, groupName, rights);
        }

        public static IZalviRoProperty[] GetSecureGroupProperties(DVUser user, string company, string groupName)
        {
            using (var m = Properties(user)) return m.GetGroupProperties(company, groupName, false);
        }

        public static void UpdateGroupProperties(DVUser user, string company, string groupName, ZalviRoProperty[] properties)
        {
            using (var m = Properties(user)) m.SetGroupProperties(company, groupName, properties);
        }

        /// <summary>The group's value of the property; null when it has none.</summary>
        public static string GetSecureGroupPropValue(DVUser user, string company, string groupName, int propID)
        {
            using (var m = Properties(user))
            {
                return m.PropertyByIDHasGroupValue(company, groupName, propID) ? m.GetGroupPropertyByIDValue(company, groupName, propID).PropertyValue : null;
            }
        }
        #endregion

        #region rights, properties, data sources
        public static IZalviRoRightInfos[] GetSecureRightsInfos(DVUser user, string company)
        {
            using (var m = Rights(user)) return m.GetAllRights(company);
        }

        public static IZalviRoProperty[] GetSecureAllProperties(DVUser user, string company)
        {
            using (var m = Properties(user)) return m.GetAllProperties(company, false);
        }

        public static IZalviRoProperty GetSecurePropInfos(DVUser user, string company, string propName)
        {
            using (var m = Properties(user)) return m.GetPropertyInfos(company, propName, SecurePropModel);
        }

        public static void AddNewProperty(DVUser user, string company, string propName, string propDesc, int propType, string propADAttr, ZalviRoPropertyValue[] usersValues, ZalviRoPropertyValue[] groupsValues)
        {
            using (var m = Properties(user)) m.AddNewPropertyWithValues(company, propName, SecurePropModel, propDesc, propType, propADAttr, usersValues, groupsValues);
        }

        public static void UpdatePropInfos(DVUser user, string company, string propName, ZalviRoProperty propDescription, ZalviRoPropertyValue[] usersValues, ZalviRoPropertyValue[] groupsValues)
        {
            using (var m = Properties(user)) m.UpdatePropertyInfos(company, propName, SecurePropModel, propDescription, usersValues, groupsValues);
        }

        public static bool DeleteProperty(DVUser user, string company, string propName)
        {
            using (var m = Properties(user)) return m.RemoveProperty(company, propName, SecurePropModel);
        }

        public static string[] GetAllSecuredDatasources(DVUser user, string company)
        {
            using (var m = DDIs(user)) return m.GetAllDDIAliases(company, false);
        }

        public static ICnDDDIInfos[] GetSecureDDIs(DVUser user, string company)
        {
            using (var m = DDIs(user)) return m.GetSecuredDDIs(company);
        }
        #endregion

        #region menus
        public static IZalviRoMenu[] GetSecureMenus(DVUser user, string company)
        {
            using (var m = Menus(user)) return m.GetMenus(company);
        }

        public static IZalviRoMenu[] GetSecureGroupsMenus(DVUser user, string company, string[] groups)
        {
            using (var m = Menus(user)) return m.GetGroupsMenus(company, groups);
        }

        public static int AddNewMenu(DVUser user, string company, string menuName, string menuPath)
        {
            using (var m = Menus(user)) return m.AddNewMenu(company, menuName, menuPath, WebMenuType);
        }

        public static void UpdateMenuInfos(DVUser user, string company, int menuID, string menuName, string menuPath)
        {
            using (var m = Menus(user)) m.UpdateMenu(company, menuID, menuName, menuPath);
        }

        public static bool DeleteMenu(DVUser user, string company, int menuID)
        {
            using (var m = Menus(user)) return m.RemoveMenu(company, menuID);
        }
        #endregion

        #region security database
        /// <summary>Rebuilds what the engine reads of the security database after a change.</summary>
        public static void ApplySecurity(DVUser user)
        {
            using (var m = Secure(user)) m.ApplySecurity();
        }

        /// <summary>Takes the edit lock of the security database for the user; false when another user holds it.</summary>
        public static bool LockSecureDB(DVUser user)
        {
            using (var m = Secure(user)) return m.LockSecureDB(user.User);
        }

        public static string GetSecureDBCurrentUser()
        {
            using (var m = new ZalviroSecureManagement())
            {
                m.CheckConnection(null);
                return m.GetSecureDBCurrentUser();
            }
        }

        public static bool IsSecureLockedByUser(string userName)
        {
            using (var m = new ZalviroSecureManagement())
            {
                m.InitConnection(userName, null);
                return m.IsSecureLockedByUser(userName);
            }
        }
        #endregion
    }
}
