/*
 * Manages the links between groups and menus, and the user records, for a company through an
 * Entity Framework context created for each call. Each public method calls Init first and resolves
 * the company name to the integer ID used in every query with GetCompanyID. It then reads or
 * changes Menu_Links, User_Domains, Users and related tables and calls SaveChanges. When bTraceLEO
 * is set, the add, remove and update paths report their action through SendLeoSecureEvent and
 * report failures through SendLeoSecureError. Failures inside each try block come back to WCF
 * clients as a FaultException carrying the text from GetInnerExceptionsMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Text.RegularExpressions;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager,
                                                Secure.ILastExports,
                                                OAuth2.IOAuth2Module,
                                                IFileManager,
                                                MenuBuilder.IMenuBuilderManager,
                                                IHomePage,
                                                IRSSFeeds,
                                                ISecure,
                                                IRights,
                                                IDDIs,
                                                IMenus,
                                                IProperties,
                                                ICompanies,
                                                IGroups,
                                                IUsers,
                                                IUsersGroups
    {
        public void AddMenuToGroup(string company, string groupName, string menuName)
        {
            // Init runs before the try block, so anything it throws reaches the caller unconverted
            // and produces no trace error.
            Init();
            if (bTraceLEO)
            {
                // The event is sent before any database work, so it is logged even when the add
                // later fails. The catch then sends a matching error with the same action and item
                // type.
                SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Menu/Add/" + menuName);
            }

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {
                    // The company ID scopes both the group check and the menu lookup, and every
                    // Menu_Links row stores it next to the group name and the menu ID.
                    int iCompanyid = GetCompanyID(dbCntx, company);
                    // The link is created only after these lookups, so an exception from either
                    // leaves the context with nothing added.
                    CheckGroupExists(dbCntx, iCompanyid, groupName);
                    int iMenuId = GetMenuID(dbCntx, iCompanyid, menuName);

                    // A link is just company ID, group name (stored in User_Domain) and menu ID.
                    // No lookup for an identical existing link is done first, so a repeated call
                    // relies on the database to accept or reject the second row.
                    Menu_Links menu_Link = new Menu_Links();

                    menu_Link.CompanyID = iCompanyid;
                    menu_Link.User_Domain = groupName;
                    menu_Link.MenuID = iMenuId;

                    dbCntx.Menu_Links.Add(menu_Link);

                    // SaveChanges is the only write. If it fails, the using block disposes the
                    // context and the catch below reports the error.
                    dbCntx.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // The message is built once and used for both the trace error and the fault, so
                // the client and the security log see the same text.
                string sMsg = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Menu/Add");
                }

                // Only the message string is passed on, so the original exception type and stack
                // trace do not reach the client.
                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Works like AddMenuToGroup but takes the menu ID directly. No GetMenuID lookup happens,
        /// and the ID is stored exactly as given.
        /// </summary>
        public void AddMenuByIDToGroup(string company, string groupName, int menuID)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {

                    int iCompanyid = GetCompanyID(dbCntx, company);
                    // This event is sent inside the try and after GetCompanyID because the alias
                    // used in the log text needs both the context and the company ID. If
                    // GetCompanyID or GetMenuAlias throws, no event goes out, but the catch still
                    // sends an error trace when tracing is on.
                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Menu/Add/" + GetMenuAlias(dbCntx, iCompanyid, menuID));
                    }
                    CheckGroupExists(dbCntx, iCompanyid, groupName);

                    Menu_Links menu_Link = new Menu_Links();

                    menu_Link.CompanyID = iCompanyid;
                    menu_Link.User_Domain = groupName;
                    menu_Link.MenuID = menuID;

                    dbCntx.Menu_Links.Add(menu_Link);

                    dbCntx.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string sMsg = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Menu/Add");
                }

                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Inserts a link from the raw company, group and menu values. It makes no CheckGroupExists
        /// call, sends no trace event and sends no trace error on failure. groupID is stored in
        /// User_Domain, just as the group name is in the add methods.
        /// </summary>
        public void RestoreMenuLink(string company, string groupID, int menuID)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {

                    int iCompanyid = GetCompanyID(dbCntx, company);

                    Menu_Links menu_Link = new Menu_Links();

                    menu_Link.CompanyID = iCompanyid;
                    menu_Link.User_Domain = groupID;
                    menu_Link.MenuID = menuID;

                    dbCntx.Menu_Links.Add(menu_Link);

                    dbCntx.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from SaveChanges, becomes a FaultException with the
                // text from GetInnerExceptionsMessage.
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Removes one matching link and reports whether one was found. False means no row matched,
        /// while a lookup or save failure comes back as a FaultException.
        /// </summary>
        public bool RemoveMenuFromGroup(string company, string groupName, string menuName)
        {
            Init();
            if (bTraceLEO)
            {
                SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Menu/Delete/" + menuName);
            }

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {

                    int iCompanyid = GetCompanyID(dbCntx, company);
                    CheckGroupExists(dbCntx, iCompanyid, groupName);
                    int iMenuId = GetMenuID(dbCntx, iCompanyid, menuName);

                    // The row is matched on company ID, menu ID and the group name compared with
                    // CurrentCultureIgnoreCase. FirstOrDefault takes a single row, so if duplicate
                    // links exist, each call removes only one of them.
                    Menu_Links menu_Link = dbCntx.Menu_Links
                                             .Where(data => data.CompanyID == iCompanyid && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)
                                                                && data.MenuID == iMenuId)
                                             .FirstOrDefault();

                    // With no match nothing is saved and false is returned, so removing a link
                    // that is already gone is not treated as an error.
                    if (menu_Link != null)
                    {
                        dbCntx.Menu_Links.Remove(menu_Link);
                        dbCntx.SaveChanges();

                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception e)
            {
                string sMsg = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    // The error detail repeats the menu name so the log shows which removal
                    // failed.
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Menu/Delete/" + menuName);
                }

                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// ID-based counterpart of RemoveMenuFromGroup. The log text names the menu through
        /// GetMenuAlias rather than by a name passed in.
        /// </summary>
        public bool RemoveMenuByIDFromGroup(string company, string groupName, int menuID)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {

                    int iCompanyid = GetCompanyID(dbCntx, company);
                    if (bTraceLEO)
                    {
                        // The alias lookup needs the company ID, which is why this event is sent
                        // after GetCompanyID and inside the try, unlike in the name-based version.
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Menu/Delete/" + GetMenuAlias(dbCntx, iCompanyid, menuID));
                    }
                    CheckGroupExists(dbCntx, iCompanyid, groupName);

                    Menu_Links menu_Link = dbCntx.Menu_Links
                                             .Where(data => data.CompanyID == iCompanyid && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)
                                                                && data.MenuID == menuID)
                                             .FirstOrDefault();

                    if (menu_Link != null)
                    {
                        dbCntx.Menu_Links.Remove(menu_Link);
                        dbCntx.SaveChanges();

                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception e)
            {
                string sMsg = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    // Here the error detail is the bare Menu/Delete/ prefix with no menu alias
                    // after it.
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Menu/Delete/");
                }

                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Returns every group of the company with its name, description, flags, DDI paths, linked
        /// menus and member user IDs, sorted by group name.
        /// </summary>
        public List<ZalviRoGroupExt> GetGroupsDescriptions(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {
                    int iCompanyid = GetCompanyID(dbCntx, company);
                    // The group query is read completely into grpList before the per-group queries
                    // below start, so only one query is being read at a time. Example: a company
                    // with 4 groups costs 1 + 3 × 4 = 13 queries.
                    var dtbGroup = dbCntx.User_Domains.Where(data => data.CompanyID == iCompanyid);

                    List<ZalviRoGroupExt> grpList = new List<ZalviRoGroupExt>();
                    foreach (User_Domains dataObj in dtbGroup)
                    {
                        // GroupCompany echoes the company argument as passed. GetValueOrDefault
                        // turns a null Supervisor or Actived into false. The three lists start
                        // empty, so a group with no links returns empty lists rather than null.
                        grpList.Add(new ZalviRoGroupExt { GroupName = dataObj.User_Domain,
                                                      GroupCompany = company,
                                                      GroupDescription = dataObj.Description,
                                                      IsSuperAdmin = dataObj.Supervisor.GetValueOrDefault(),
                                                      IsActive = dataObj.Actived.GetValueOrDefault(),
                                                      DDIPaths = new List<CnDDDIPathExt>(),
                                                      Menus = new List<ZalviRoMenuExt>(),
                                                      Users = new List<string>() });
                    }

                    // Fill the group DDIs
                    foreach (ZalviRoGroupExt grp in grpList)
                    {
                        // Data_Domain_Paths
                        foreach (Data_Domain_Paths dataObj in dbCntx.Data_Domain_Paths
                                                                    .Where(data => data.CompanyID == iCompanyid 
                                                                                     && data.User_Domain == grp.GroupName)
                                                                    .OrderBy(data => data.Alias_DDI))
                        {
                            // DDI alias and path pairs are added in alias order. Here the group
                            // name is matched with plain equality, not with the case-insensitive
                            // comparison used by the remove methods.
                            grp.DDIPaths.Add(new CnDDDIPathExt { DDIAlias = dataObj.Alias_DDI, DDIPath = dataObj.Path_DDI });
                        }

                        // Menus
                        foreach (Menus dataObj in dbCntx.Menu_Links
                                                         .Join(dbCntx.Menus, data => data.MenuID, data2 => data2.MenuID, (data, data2) => new { data, data2 })
                                                         .Where(data => data.data.CompanyID == iCompanyid
                                                                         && data.data.User_Domain == grp.GroupName)
                                                         .OrderBy(data => data.data2.Description)
                                                         .Select(data => data.data2))
                        {
                            // Menu_Links is joined to Menus on MenuID to get each menu's
                            // Description, which becomes MenuAlias. Menus are listed in
                            // Description order.
                            grp.Menus.Add(new ZalviRoMenuExt { MenuID = dataObj.MenuID, MenuAlias = dataObj.Description });
                        }

                        // Users
                        foreach (User_Domain_Links dataObj in dbCntx.User_Domain_Links
                                                                   .Where(data => data.CompanyID == iCompanyid
                                                                                   && data.User_Domain == grp.GroupName))
                        {
                            // User IDs are read from User_Domain_Links with no ordering, so they
                            // come in whatever order the query returns them.
                            grp.Users.Add(dataObj.User_ID);
                        }
                    }
                    
                    // This sort by GroupName runs in memory on the filled list, because the group
                    // query itself had no ordering.
                    return grpList.OrderBy(g => g.GroupName).ToList();
                }
            }
            catch (Exception e)
            {
                // Failures in any of the queries above surface as one FaultException, and no
                // partial list is returned.
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #region IUsers Members

        /// <summary>
        /// Returns true when at least one user row in the company matches the name under
        /// CurrentCultureIgnoreCase.
        /// </summary>
        public bool UserExists(string company, string user)
        {
            int iCompanyid;

            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {

                    iCompanyid = GetCompanyID(dbCntx, company);

                    // Count() > 0 counts every match, but the result only says whether any exists.
                    return (from data in dbCntx.Users
                            where
                            (data.CompanyID == iCompanyid && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase))
                            select data).Count() > 0;
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Creates a user after checking that the company has none by that name. The CAL and web
        /// builder bools become flag bits in dwReserved1.
        /// </summary>
        public void AddNewUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder)
        {
            int iCompanyid;

            Init();

            if (bTraceLEO)
            {
                // The create event goes out before the duplicate check, so an attempt on an
                // existing name is still logged and is followed by an error trace from the catch.
                SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.User, user, null);
            }

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {

                    iCompanyid = GetCompanyID(dbCntx, company);

                    // Check if the user already exists
                    Users userObj = dbCntx.Users
                                     .Where(data => data.CompanyID == iCompanyid && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase))
                                     .FirstOrDefault();
                    // The duplicate lookup compares User_ID with CurrentCultureIgnoreCase within
                    // the resolved company only.
                    if (userObj == null)
                    {

                        // Create a new User and set the necesary fields to null
                        userObj = new Users();
                        userObj.User_ID = user;
                        userObj.Last_Name = lastName;
                        userObj.CompanyID = iCompanyid;
                        // A null password leaves Password unassigned on the new entity rather than
                        // setting it explicitly.
                        if (password != null)
                            userObj.Password = password;
                        userObj.Actived = bActive;
                        // dwReserved1 starts at 0, and each enabled option ORs in its bit.
                        // Example: bCal true and bWebBuilder false gives ZALVIRO_USER_CAL; both
                        // true gives ZALVIRO_USER_CAL | ZALVIRO_WEBBUILDER_USER.
                        userObj.dwReserved1 = 0;
                        if (bCal)
                            userObj.dwReserved1 |= ZALVIRO_USER_CAL;
                        if (bWebBuilder)
                            userObj.dwReserved1 |= ZALVIRO_WEBBUILDER_USER;
                        userObj.dwReserved2 = 0;
                        userObj.szReserved1 = null;
                        userObj.szReserved2 = null;
                        dbCntx.Users.Add(userObj);
                        dbCntx.SaveChanges();
                    }
                    else
                    {
                        // This fault is thrown inside the try, so the catch below catches it and
                        // throws a new FaultException built from GetInnerExceptionsMessage. The
                        // UserAlreadyExists fault code does not reach the caller.
                        throw new FaultException("An user with the same name already exists!",
                                                    new FaultCode("UserAlreadyExists"));
                    }
                }
            }
            catch (Exception e)
            {
                string sMsg = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.User, user, sMsg, null);
                }

                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Recreates a user the same way as AddNewUser, but it sends no trace events and assigns
        /// the password even when it is null.
        /// </summary>
        public void RestoreUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder)
        {
            int iCompanyid;

            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {

                    iCompanyid = GetCompanyID(dbCntx, company);

                    // Check if the user already exists
                    Users userObj = dbCntx.Users
                                     .Where(data => data.CompanyID == iCompanyid && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase))
                                     .FirstOrDefault();
                    if (userObj == null)
                    {

                        // Create a new User and set the necesary fields to null
                        userObj = new Users();
                        userObj.User_ID = user;
                        userObj.Last_Name = lastName;
                        userObj.CompanyID = iCompanyid;
                        userObj.Password = password; // Special case while restoring a user
                        userObj.Actived = bActive;
                        userObj.dwReserved1 = 0;
                        if (bCal)
                            userObj.dwReserved1 |= ZALVIRO_USER_CAL;
                        if (bWebBuilder)
                            userObj.dwReserved1 |= ZALVIRO_WEBBUILDER_USER;
                        userObj.dwReserved2 = 0;
                        userObj.szReserved1 = null;
                        userObj.szReserved2 = null;
                        dbCntx.Users.Add(userObj);
                        dbCntx.SaveChanges();
                    }
                    else
                    {
                        throw new FaultException("An user with the same name already exists!",
                                                    new FaultCode("UserAlreadyExists"));
                    }
                }
            }
            catch (Exception e)
            {
                // As in AddNewUser, the UserAlreadyExists fault thrown above is caught here and
                // rewrapped with only a message.
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Updates a user's details and, when the name changes, renames the user across several
        /// tables inside one transaction. The changes are either committed together or undone by
        /// the rollback in the catch.
        /// </summary>
        public void UpdateUser(string company, string user, ZalviRoUser_wcf zalviroUser)
        {
            int iCompanyid;

            Init();

            // The context and the transaction are created outside the try, so a failure while
            // opening them is neither converted to a FaultException nor traced.
            using (CnDBAIEntities dbCntx = new CnDBAIEntities())
            {

                using (DbContextTransaction trans = dbCntx.Database.BeginTransaction())
                {
                    try
                    {
                        iCompanyid = GetCompanyID(dbCntx, company);

                        // A rename is detected with ordinary string inequality between the current
                        // name and zalviroUser.UserName. Only then is the new name checked for a
                        // clash within the company.
                        if (user != zalviroUser.UserName)
                        {
                            // Check if the user already exists
                            if (dbCntx.Users
                                    .Where(data => data.CompanyID == iCompanyid && data.User_ID.Equals(zalviroUser.UserName, StringComparison.CurrentCultureIgnoreCase))
                                    .FirstOrDefault() != null)
                            {
                                throw new FaultException("Another user with the same name already exists!",
                                                            new FaultCode("UserAlreadyExists"));
                            }
                        }

                        // Update the user
                        Users userObj = dbCntx.Users
                                         .Where(data => data.CompanyID == iCompanyid && data.User_ID == user)
                                         .FirstOrDefault();
                        // The existing row was found with plain == on User_ID, while the clash
                        // check above uses CurrentCultureIgnoreCase. A null result leads to the
                        // UserNotFound fault, which the catch rethrows after rolling back.
                        if (userObj != null)
                        {
                            // Security logging
                            if (bTraceLEO)
                            {
                                // The changed field names are collected before any assignment
                                // because the comparisons need the stored values. Example: a new
                                // password with CAL switched off gives the detail Password;CAL. No
                                // event is sent when nothing listed changes.
                                List<string> szValues = new List<string>();
                                if (user != zalviroUser.UserName)
                                {
                                    szValues.Add("UserName");
                                }
                                // A null UserPwd means the current password is kept, so it is
                                // neither reported here nor assigned below.
                                if ((zalviroUser.UserPwd != null) && (userObj.Password != zalviroUser.UserPwd))
                                {
                                    szValues.Add("Password");
                                }
                                if (userObj.Actived != zalviroUser.IsActive)
                                {
                                    szValues.Add("Actived");
                                }
                                // The stored CAL state is read from its bit in dwReserved1 and
                                // compared with the requested bool. The web builder bit is handled
                                // the same way below.
                                if (((userObj.dwReserved1 & ZALVIRO_USER_CAL) == ZALVIRO_USER_CAL) != zalviroUser.IsCal)
                                {
                                    szValues.Add("CAL");
                                }
                                if (((userObj.dwReserved1 & ZALVIRO_WEBBUILDER_USER) == ZALVIRO_WEBBUILDER_USER) != zalviroUser.IsWebBuilderUser)
                                {
                                    szValues.Add("WebBuilderUser");
                                }

                                if (szValues.Count > 0)
                                {
                                    SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                        user, string.Join(";", szValues));
                                }
                            }

                            // Last_Name is always overwritten, even with null, and its change is
                            // never listed in the trace detail.
                            userObj.Last_Name = zalviroUser.UserLastName;
                            if (zalviroUser.UserPwd != null)
                            {
                                userObj.Password = zalviroUser.UserPwd;
                            }
                            userObj.Actived = zalviroUser.IsActive;

                            // Check for CAL
                            if (zalviroUser.IsCal)
                            {
                                // Each flag bit is set with |= or cleared with &= ~, so the other
                                // bits of dwReserved1 keep their values.
                                userObj.dwReserved1 |= ZALVIRO_USER_CAL;
                            }
                            else
                            {
                                userObj.dwReserved1 &= ~ZALVIRO_USER_CAL;
                            }

                            // Check for WebBuilderUser
                            if (zalviroUser.IsWebBuilderUser)
                            {
                                userObj.dwReserved1 |= ZALVIRO_WEBBUILDER_USER;
                            }
                            else
                            {
                                userObj.dwReserved1 &= ~ZALVIRO_WEBBUILDER_USER;
                            }

                            // This first SaveChanges writes the field updates while the row still
                            // has its old name, inside the open transaction.
                            dbCntx.SaveChanges();

                            if (user != zalviroUser.UserName)
                            {
                                // Update the appropriate fields from different tables
                                String sTableName = "Users";
                                String sTablePKName = "[User ID]";
                                // The User ID column of Users is renamed through
                                // UpdatePrimaryKeyValue, given the table name and the bracketed
                                // column name, rather than by assigning userObj.User_ID.
                                UpdatePrimaryKeyValue(dbCntx, sTableName, sTablePKName, user, zalviroUser.UserName);

                                // Rows in Passwords, User_Domain_Links, ModParamUserValue and
                                // UserRights that carry the old name in this company are pointed
                                // at the new one. UserRights names its column UserID instead of
                                // User_ID.
                                foreach (Passwords passObj in dbCntx.Passwords
                                                                 .Where(data => data.CompanyID == iCompanyid && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)))
                                {
                                    passObj.User_ID = zalviroUser.UserName;
                                }

                                foreach (User_Domain_Links groupObj in dbCntx.User_Domain_Links
                                                                        .Where(data => data.CompanyID == iCompanyid && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)))
                                {
                                    groupObj.User_ID = zalviroUser.UserName;
                                }

                                foreach (ModParamUserValue groupObj in dbCntx.ModParamUserValue
                                                                        .Where(data => data.CompanyID == iCompanyid && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)))
                                {
                                    groupObj.User_ID = zalviroUser.UserName;
                                }

                                foreach (UserRights groupObj in dbCntx.UserRights
                                                                        .Where(data => data.CompanyID == iCompanyid && data.UserID.Equals(user, StringComparison.CurrentCultureIgnoreCase)))
                                {
                                    groupObj.UserID = zalviroUser.UserName;
                                }

                                // The second SaveChanges writes these dependent renames in the
                                // same transaction, so a failure here also undoes the field
                                // updates saved above.
                                dbCntx.SaveChanges();
                            }
                        }
                        else
                            throw new FaultException("User not found!", new FaultCode("UserNotFound"));


                        // Transaction commit

                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rollback the transaction in case the update fails
                        trans.Rollback();

                        // The rollback runs before the message is built and traced, so changes
                        // saved through the context in this transaction are undone before the
                        // fault is thrown.
                        string sMsg = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                        if (bTraceLEO)
                        {
                            SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User, user, sMsg, null);
                        }

                        throw new FaultException(sMsg);
                    }
                }
            }
        }

        #endregion
    }
}
