/*
 * Gives the web layer static access to the security store through DVSecure: most calls pass the
 * session user in DWState.DVUser and wrap the interfaces that come back in web-side Secure* items.
 * Edit methods write in a fixed order: first the user, group or menu record, then its groups or
 * members, logins, menus, DDI paths, properties and rights, all under the final name and company.
 * Each method that adds, changes or deletes a user, group or menu ends with ApplySecurity.
 * SecurePropValue and SecureProperty are the property items that these methods and
 * DWSecureProperty pass around.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.ServiceModel;

using ZalviRo.Driver.Interop.Secure;

using DVBLL;

namespace DVWEB
{
    #region Static Class to interact with Business Layer

    /// <summary>
    /// Stateless facade: every method reads DWState.DVUser afresh, so results depend on the
    /// session's user and auth mode at call time.
    /// </summary>
    public static class DWSecure
    {
        /// <summary>
        /// Wraps each business-layer user in a SecureUser, keeping the order DVSecure returns.
        /// </summary>
        public static List<SecureUser> GetSecureUserItems(string company)
        {
            IZalviRoUser[] userlist = DVSecure.GetSecureUsers(DWState.DVUser, company);
            List<SecureUser> users = new List<SecureUser>();

            foreach (IZalviRoUser usr in userlist)
                users.Add(new SecureUser(usr));

            return users;
        }

        public static List<SecureGroup> GetSecureGroupItems(string company)
        {
            IZalviRoGroup[] grouplist = DVSecure.GetSecureGroups(DWState.DVUser, company);
            List<SecureGroup> groups = new List<SecureGroup>();

            foreach (IZalviRoGroup grp in grouplist)
                groups.Add(new SecureGroup(grp));

            return groups;
        }

        /// <summary>
        /// Returns the Windows groups of the user that also exist as DV groups, keeping the Windows
        /// spelling. Example: Windows groups "Sales" and "Temp" with DV groups "SALES" and "Admin"
        /// give ["Sales"].
        /// </summary>
        public static List<string> GetWindowsUserGroups(string company, string user)
        {
            string[] grouplist = DVSecure.GetWindowsUserGroups(DWState.DVUser, company, user);
            // A null answer from DVSecure becomes an empty list, so callers can always enumerate
            // the result.
            if (grouplist == null)
            {
                return new List<string>();
            }

            // Only return those windows groups that exist in DV
            var secGroupList = GetSecureGroupItems(company);
            // Both sides are lowered before comparing, so the match ignores case. A Windows group
            // with no DV group of the same ID is left out. The DV list comes from
            // the company argument.
            return grouplist.Where(wg => secGroupList.Any(g => g.GroupID.ToLower() == wg.ToLower())).ToList();
        }

        /// <summary>
        /// Under NTAuth, membership comes from Windows and is filtered to known DV groups; in any
        /// other mode it is the group list stored in DV for the user.
        /// </summary>
        public static List<string> GetUserGroups(string company, string user)
        {
            List<string> grouplist;
            if (DWState.DVUser.AuthMode == DVBLL.DVSecurity.AuthMode.NTAuth)
            {
                grouplist = GetWindowsUserGroups(company, user);
            }
            else
                grouplist = DVSecure.GetSecureUserGroups(DWState.DVUser, company, user).ToList();
            return grouplist;
        }

        public static List<SecureDSLogin> GetUserLogins(string company, string user)
        {
            ICnDDSLogin[] loginlist = DVSecure.GetSecureUserDSLogins(DWState.DVUser, company, user);
            List<SecureDSLogin> logins = new List<SecureDSLogin>();

            // The foreach casts each element to CnDDSLogin; an ICnDDSLogin of any other type
            // throws InvalidCastException.
            foreach (CnDDSLogin login in loginlist)
                logins.Add(new SecureDSLogin(login));

            return logins;
        }

        public static List<SecureRightInfos> GetSecureRightsInfos(string company)
        {
            List<SecureRightInfos> RightList = new List<SecureRightInfos>();
            IZalviRoRightInfos[] RightInfoArray = DVSecure.GetSecureRightsInfos(DWState.DVUser, company);
            for (int i = 0; i < RightInfoArray.Length; i++)
            {
                RightList.Add(new SecureRightInfos(RightInfoArray[i]));
            }
            return RightList;
        }

        /// <summary>
        /// Builds one SecureRight per right in Global.GetRightsInfos, by name only, in that order;
        /// nothing stored for the company is read.
        /// </summary>
        public static List<SecureRight> GetAllRights(string company)
        {
            var sysRightInfos = Global.GetRightsInfos();
            var ret = new List<SecureRight>();
            foreach (var sysRightInfo in sysRightInfos)
            {
                var rInstance = new SecureRight(sysRightInfo.Name);
                ret.Add(rInstance);
            }
            return ret;
        }

        /// <summary>
        /// Returns exactly one entry per right in Global.GetRightsInfos, in that order. Where the
        /// user has a stored right of the same name, its Action and resources are copied over;
        /// stored rights whose name is not in the system list are dropped.
        /// </summary>
        public static List<SecureRight> GetUserRights(string company, string user)
        {
            // System
            var sysRightInfos = Global.GetRightsInfos();
            // Local
            IZalviRoRight[] SecRightArray = DVSecure.GetSecureUserRights(DWState.DVUser, company, user);
            var secRightDic = new Dictionary<string,SecureRight>();
            // The foreach casts each element to ZalviRoRight. An IZalviRoRight of any other type throws
            // InvalidCastException.
            foreach (ZalviRoRight r in SecRightArray)
            {
                // Indexer assignment means that if DVSecure returns the same right name twice, the
                // later one wins.
                secRightDic[r.RightName] = new SecureRight(r);
            }
            var ret = new List<SecureRight>();
            foreach (var sysRightInfo in sysRightInfos)
            {
                var rInstance = new SecureRight(sysRightInfo.Name);
                if (secRightDic.ContainsKey(rInstance.RightName))
                {
                    rInstance.Action = secRightDic[rInstance.RightName].Action;
                    // The resources list is assigned, not copied, so the returned SecureRight
                    // shares it with the stored right's wrapper.
                    rInstance.RightResources = secRightDic[rInstance.RightName].RightResources;
                }
                ret.Add(rInstance);
            }
            return ret;
        }

        /// <summary>
        /// Builds the default form for a user that does not exist yet: active, not CAL, not web
        /// builder, no logins, every company property and every system right with no stored action.
        /// </summary>
        public static SecureUserInfos GetNewUserInfos(string company, string user)
        {
            SecureUserInfos userinfLeo = new SecureUserInfos();
            userinfLeo.UserName = user;
            userinfLeo.UserCompany = company;
            userinfLeo.UserActive = true;
            userinfLeo.UserCAL = false;
            userinfLeo.UserWebBuilder = false;
            // Under NTAuth a new user already has Windows groups, so they are preloaded; in other
            // modes the user starts with none.
            if (DWState.DVUser.AuthMode == DVBLL.DVSecurity.AuthMode.NTAuth)
            {
                userinfLeo.UserGroups = GetWindowsUserGroups(company, user).ToList(); 
            }
            else
            {
                userinfLeo.UserGroups = new List<string>();
            }
            userinfLeo.UserLogins = new List<SecureDSLogin>();
            userinfLeo.UserProperties = DWSecureProperty.GetAllProperties(company);
            userinfLeo.UserRights = GetAllRights(company);
            return userinfLeo;
        }

        /// <summary>
        /// Loads the stored user record, then fills groups, logins, properties and rights through
        /// the other getters, each of which makes its own DVSecure call.
        /// </summary>
        public static SecureUserInfos GetUserInfos(string company, string user)
        {
            SecureUserInfos userinfLeo = new SecureUserInfos();
            userinfLeo.UserName = user;

            IZalviRoUser user_ICnLE = DVSecure.GetSecureUser(DWState.DVUser, company, user);
            userinfLeo.UserLastName = user_ICnLE.UserLastName;
            userinfLeo.UserCompany = user_ICnLE.UserCompany;
            userinfLeo.UserPassword = null;      // Don't send the password
            userinfLeo.UserActive = user_ICnLE.IsActive;
            userinfLeo.UserCAL = user_ICnLE.IsCal;
            userinfLeo.UserWebBuilder = user_ICnLE.IsWebBuilderUser;
                                    
            userinfLeo.UserGroups = GetUserGroups(company, user);
            userinfLeo.UserLogins = GetUserLogins(company, user);

            userinfLeo.UserProperties = DWSecureProperty.GetUserProperties(company, user);
            userinfLeo.UserRights = GetUserRights(company, user);

            return userinfLeo;
        }

        /// <summary>
        /// Returns only the summary SecureUser, without groups, logins, properties or rights.
        /// </summary>
        public static SecureUser GetUserDisplayInfos(string company, string user)
        {
            IZalviRoUser Usr_IZalviRoUser = DVSecure.GetSecureUser(DWState.DVUser, company, user);
            SecureUser usr = new SecureUser(Usr_IZalviRoUser);
            return usr;
        }

        /// <summary>
        /// Security is reapplied even when DeleteUser returns false.
        /// </summary>
        public static bool DeleteUser(string company, string user)
        {
            bool bdeleted = DVSecure.DeleteUser(DWState.DVUser, company, user);
            DVSecure.ApplySecurity(DWState.DVUser);
            return bdeleted;
        }

        /// <summary>
        /// Saves the whole edit form for a user. username and company are the keys before the edit;
        /// userInfos carries the new values, so an update can rename a user or move it to another
        /// company. bCloneUser is only forwarded to the login update.
        /// </summary>
        public static void UpdateUserInfos(string company, string username, SecureUserInfos userInfos, bool bNewUser, bool bCloneUser)
        {
            if (bNewUser)
            {
                try
                {
                    DVSecure.AddNewUser(DWState.DVUser, company, userInfos.UserName, userInfos.UserLastName, userInfos.UserPassword, userInfos.UserActive, userInfos.UserCAL, userInfos.UserWebBuilder);
                }
                catch (FaultException ex)
                {
                    // The fault code "UserAlreadyExists" becomes an Exception with the localized
                    // message; any other fault is rethrown unchanged.
                    if (ex.Code.Name == "UserAlreadyExists")
                        throw new Exception(Resources.Secure.ErrUserExists);
                    throw ex;
                }
            }
            else
            {
                // The record is matched by the old username argument while UserID carries the
                // edited name.
                ZalviRoUser newUser = new ZalviRoUser();
                newUser.UserID = userInfos.UserName;
                newUser.UserLastName = userInfos.UserLastName;
                newUser.UserCompany = userInfos.UserCompany;
                newUser.UserPwd = userInfos.UserPassword;
                newUser.IsActive = userInfos.UserActive;
                newUser.IsCal = userInfos.UserCAL;
                newUser.IsWebBuilderUser = userInfos.UserWebBuilder;
                DVSecure.UpdateUserInfos(DWState.DVUser, company, username, newUser);
            }

            // From here on, all writes address the record by its new key, so the sub-collections
            // follow a renamed or moved user.
            company = userInfos.UserCompany;     // Possibly updated                                                                                       
            username = userInfos.UserName;       // Possibly updated in new user mode

            // ---- Update the user's groups ----
            bool bDatabaseUser = DWState.DVUser.AuthMode == DVBLL.DVSecurity.AuthMode.NTAuth;
            // Under NTAuth an empty array is sent, because membership there comes from Windows; in
            // other modes the edited group list is written.
            DVSecure.UpdateUserGroups(DWState.DVUser, company, username, bDatabaseUser ? new List<string>().ToArray() : userInfos.UserGroups.ToArray());

            // ---- Update the user's datasource logins ----
            List<CnDDSLogin> DSLoginList = new List<CnDDSLogin>();
            // Each SecureDSLogin is copied field by field into a CnDDSLogin, including its
            // password.
            foreach (SecureDSLogin li in userInfos.UserLogins)
            {
                CnDDSLogin cnDSLogin = new CnDDSLogin();
                cnDSLogin.Datasource = li.DataSource;
                cnDSLogin.DSLogin = li.DSLogin;
                cnDSLogin.DSPassword = li.DSPassword;
                DSLoginList.Add(cnDSLogin);
            }
            DVSecure.UpdateUserLogins(DWState.DVUser, company, username, DSLoginList.ToArray(), bCloneUser);

            // ---- Update user's properties ----
            List<ZalviRoProperty> zalviroSecPropertyArray = new List<ZalviRoProperty>();
            foreach (SecureProperty prop in userInfos.UserProperties)
            {
                ZalviRoProperty zalviroSecProperty = new ZalviRoProperty();
                zalviroSecProperty.PropertyName = prop.PropName;
                zalviroSecProperty.PropertyType = prop.PropType;
                zalviroSecProperty.PropertyDesc = prop.PropDesc;
                zalviroSecProperty.PropertyModel = prop.PropModel;
                // The edited value is turned back into the stored form for its type by
                // GetPropertyCtrlValue, the reverse of the conversion in the SecureProperty
                // constructor.
                zalviroSecProperty.PropertyValue = DWSecureProperty.GetPropertyCtrlValue(prop.PropValue, (DWPropertyType)prop.PropType);

                zalviroSecPropertyArray.Add(zalviroSecProperty);
            }

            DVSecure.UpdateUserProperties(DWState.DVUser, company, username, zalviroSecPropertyArray.ToArray());

            // ---- Update the user's rights ----
            List<ZalviRoRight> zalviroSecRightsArray = new List<ZalviRoRight>();
            var menus = GetSecureGroupsMenus(company, userInfos.UserGroups);
            foreach (SecureRight right in userInfos.UserRights)
            {
                // Rights whose Action is "Undefined" are left out of the array, so only rights
                // with a set action are sent.
                if (right.Action != "Undefined")
                {
                    ZalviRoRight zalviroSecRight = new ZalviRoRight();
                    zalviroSecRight.RightName = right.RightName;
                    zalviroSecRight.Action = right.Action;
                    zalviroSecRight.Resources = right.RightResources.ToArray();
                    zalviroSecRightsArray.Add(zalviroSecRight);
                }
            }

            DVSecure.UpdateUserRights(DWState.DVUser, company, username, zalviroSecRightsArray.ToArray());
            // Runs after all the user's parts are written.
            DVSecure.ApplySecurity(DWState.DVUser);
        }


        /// <summary>
        /// Sorted with the default string comparer before returning.
        /// </summary>
        public static List<String> GetAllSecuredDatasources(string company)
        {
            List<string> dsaliasList = DVSecure.GetAllSecuredDatasources(DWState.DVUser, company).ToList();
            return dsaliasList.OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Wraps each DDI and returns them sorted by DDIAlias.
        /// </summary>
        public static List<SecureDDI> GetSecureDDIs(string company)
        {
            ICnDDDIInfos[] ddiArray = DVSecure.GetSecureDDIs(DWState.DVUser, company);
            var groupList = new List<SecureDDI>();

            SecureDDI secGroup;
            foreach (ICnDDDIInfos i in ddiArray)
            {
                secGroup = new SecureDDI(i);
                groupList.Add(secGroup);
            }
            return groupList.OrderBy(x => x.DDIAlias).ToList();
        }

        /// <summary>
        /// Wraps each menu and returns them sorted by MenuAlias.
        /// </summary>
        public static List<SecureMenu> GetSecureMenus(string company)
        {
            IZalviRoMenu[] menuArray = DVSecure.GetSecureMenus(DWState.DVUser, company);
            var menus = new List<SecureMenu>();
            SecureMenu menu;
            foreach (IZalviRoMenu i in menuArray)
            {
                menu = new SecureMenu(i);
                menus.Add(menu);
            }
            return menus.OrderBy(x => x.MenuAlias).ToList();
        }

        /// <summary>
        /// Returns the raw business-layer menus for the given groups, sorted by MenuAlias.
        /// </summary>
        public static List<IZalviRoMenu> GetSecureGroupsMenus(string company, List<string> groups)
        {
            IZalviRoMenu[] menuArray = DVSecure.GetSecureGroupsMenus(DWState.DVUser, company, groups.ToArray());
            return menuArray.OrderBy(x => x.MenuAlias).ToList();
        }

        public static List<String> GetGroupUsers(string company, string group)
        {
            return DVSecure.GetSecureGroupUsers(DWState.DVUser, company, group).ToList();
        }

        /// <summary>
        /// DVSecure returns one row per alias and path pair; these are folded into one
        /// SecureDDIPaths per DDIAlias. Example: rows A:/x, B:/y and A:/a give two entries, and the
        /// A entry, made from the first row, then has /a added.
        /// </summary>
        public static List<SecureDDIPaths> GetGroupDDIPaths(string company, string group)
        {
            ICnDDDIPath[] ddiArray = DVSecure.GetSecureGroupDDIPaths(DWState.DVUser, company, group);
            var groupList = new List<SecureDDIPaths>();

            SecureDDIPaths secGroup;
            foreach (ICnDDDIPath zalviroDDIPath in ddiArray)
            {
                // Linear search with exact, case-sensitive alias match: "Sales" and "sales" become
                // separate entries.
                secGroup = groupList.FirstOrDefault(x => x.DDIAlias == zalviroDDIPath.DDIAlias);
                if (secGroup == null)
                {
                    secGroup = new SecureDDIPaths(zalviroDDIPath);
                    groupList.Add(secGroup);
                }
                else
                    secGroup.AddDDIPath(zalviroDDIPath.DDIPath);
            }
            // Paths inside each entry are sorted, then the entries are sorted by alias.
            foreach (var grp in groupList)
                grp.DDIPaths = (grp.DDIPaths.OrderBy(x => x)).ToList();

            return groupList.OrderBy(x => x.DDIAlias).ToList();
        }

        public static List<string> GetGroupMenus(string company, string group)
        {
            return DVSecure.GetSecureGroupMenus(DWState.DVUser, company, group).OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Same merge as GetUserRights, with the group's stored rights: one entry per system right,
        /// with Action and resources taken from a stored right of the same name.
        /// </summary>
        public static List<SecureRight> GetGroupRights(string company, string groupname)
        {
            // System
            var sysRightInfos = Global.GetRightsInfos();
            // Local
            IZalviRoRight[] SecRightArray = DVSecure.GetSecureGroupRights(DWState.DVUser, company, groupname);
            var secRightDic = new Dictionary<string, SecureRight>();
            // The foreach casts each element to ZalviRoRight; any other IZalviRoRight type throws
            // InvalidCastException.
            foreach (ZalviRoRight r in SecRightArray)
            {
                secRightDic[r.RightName] = new SecureRight(r);
            }
            var ret = new List<SecureRight>();
            foreach (var sysRightInfo in sysRightInfos)
            {
                var rInstance = new SecureRight(sysRightInfo.Name);
                if (secRightDic.ContainsKey(rInstance.RightName))
                {
                    rInstance.Action = secRightDic[rInstance.RightName].Action;
                    rInstance.RightResources = secRightDic[rInstance.RightName].RightResources;
                }
                ret.Add(rInstance);
            }
            return ret;
        }

        /// <summary>
        /// Loads the group record, then users, DDI paths, menus, properties and rights, each
        /// through its own DVSecure call.
        /// </summary>
        public static SecureGroupInfos GetGroupInfos(string company, string group)
        {
            SecureGroupInfos groupInfs = new SecureGroupInfos();
            groupInfs.GroupName = group;

            IZalviRoGroup user_IZalviRoGroup = DVSecure.GetSecureGroup(DWState.DVUser, company, group);
            groupInfs.GroupCompany = user_IZalviRoGroup.GroupCompany;
            groupInfs.GroupDescription = user_IZalviRoGroup.GroupDescription;
            groupInfs.GroupActive = user_IZalviRoGroup.IsActive;
            groupInfs.GroupAdmin = user_IZalviRoGroup.IsSuperAdmin;

            groupInfs.GroupUsers = GetGroupUsers(company, group);
            groupInfs.GroupDDIs = GetGroupDDIPaths(company, group);
            groupInfs.GroupMenus = GetGroupMenus(company, group);

            groupInfs.GroupProperties = DWSecureProperty.GetGroupProperties(company, group);
            groupInfs.GroupRights = GetGroupRights(company, group);

            return groupInfs;
        }

        /// <summary>
        /// Default form for a new group: active, not super admin, no users or menus, every company
        /// property and every system right with no stored action.
        /// </summary>
        public static SecureGroupInfos GetNewGroupInfos(string company, string groupname)
        {
            SecureGroupInfos groupInfs = new SecureGroupInfos();
            groupInfs.GroupName = groupname;
            groupInfs.GroupCompany = company;
            groupInfs.GroupDescription = String.Empty;
            groupInfs.GroupActive = true;
            groupInfs.GroupAdmin = false;
            groupInfs.GroupUsers = new List<string>();
            groupInfs.GroupDDIs = new List<SecureDDIPaths>();
            // The two DDI aliases in the constants at the end of the class are always preset on a
            // new group.
            groupInfs.GroupDDIs.Add(new SecureDDIPaths(DATASET_VISION_CSV_WEB_DDI));
            groupInfs.GroupDDIs.Add(new SecureDDIPaths(POWERBI_PBIX_DATASOURCE));
            groupInfs.GroupMenus = new List<string>();
            groupInfs.GroupProperties = DWSecureProperty.GetAllProperties(company);
            groupInfs.GroupRights = GetAllRights(company);

            return groupInfs;
        }

        public static SecureGroup GetGroupDisplayInfos(string company, string groupname)
        {
            IZalviRoGroup Grp_IZalviRoGroup = DVSecure.GetSecureGroup(DWState.DVUser, company, groupname);
            SecureGroup grp = new SecureGroup(Grp_IZalviRoGroup);
            return grp;
        }

        /// <summary>
        /// Security is reapplied even when DeleteGroup returns false.
        /// </summary>
        public static bool DeleteGroup(string company, string groupname)
        {
            bool bdeleted = DVSecure.DeleteGroup(DWState.DVUser, company, groupname);
            DVSecure.ApplySecurity(DWState.DVUser);
            return bdeleted;
        }

        /// <summary>
        /// Saves the whole edit form for a group. groupname and company identify the group before
        /// the edit; groupInfos carries the new values, so an update may rename or move it.
        /// </summary>
        public static void UpdateGroupInfos(string company, string groupname, SecureGroupInfos groupInfos, bool bNewGroup)
        {
            if (bNewGroup)
            {
                try
                {
                    DVSecure.AddNewGroup(DWState.DVUser, company, groupInfos.GroupName, groupInfos.GroupDescription, groupInfos.GroupActive, groupInfos.GroupAdmin);
                }
                catch (FaultException ex)
                {
                    // The fault code "GroupAlreadyExists" becomes an Exception with the localized
                    // message; other faults are rethrown.
                    if (ex.Code.Name == "GroupAlreadyExists")
                        throw new Exception(Resources.Secure.ErrGroupExists);
                    throw ex;

                }
            }
            else
            {
                ZalviRoGroup newGroup = new ZalviRoGroup();
                newGroup.GroupCompany = groupInfos.GroupCompany;
                newGroup.GroupID = groupInfos.GroupName;
                newGroup.GroupDescription = groupInfos.GroupDescription;
                newGroup.IsActive = groupInfos.GroupActive;
                newGroup.IsSuperAdmin = groupInfos.GroupAdmin;

                // The group is matched by the old groupname, and DWState.LeoCnxID is passed as
                // well.
                DVSecure.UpdateGroupInfos(DWState.DVUser, DWState.LeoCnxID, company, groupname, newGroup);
            }

            company = groupInfos.GroupCompany;     // Possibly updated                                                                                       
            groupname = groupInfos.GroupName;       // Possibly updated in new group mode
            // Membership is written only outside NTAuth; under NTAuth GroupUsers is ignored.
            if (DWState.DVUser.AuthMode != DVBLL.DVSecurity.AuthMode.NTAuth)
                DVSecure.UpdateGroupUsers(DWState.DVUser, company, groupname, groupInfos.GroupUsers.ToArray());

            List<string> menu_list = new List<string>();
            foreach (string s in groupInfos.GroupMenus)
                menu_list.Add(s);
            DVSecure.UpdateGroupMenus(DWState.DVUser, company, groupname, menu_list.ToArray());

            // ---- Update the group's DDIs ----
            List<CnDDDIPath> DDIList = new List<CnDDDIPath>();
            // Flattens the entries into one CnDDDIPath per path. Example: alias A with paths /x
            // and /y plus alias B with no paths gives two rows, both for A.
            foreach (SecureDDIPaths ddi in groupInfos.GroupDDIs)
            {
                foreach (string ddip in ddi.DDIPaths)
                {
                    CnDDDIPath zalviroDDIPath = new CnDDDIPath();
                    zalviroDDIPath.Company = groupInfos.GroupCompany;
                    zalviroDDIPath.DDIAlias = ddi.DDIAlias;
                    zalviroDDIPath.DDIPath = ddip;
                    DDIList.Add(zalviroDDIPath);
                }
            }
            DVSecure.UpdateGroupDDIPaths(DWState.DVUser, company, groupname, DDIList.ToArray());

            // ---- Update group's properties ----
            List<ZalviRoProperty> zalviroSecPropertyArray = new List<ZalviRoProperty>();
            foreach (SecureProperty prop in groupInfos.GroupProperties)
            {
                ZalviRoProperty zalviroSecProperty = new ZalviRoProperty();
                zalviroSecProperty.PropertyCompany = groupInfos.GroupCompany;
                zalviroSecProperty.PropertyName = prop.PropName;
                zalviroSecProperty.PropertyType = prop.PropType;
                zalviroSecProperty.PropertyDesc = prop.PropDesc;
                zalviroSecProperty.PropertyModel = "#";         // Just pass to the call a model value;
                zalviroSecProperty.PropertyValue = DWSecureProperty.GetPropertyCtrlValue(prop.PropValue, (DWPropertyType)prop.PropType);

                zalviroSecPropertyArray.Add(zalviroSecProperty);
            }
            DVSecure.UpdateGroupProperties(DWState.DVUser, company, groupname, zalviroSecPropertyArray.ToArray());

            // ---- Update group's rights ----
            List<ZalviRoRight> zalviroSecRightsArray = new List<ZalviRoRight>();
            var menus = groupInfos.GroupMenus;
            // Rights with Action "Undefined" are skipped, as for users.
            foreach (SecureRight right in groupInfos.GroupRights)
            {
                if (right.Action != "Undefined")
                {
                    ZalviRoRight zalviroSecRight = new ZalviRoRight();
                    zalviroSecRight.Company = groupInfos.GroupCompany;
                    zalviroSecRight.RightName = right.RightName;
                    zalviroSecRight.Action = right.Action;

                    // resources is the same list object as right.RightResources, so RemoveAll
                    // changes the caller's groupInfos too, and the ToArray below sees the filtered
                    // list.
                    List<string> resources = right.RightResources;
                    // Removes menu resources for menus the group no longer has. Example: with
                    // menus ["Sales"], "Menu.Sales" stays, "Menu.HR" goes, "Report.X" stays, and
                    // "Menu." alone stays because its length is not over 5.
                    resources.RemoveAll(res => res.Length > 5 && res.Substring(0, 5) == "Menu."
                        && !menus.Any(m => m == res.Substring(5)));
                    zalviroSecRight.Resources = right.RightResources.ToArray();
                    zalviroSecRightsArray.Add(zalviroSecRight);
                }
            }
            DVSecure.UpdateGroupRights(DWState.DVUser, company, groupname, zalviroSecRightsArray.ToArray());

            // Runs once, after every part of the group is written.
            DVSecure.ApplySecurity(DWState.DVUser);
        }

        /// <summary>
        /// Adds or renames a menu and returns its ID: for a new menu the ID comes from AddNewMenu
        /// and the menuID argument is ignored.
        /// </summary>
        public static int UpdateMenuInfos(string company, int menuID, string menuName, string menuPath, bool bNewMenu)
        {
            // The path is checked before any write, so an invalid path changes nothing.
            if(Global.IsFilePathValid(menuPath) == false)
                throw new Exception("The menu path is not valid!");

            if (bNewMenu)
            {
                try
                {
                    menuID = DVSecure.AddNewMenu(DWState.DVUser, company, menuName, menuPath);
                }
                catch (FaultException ex)
                {
                    // The fault code "MenuAlreadyExists" becomes an Exception with the localized
                    // message; other faults are rethrown.
                    if (ex.Code.Name == "MenuAlreadyExists")
                        throw new Exception(Resources.Secure.ErrMenuExists);
                    throw ex;
                }
            }
            else
            {
                DVSecure.UpdateMenuInfos(DWState.DVUser, company, menuID, menuName, menuPath);
            }

            DVSecure.ApplySecurity(DWState.DVUser);

            return menuID;
        }

        /// <summary>
        /// Deletes by ID, then reapplies security.
        /// </summary>
        public static void DeleteMenu(string company, int menuID)
        {
            DVSecure.DeleteMenu(DWState.DVUser, company, menuID);
            DVSecure.ApplySecurity(DWState.DVUser);
        }

        /// <summary>
        /// On success currUser is this session's user and true is returned. If the lock is not
        /// granted, currUser is set to the user DVSecure reports for the security database and
        /// false is returned.
        /// </summary>
        public static bool TryLockSecure(out string currUser)
        {
            currUser = DWState.DVUser.User;
            if (!DVSecure.LockSecureDB(DWState.DVUser))
            {
                currUser = DVSecure.GetSecureDBCurrentUser();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks by the session's user name only.
        /// </summary>
        public static bool IsSecureLockedByUser()
        {
            return DVSecure.IsSecureLockedByUser(DWState.DVUser.User);
        }

        /// <summary>
        /// DDI aliases that GetNewGroupInfos adds to every new group.
        /// </summary>
        public static string DATASET_VISION_CSV_WEB_DDI = "DataSet Vision CSV_Web";
        public static string POWERBI_PBIX_DATASOURCE = "Default Power BI";
    }
    #endregion

    #region Secure Class Items Definition Used Throughout the DataWEB

    /// <summary>
    /// Pairs an item ID with a value string; SecureProperty holds arrays of these for users and for
    /// groups.
    /// </summary>
    public class SecurePropValue
    {
        public string ItemID;
        public string Value;

        public SecurePropValue()
        {
        }

        public SecurePropValue(string item, string val)
        {
            ItemID = item;
            Value = val;
        }
    }

    /// <summary>
    /// Web-side copy of a security property. The value is kept in display form and converted to and
    /// from the stored form by DWSecureProperty according to PropType.
    /// </summary>
    public class SecureProperty
    {
        /// <summary>
        /// -1 until it is set or loaded from an IZalviRoProperty.
        /// </summary>
        private int _PropID = -1;
        private string _PropCompany = String.Empty;
        private string _PropName = String.Empty;
        private string _PropDesc = String.Empty;
        private int _PropType;
        private string _PropModel = "#";
        private string _PropValue;
        private SecurePropValue[] _UsersPropValue;
        private SecurePropValue[] _GroupsPropValue;
        private string _PropADAttr;

        public SecureProperty()
        {
        }

        /// <summary>
        /// Copies every field from the business-layer property.
        /// </summary>
        public SecureProperty(IZalviRoProperty zalviroProperty)
        {
            _PropID = zalviroProperty.PropertyID;
            _PropCompany = zalviroProperty.PropertyCompany;
            _PropName = zalviroProperty.PropertyName;
            _PropDesc = zalviroProperty.PropertyDesc;
            _PropType = zalviroProperty.PropertyType;
            _PropModel = zalviroProperty.PropertyModel;
            _PropADAttr = zalviroProperty.PropertyADAttr;

            // A null stored value leaves _PropValue null instead of being converted.
            if (zalviroProperty.PropertyValue != null)
                _PropValue = DWSecureProperty.GetPropertyValueFromCtrlValue(zalviroProperty.PropertyValue, (DWPropertyType)_PropType);
        }

        public int PropID
        {
            set { _PropID = value; }
            get { return _PropID; }
        }

        public string PropCompany
        {
            set { _PropCompany = value; }
            get { return _PropCompany; }
        }

        public string PropName
        {
            set { _PropName = value; }
            get { return _PropName; }
        }

        public string PropDesc
        {
            set { _PropDesc = value; }
            get { return _PropDesc; }
        }

        public string PropADAttr
        {
            set { _PropADAttr = value; }
            get { return _PropADAttr; }
        }

        /// <summary>
        /// Adds a " - " separator only when there is a description: "Region" gives "Region - ", and
        /// an empty or null description gives "".
        /// </summary>
        public string PropDescDisplay
        {
            get
            {
                StringBuilder desc = new StringBuilder(_PropDesc);
                if (desc.Length > 0)
                    desc.Append(" - ");
                return desc.ToString();
            }
        }

        public int PropType
        {
            set { _PropType = value; }
            get { return _PropType; }
        }

        public string PropModel
        {
            set { _PropModel = value; }
            get { return _PropModel; }
        }

        /// <summary>
        /// Maps type codes 0 to 7 to localized names, with any other code shown as unknown, then
        /// substitutes the name for each "%s" in the PropTypeDisplay template.
        /// </summary>
        public string PropTypeDisplay
        {
            get
            {
                string PropType = Resources.Secure.TypeUnknown;
                switch (_PropType)
                {
                    case 0: PropType = Resources.Secure.TypeString; break;
                    case 1: PropType = Resources.Secure.TypeNumeric; break;
                    case 2: PropType = Resources.Secure.TypeDate; break;
                    case 3: PropType = Resources.Secure.TypeTime; break;
                    case 4: PropType = Resources.Secure.TypeTimestamp; break;
                    case 5: PropType = Resources.Secure.TypeMultivalues; break;
                    case 6: PropType = Resources.Secure.ADUserAttribute; break;
                    case 7: PropType = Resources.Secure.ADGroupAttribute; break;
                }
                return Resources.Secure.PropTypeDisplay.Replace("%s", PropType);
            }
        }

        public string PropValue
        {
            set { _PropValue = value; }
            get { return _PropValue; }
        }

        public SecurePropValue[] GroupsPropValue
        {
            set { _GroupsPropValue = value; }
            get { return _GroupsPropValue; }
        }

        public SecurePropValue[] UsersPropValue
        {
            set { _UsersPropValue = value; }
            get { return _UsersPropValue; }
        }
    }

    #endregion
}
