/*
 * Connects the web pages to the DVBLL security service. It reads users, groups, rights, menus,
 * DDIs and data-source logins for a company and turns them into the web layer's Secure* objects,
 * then writes edited user, group and menu records back. Most service calls pass the session user
 * held in DWState.DVUser. The read methods merge the full catalogues from Global.GetRightsInfos
 * and DWSecureProperty with the stored values, so an editor lists every right and property. The
 * update methods first add or update the base record, then send each part separately, and end with
 * ApplySecurity. In Windows authentication mode, group membership is worked out from Windows
 * groups instead of being stored per user.
 */
using ZalviRo.Driver.Interop.Secure;
using ZalviRo.DataFormat.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace DVWEB
{
    public static class DWSecure
    {
        #region Secure Section

        /// <summary>
        /// Default DDI aliases that GetNewGroupInfos adds to every new group. They are static but
        /// not readonly, so any code can reassign them.
        /// </summary>
        public static string DATASET_VISION_CSV_WEB_DDI = "DataSet Vision CSV_Web";
        public static string POWERBI_PBIX_DATASOURCE = "Default Power BI";

        /// <summary>
        /// Wraps each service user in a SecureUser, keeping the order the service returned.
        /// </summary>
        public static List<SecureUser> GetSecureUserItems(string company)
        {
            IZalviRoUser[] zalviroUsers = DVBLL.DVSecure.GetSecureUsers(DWState.DVUser, company);
            List<SecureUser> secUserList = new List<SecureUser>();
            foreach (IZalviRoUser zalviroUser in zalviroUsers)
            {
                SecureUser secUser = new SecureUser(zalviroUser);
                secUserList.Add(secUser);
            }
            return secUserList;
        }

        public static List<SecureGroup> GetSecureGroupItems(string company)
        {
            IZalviRoGroup[] zalviroGroups = DVBLL.DVSecure.GetSecureGroups(DWState.DVUser, company);
            List<SecureGroup> secGroupList = new List<SecureGroup>();
            foreach (IZalviRoGroup zalviroGroup in zalviroGroups)
            {
                SecureGroup secGroup = new SecureGroup(zalviroGroup);
                secGroupList.Add(secGroup);
            }
            return secGroupList;
        }

        /// <summary>
        /// Returns the Windows groups of the user that also exist as secure groups in the company.
        /// A null reply from the service gives an empty list.
        /// </summary>
        public static List<string> GetWindowsUserGroups(string company, string user)
        {
            string[] winGroups = DVBLL.DVSecure.GetWindowsUserGroups(DWState.DVUser, company, user);
            if (winGroups == null) return new List<string>();
            // The group list is read for the company argument.
            List<SecureGroup> secGroupList = GetSecureGroupItems(company);

            // The match ignores case, so the Windows group "SALES" is kept when a secure group
            // "Sales" exists. The result keeps the service's spelling and order.
            return winGroups.Where(wg => secGroupList.Any(g => g.GroupID.ToLower() == wg.ToLower())).ToList();
        }

        /// <summary>
        /// In Windows mode, groups come from Windows membership filtered by the secure groups. In
        /// other modes they are the memberships stored in the security store.
        /// </summary>
        public static List<string> GetUserGroups(string company, string user)
        {
            List<string> groups;
            if (DWState.DVUser.AuthMode == DVBLL.DVSecurity.AuthMode.Windows)
            {
                groups = DWSecure.GetWindowsUserGroups(company, user);
            }
            else
            {
                groups = DVBLL.DVSecure.GetSecureUserGroups(DWState.DVUser, company, user).ToList();
            }
            return groups;
        }

        /// <summary>
        /// The SecureDSLogin constructor takes the concrete CnDDSLogin, so each element returned
        /// through the interface is cast to that type.
        /// </summary>
        public static List<SecureDSLogin> GetUserLogins(string company, string user)
        {
            ICnDDSLogin[] zalviroLogins = DVBLL.DVSecure.GetSecureUserDSLogins(DWState.DVUser, company, user);
            List<SecureDSLogin> dsLogins = new List<SecureDSLogin>();
            foreach (ICnDDSLogin cnDDSLogin in zalviroLogins)
            {
                CnDDSLogin login = (CnDDSLogin)cnDDSLogin;
                dsLogins.Add(new SecureDSLogin(login));
            }
            return dsLogins;
        }

        public static List<SecureRightInfos> GetSecureRightsInfos(string company)
        {
            List<SecureRightInfos> rightsInfos = new List<SecureRightInfos>();
            IZalviRoRightInfos[] zalviroInfos = DVBLL.DVSecure.GetSecureRightsInfos(DWState.DVUser, company);
            for (int i = 0; i < zalviroInfos.Length; i++)
                rightsInfos.Add(new SecureRightInfos(zalviroInfos[i]));
            return rightsInfos;
        }

        /// <summary>
        /// Builds one SecureRight per catalogue entry, by name only, so no action or resources are
        /// set; this serves as the blank rights list for new users and groups.
        /// </summary>
        public static List<SecureRight> GetAllRights(string company)
        {
            List<SecureRightInfos> rightsInfos = Global.GetRightsInfos();
            List<SecureRight> listRights = new List<SecureRight>();
            foreach (SecureRightInfos info in rightsInfos)
            {
                SecureRight right = new SecureRight(info.Name);
                listRights.Add(right);
            }
            return listRights;
        }

        /// <summary>
        /// The result follows the catalogue from Global.GetRightsInfos, not the user's stored
        /// rights. Each catalogue right takes its action and resources from the stored right of the
        /// same name when there is one; otherwise it keeps the defaults from SecureRight(name).
        /// Stored rights whose name is not in the catalogue are dropped.
        /// </summary>
        public static List<SecureRight> GetUserRights(string company, string user)
        {
            List<SecureRightInfos> rightsInfos = Global.GetRightsInfos();
            IZalviRoRight[] zalviroRights = DVBLL.DVSecure.GetSecureUserRights(DWState.DVUser, company, user);

            Dictionary<string, SecureRight> dicRights = new Dictionary<string, SecureRight>();
            foreach (IZalviRoRight zalviRoRight in zalviroRights)
            {
                ZalviRoRight right = (ZalviRoRight)zalviRoRight;
                // If the service returns two rights with one name, the indexer overwrites the
                // first, so the last one wins.
                dicRights[right.RightName] = new SecureRight(right);
            }

            List<SecureRight> listRights = new List<SecureRight>();
            // Example: catalogue [Export, Print] with a stored Print right gives [Export with
            // defaults, Print with the stored action and resources].
            foreach (SecureRightInfos info in rightsInfos)
            {
                SecureRight right = new SecureRight(info.Name);
                if (dicRights.ContainsKey(right.RightName))
                {
                    right.Action = dicRights[right.RightName].Action;
                    right.RightResources = dicRights[right.RightName].RightResources;
                }
                listRights.Add(right);
            }
            return listRights;
        }

        /// <summary>
        /// Builds an unsaved user with default flags (active, not CAL, not web builder), no logins,
        /// the full property catalogue and blank rights. In Windows mode the groups are filled in
        /// at once from the user's Windows groups.
        /// </summary>
        public static SecureUserInfos GetNewUserInfos(string company, string user)
        {
            SecureUserInfos userInfos = new SecureUserInfos();
            userInfos.UserName = user;
            userInfos.UserCompany = company;
            userInfos.UserActive = true;
            userInfos.UserCAL = false;
            userInfos.UserWebBuilder = false;
            if (DWState.DVUser.AuthMode == DVBLL.DVSecurity.AuthMode.Windows)
            {
                userInfos.UserGroups = DWSecure.GetWindowsUserGroups(company, user).ToList();
            }
            else
            {
                userInfos.UserGroups = new List<string>();
            }
            userInfos.UserLogins = new List<SecureDSLogin>();
            userInfos.UserProperties = DWSecureProperty.GetAllProperties(company);
            userInfos.UserRights = GetAllRights(company);
            return userInfos;
        }

        /// <summary>
        /// Loads a stored user with all its parts, each read by its own service call.
        /// </summary>
        public static SecureUserInfos GetUserInfos(string company, string user)
        {
            SecureUserInfos userInfos = new SecureUserInfos();
            userInfos.UserName = user;
            IZalviRoUser zalviroUser = DVBLL.DVSecure.GetSecureUser(DWState.DVUser, company, user);
            userInfos.UserLastName = zalviroUser.UserLastName;
            userInfos.UserCompany = zalviroUser.UserCompany;
            // The password is left null; this method never reads the stored password.
            userInfos.UserPassword = null;
            userInfos.UserActive = zalviroUser.IsActive;
            userInfos.UserCAL = zalviroUser.IsCal;
            userInfos.UserWebBuilder = zalviroUser.IsWebBuilderUser;
            userInfos.UserGroups = GetUserGroups(company, user);
            userInfos.UserLogins = GetUserLogins(company, user);
            userInfos.UserProperties = DWSecureProperty.GetUserProperties(company, user);
            userInfos.UserRights = GetUserRights(company, user);
            return userInfos;
        }

        public static SecureUser GetUserDisplayInfos(string company, string user)
        {
            IZalviRoUser zalviroUser = DVBLL.DVSecure.GetSecureUser(DWState.DVUser, company, user);
            return new SecureUser(zalviroUser);
        }

        /// <summary>
        /// ApplySecurity runs whatever DeleteUser returns; the bool from the service is passed back
        /// unchanged.
        /// </summary>
        public static bool DeleteUser(string company, string user)
        {
            bool res = DVBLL.DVSecure.DeleteUser(DWState.DVUser, company, user);
            DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
            return res;
        }

        /// <summary>
        /// Writes a whole user in a fixed order: base record, groups, logins, properties, rights,
        /// then ApplySecurity. When bNewUser is true the user is added; otherwise the record found
        /// under the username argument is replaced with the values in userInfos.
        /// </summary>
        public static void UpdateUserInfos(string company, string username, SecureUserInfos userInfos, bool bNewUser, bool bCloneUser)
        {
            if (bNewUser)
            {
                try
                {
                    DVBLL.DVSecure.AddNewUser(DWState.DVUser, company,
                            userInfos.UserName,
                            userInfos.UserLastName,
                            userInfos.UserPassword,
                            userInfos.UserActive,
                            userInfos.UserCAL,
                            userInfos.UserWebBuilder);
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    // A "UserAlreadyExists" fault becomes an exception carrying the localized
                    // message. Other faults go up unchanged.
                    if (ex.Code.Name == "UserAlreadyExists")
                        throw new Exception(Resources.Secure.ErrUserExists);
                    else
                        throw ex;
                }
            }
            else
            {
                ZalviRoUser zalviroUser = new ZalviRoUser();
                zalviroUser.UserID = userInfos.UserName;
                zalviroUser.UserLastName = userInfos.UserLastName;
                zalviroUser.UserCompany = userInfos.UserCompany;
                zalviroUser.UserPwd = userInfos.UserPassword;
                zalviroUser.IsActive = userInfos.UserActive;
                zalviroUser.IsCal = userInfos.UserCAL;
                zalviroUser.IsWebBuilderUser = userInfos.UserWebBuilder;
                // The existing user is looked up by the old username argument, while zalviroUser
                // carries the name from userInfos, so the call can rename the user.
                DVBLL.DVSecure.UpdateUserInfos(DWState.DVUser, company, username, zalviroUser);
            }

            // From here on the user is addressed by the company and name in userInfos. This way a
            // renamed user's groups, logins, properties and rights are written under the new key.
            company = userInfos.UserCompany;
            username = userInfos.UserName;

            bool bIsWindows = DWState.DVUser.AuthMode == DVBLL.DVSecurity.AuthMode.Windows;
            // In Windows mode an empty group list is stored, because membership comes from Windows
            // groups instead (see GetUserGroups).
            DVBLL.DVSecure.UpdateUserGroups(DWState.DVUser, company, username, bIsWindows ? new List<string>().ToArray() : userInfos.UserGroups.ToArray());

            List<CnDDSLogin> logins = new List<CnDDSLogin>();
            foreach (SecureDSLogin login in userInfos.UserLogins)
            {
                CnDDSLogin zalviroLogin = new CnDDSLogin();
                zalviroLogin.Datasource = login.DataSource;
                zalviroLogin.DSLogin = login.DSLogin;
                zalviroLogin.DSPassword = login.DSPassword;
                logins.Add(zalviroLogin);
            }
            // bCloneUser is passed to the service together with the logins and has no other use in
            // this method.
            DVBLL.DVSecure.UpdateUserLogins(DWState.DVUser, company, username, logins.ToArray(), bCloneUser);

            List<ZalviRoProperty> props = new List<ZalviRoProperty>();
            foreach (SecureProperty prop in userInfos.UserProperties)
            {
                ZalviRoProperty zalviroProp = new ZalviRoProperty();
                zalviroProp.PropertyName = prop.PropName;
                zalviroProp.PropertyType = prop.PropType;
                zalviroProp.PropertyDesc = prop.PropDesc;
                zalviroProp.PropertyModel = prop.PropModel;
                // The stored value comes from the edited control value, converted by
                // GetPropertyCtrlValue according to the property type.
                zalviroProp.PropertyValue = DWSecureProperty.GetPropertyCtrlValue(prop.PropValue, (DWPropertyType)prop.PropType);
                props.Add(zalviroProp);
            }
            DVBLL.DVSecure.UpdateUserProperties(DWState.DVUser, company, username, props.ToArray());

            List<ZalviRoRight> rights = new List<ZalviRoRight>();
            DWSecure.GetSecureGroupsMenus(company, userInfos.UserGroups);
            foreach (SecureRight right in userInfos.UserRights)
            {
                // Only rights with an action other than "Undefined" are sent, so rights left
                // undefined in the editor are left out of the array given to UpdateUserRights.
                if (right.Action != "Undefined")
                {
                    ZalviRoRight zalviroRight = new ZalviRoRight();
                    zalviroRight.RightName = right.RightName;
                    zalviroRight.Action = right.Action;
                    zalviroRight.Resources = right.RightResources.ToArray();
                    rights.Add(zalviroRight);
                }
            }
            DVBLL.DVSecure.UpdateUserRights(DWState.DVUser, company, username, rights.ToArray());

            // Runs last, after every part has been written.
            DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
        }

        public static List<string> GetAllSecuredDatasources(string company)
        {
            // The list is sorted by name.
            return DVBLL.DVSecure.GetAllSecuredDatasources(DWState.DVUser, company).OrderBy(x => x).ToList();
        }

        public static List<SecureDDI> GetSecureDDIs(string company)
        {
            ICnDDDIInfos[] zalviroDDIs = DVBLL.DVSecure.GetSecureDDIs(DWState.DVUser, company);
            List<SecureDDI> ddiList = new List<SecureDDI>();
            foreach (ICnDDDIInfos zalviroDDI in zalviroDDIs)
            {
                SecureDDI secDDI = new SecureDDI(zalviroDDI);
                ddiList.Add(secDDI);
            }
            // The list is sorted by DDI alias.
            return ddiList.OrderBy(x => x.DDIAlias).ToList();
        }

        public static List<SecureMenu> GetSecureMenus(string company)
        {
            IZalviRoMenu[] zalviroMenus = DVBLL.DVSecure.GetSecureMenus(DWState.DVUser, company);
            List<SecureMenu> menuList = new List<SecureMenu>();
            foreach (IZalviRoMenu zalviroMenu in zalviroMenus)
            {
                SecureMenu secMenu = new SecureMenu(zalviroMenu);
                menuList.Add(secMenu);
            }
            return menuList.OrderBy(x => x.MenuAlias).ToList();
        }

        /// <summary>
        /// Asks the service for the menus of all the given groups and sorts them by alias. groups
        /// must not be null, because ToArray is called on it.
        /// </summary>
        public static List<IZalviRoMenu> GetSecureGroupsMenus(string company, List<string> groups)
        {
            return DVBLL.DVSecure.GetSecureGroupsMenus(DWState.DVUser, company, groups.ToArray()).OrderBy(x => x.MenuAlias).ToList();
        }

        public static List<string> GetGroupUsers(string company, string group)
        {
            return DVBLL.DVSecure.GetSecureGroupUsers(DWState.DVUser, company, group).ToList();
        }

        /// <summary>
        /// The service returns one record per (alias, path). This method groups those records into
        /// one SecureDDIPaths per alias, then sorts the paths inside each alias and sorts the
        /// aliases.
        /// </summary>
        public static List<SecureDDIPaths> GetGroupDDIPaths(string company, string group)
        {
            ICnDDDIPath[] zalviroDDIs = DVBLL.DVSecure.GetSecureGroupDDIPaths(DWState.DVUser, company, group);
            List<SecureDDIPaths> ddiList = new List<SecureDDIPaths>();

            foreach (ICnDDDIPath zalviroDDI in zalviroDDIs)
            {
                // Example: records (B,p3), (A,p2), (A,p1) give A:[p1,p2] and B:[p3]. The first
                // record of an alias builds the entry through the constructor, and each later
                // record adds its path. The FirstOrDefault scan makes this quadratic in the number
                // of records.
                SecureDDIPaths secDDI = ddiList.FirstOrDefault(x => x.DDIAlias == zalviroDDI.DDIAlias);
                if (secDDI == null)
                {
                    secDDI = new SecureDDIPaths(zalviroDDI);
                    ddiList.Add(secDDI);
                }
                else
                {
                    secDDI.AddDDIPath(zalviroDDI.DDIPath);
                }
            }
            foreach (SecureDDIPaths secDDI in ddiList)
            {
                // Assigns a new sorted list in place of each entry's paths.
                secDDI.DDIPaths = secDDI.DDIPaths.OrderBy(x => x).ToList();
            }
            return ddiList.OrderBy(x => x.DDIAlias).ToList();
        }

        public static List<string> GetGroupMenus(string company, string group)
        {
            return DVBLL.DVSecure.GetSecureGroupMenus(DWState.DVUser, company, group).OrderBy(x => x).ToList();

        }

        /// <summary>
        /// Merges the group's stored rights with the catalogue in the same way GetUserRights does:
        /// catalogue order, last duplicate wins, rights outside the catalogue dropped.
        /// </summary>
        public static List<SecureRight> GetGroupRights(string company, string groupname)
        {
            List<SecureRightInfos> rightsInfos = Global.GetRightsInfos();
            IZalviRoRight[] zalviroRights = DVBLL.DVSecure.GetSecureGroupRights(DWState.DVUser, company, groupname);

            Dictionary<string, SecureRight> dicRights = new Dictionary<string, SecureRight>();
            foreach (IZalviRoRight zalviRoRight in zalviroRights)
            {
                ZalviRoRight right = (ZalviRoRight)zalviRoRight;
                dicRights[right.RightName] = new SecureRight(right);
            }

            List<SecureRight> listRights = new List<SecureRight>();
            foreach (SecureRightInfos info in rightsInfos)
            {
                SecureRight right = new SecureRight(info.Name);
                if (dicRights.ContainsKey(right.RightName))
                {
                    right.Action = dicRights[right.RightName].Action;
                    right.RightResources = dicRights[right.RightName].RightResources;
                }
                listRights.Add(right);
            }
            return listRights;
        }

        /// <summary>
        /// Loads a stored group with users, DDI paths, menus, properties and rights, each read by
        /// its own service call.
        /// </summary>
        public static SecureGroupInfos GetGroupInfos(string company, string group)
        {
            SecureGroupInfos groupInfos = new SecureGroupInfos();
            groupInfos.GroupName = group;
            IZalviRoGroup zalviroGroup = DVBLL.DVSecure.GetSecureGroup(DWState.DVUser, company, group);
            groupInfos.GroupCompany = zalviroGroup.GroupCompany;
            groupInfos.GroupDescription = zalviroGroup.GroupDescription;
            groupInfos.GroupActive = zalviroGroup.IsActive;
            groupInfos.GroupAdmin = zalviroGroup.IsSuperAdmin;
            groupInfos.GroupUsers = GetGroupUsers(company, group);
            groupInfos.GroupDDIs = GetGroupDDIPaths(company, group);
            groupInfos.GroupMenus = GetGroupMenus(company, group);
            groupInfos.GroupProperties = DWSecureProperty.GetGroupProperties(company, group);
            groupInfos.GroupRights = GetGroupRights(company, group);
            return groupInfos;
        }

        /// <summary>
        /// Builds an unsaved, active, non-admin group with no users or menus, the two default DDI
        /// aliases, the full property catalogue and blank rights.
        /// </summary>
        public static SecureGroupInfos GetNewGroupInfos(string company, string groupname)
        {
            SecureGroupInfos groupInfos = new SecureGroupInfos();
            groupInfos.GroupName = groupname;
            groupInfos.GroupCompany = company;
            groupInfos.GroupDescription = string.Empty;
            groupInfos.GroupActive = true;
            groupInfos.GroupAdmin = false;
            groupInfos.GroupUsers = new List<string>();
            groupInfos.GroupDDIs = new List<SecureDDIPaths>();
            // Each default DDI is added by alias only; what paths it holds depends on the
            // SecureDDIPaths constructor.
            groupInfos.GroupDDIs.Add(new SecureDDIPaths(DATASET_VISION_CSV_WEB_DDI));
            groupInfos.GroupDDIs.Add(new SecureDDIPaths(POWERBI_PBIX_DATASOURCE));
            groupInfos.GroupMenus = new List<string>();
            groupInfos.GroupProperties = DWSecureProperty.GetAllProperties(company);
            groupInfos.GroupRights = GetAllRights(company);
            return groupInfos;
        }

        public static SecureGroup GetGroupDisplayInfos(string company, string groupname)
        {
            IZalviRoGroup zalviroGroup = DVBLL.DVSecure.GetSecureGroup(DWState.DVUser, company, groupname);
            return new SecureGroup(zalviroGroup);
        }

        public static bool DeleteGroup(string company, string groupname)
        {
            bool res = DVBLL.DVSecure.DeleteGroup(DWState.DVUser, company, groupname);
            DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
            return res;
        }

        /// <summary>
        /// Writes a whole group in a fixed order: base record, users, menus, DDI paths, properties,
        /// rights, then ApplySecurity. As with users, an existing group is found under the
        /// groupname argument, and the later writes use the name and company in groupInfos.
        /// </summary>
        public static void UpdateGroupInfos(string company, string groupname, SecureGroupInfos groupInfos, bool bNewGroup)
        {
            if (bNewGroup)
            {
                try
                {
                    DVBLL.DVSecure.AddNewGroup(DWState.DVUser, company,
                            groupInfos.GroupName,
                            groupInfos.GroupDescription,
                            groupInfos.GroupActive,
                            groupInfos.GroupAdmin);
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    if (ex.Code.Name == "GroupAlreadyExists")
                        throw new Exception(Resources.Secure.ErrGroupExists);
                    else
                        throw ex;
                }
            }
            else
            {
                ZalviRoGroup zalviroGroup = new ZalviRoGroup();
                zalviroGroup.GroupCompany = groupInfos.GroupCompany;
                zalviroGroup.GroupID = groupInfos.GroupName;
                zalviroGroup.GroupDescription = groupInfos.GroupDescription;
                zalviroGroup.IsActive = groupInfos.GroupActive;
                zalviroGroup.IsSuperAdmin = groupInfos.GroupAdmin;
                // This update call, unlike the others here, also passes DWState.LeoCnxID.
                DVBLL.DVSecure.UpdateGroupInfos(DWState.DVUser, DWState.LeoCnxID, company, groupname, zalviroGroup);
            }

            company = groupInfos.GroupCompany;
            groupname = groupInfos.GroupName;

            bool bIsWindows = DWState.DVUser.AuthMode == DVBLL.DVSecurity.AuthMode.Windows;
            // Group users are written only outside Windows mode. In Windows mode, membership comes
            // from Windows groups.
            if (!bIsWindows)
            {
                DVBLL.DVSecure.UpdateGroupUsers(DWState.DVUser, company, groupname, groupInfos.GroupUsers.ToArray());
            }

            // Copies GroupMenus element by element before turning the copy into the array sent to
            // UpdateGroupMenus.
            List<string> menus = new List<string>();
            foreach (string menu in groupInfos.GroupMenus)
            {
                menus.Add(menu);
            }
            DVBLL.DVSecure.UpdateGroupMenus(DWState.DVUser, company, groupname, menus.ToArray());

            // Turns the per-alias lists back into one record per (alias, path), which reverses
            // GetGroupDDIPaths. An alias with an empty DDIPaths list adds no record.
            List<CnDDDIPath> ddiPaths = new List<CnDDDIPath>();
            foreach (SecureDDIPaths ddi in groupInfos.GroupDDIs)
            {
                foreach (string path in ddi.DDIPaths)
                {
                    CnDDDIPath zalviroPath = new CnDDDIPath();
                    zalviroPath.Company = groupInfos.GroupCompany;
                    zalviroPath.DDIAlias = ddi.DDIAlias;
                    zalviroPath.DDIPath = path;
                    ddiPaths.Add(zalviroPath);
                }
            }
            DVBLL.DVSecure.UpdateGroupDDIPaths(DWState.DVUser, company, groupname, ddiPaths.ToArray());

            List<ZalviRoProperty> props = new List<ZalviRoProperty>();
            foreach (SecureProperty prop in groupInfos.GroupProperties)
            {
                ZalviRoProperty zalviroProp = new ZalviRoProperty();
                zalviroProp.PropertyCompany = groupInfos.GroupCompany;
                zalviroProp.PropertyName = prop.PropName;
                zalviroProp.PropertyType = prop.PropType;
                zalviroProp.PropertyDesc = prop.PropDesc;
                // Group properties are always sent with "#" as their model, unlike user
                // properties, which keep PropModel.
                zalviroProp.PropertyModel = "#";
                zalviroProp.PropertyValue = DWSecureProperty.GetPropertyCtrlValue(prop.PropValue, (DWPropertyType)prop.PropType);
                props.Add(zalviroProp);
            }
            DVBLL.DVSecure.UpdateGroupProperties(DWState.DVUser, company, groupname, props.ToArray());

            List<ZalviRoRight> rights = new List<ZalviRoRight>();
            List<string> groupmenus = groupInfos.GroupMenus;
            foreach (SecureRight right in groupInfos.GroupRights)
            {
                if (right.Action != "Undefined")
                {
                    ZalviRoRight zalviroRight = new ZalviRoRight();
                    zalviroRight.Company = groupInfos.GroupCompany;
                    zalviroRight.RightName = right.RightName;
                    zalviroRight.Action = right.Action;
                    //remove unselected menus as they are not allowed anymore for that group
                    List<string> ress = right.RightResources;
                    // Removes menu resources for menus that are no longer selected for the group.
                    // Example: with GroupMenus ["Sales"], "Menu.Sales" stays, "Menu.Stock" is
                    // removed, and "Report.X" stays because it lacks the prefix. A bare "Menu." is
                    // only 5 characters long, so it also stays.
                    ress.RemoveAll(res => res.Length > 5 && res.Substring(0, 5) == "Menu." && !groupmenus.Any(m => m == res.Substring(5)));
                    zalviroRight.Resources = right.RightResources.ToArray();
                    rights.Add(zalviroRight);
                }
            }
            DVBLL.DVSecure.UpdateGroupRights(DWState.DVUser, company, groupname, rights.ToArray());

            DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
        }

        /// <summary>
        /// Returns the menu ID: the one the service assigns when bNewMenu is true, otherwise the
        /// menuID passed in. Every write ends with ApplySecurity.
        /// </summary>
        public static int UpdateMenuInfos(string company, int menuID, string menuName, string menuPath, bool bNewMenu)
        {
            // The path is checked before any service call, so an invalid path changes nothing.
            if (!Global.IsFilePathValid(menuPath))
                throw new Exception("The menu path is not valid!");

            if (bNewMenu)
            {
                try
                {
                    menuID = DVBLL.DVSecure.AddNewMenu(DWState.DVUser, company, menuName, menuPath);
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    if (ex.Code.Name == "MenuAlreadyExists")
                        throw new Exception(Resources.Secure.ErrMenuExists);
                    else
                        throw ex;
                }
            }
            else
            {
                DVBLL.DVSecure.UpdateMenuInfos(DWState.DVUser, company, menuID, menuName, menuPath);
            }

            DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
            return menuID;
        }

        public static void DeleteMenu(string company, int menuID)
        {
            DVBLL.DVSecure.DeleteMenu(DWState.DVUser, company, menuID);
            DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
        }

        /// <summary>
        /// Tries to take the lock on the security store. On success it returns true and currUser is
        /// the session user. On failure it returns false and currUser names the user the store
        /// reports as holding the lock.
        /// </summary>
        public static bool TryLockSecure(out string currUser)
        {
            currUser = DWState.DVUser.User;
            if (!DVBLL.DVSecure.LockSecureDB(DWState.DVUser))
            {
                currUser = DVBLL.DVSecure.GetSecureDBCurrentUser();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the lock for the session user's name only, not for the full DVUser object.
        /// </summary>
        public static bool IsSecureLockedByUser()
        {
            return DVBLL.DVSecure.IsSecureLockedByUser(DWState.DVUser.User);
        }

        #endregion
    }
}
