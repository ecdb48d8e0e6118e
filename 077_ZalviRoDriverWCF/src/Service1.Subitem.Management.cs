/*
 * Exposes service operations that manage a company's users and their per-datasource login
 * credentials, stored through the CnDBAIEntities model. Every operation calls Init first, and all
 * but the Windows group lookup open a fresh model context that is disposed when the call ends,
 * resolve the company name to an ID with GetCompanyID, and scope every query by that ID plus user
 * and datasource names compared with case-insensitive current-culture rules. Writes are staged on
 * the context and committed by one SaveChanges per call. Errors are rewrapped as FaultException,
 * most of them carrying the text built by GetInnerExceptionsMessage. When bTraceLEO is set, the
 * mutating calls send a secure trace event before the work and an error or event on failure.
 */
#region Imports
using System;
using System.Data.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ZalviRo.Driver.WCF.Secure;
using System.ServiceModel;
using ZalviRo.Secure.UserManagement;
using System.Linq.Expressions;
using System.Reflection;
#endregion

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService
    {
        #region Users
        /// <summary>
        /// Deletes one user and its dependent rows, returning true when a user with that ID exists
        /// in the company and false otherwise, in which case nothing is removed.
        /// </summary>
        public Boolean RemoveUser(string company, string user)
        {
            Init();
            // The trace event goes out before the try block, so it is recorded even when the user
            // is absent or the delete fails.
            if (bTraceLEO) {
                SendLeoSecureEvent(
                    System.DateTime.UtcNow,
                    SecureLeoXmlEvent.SecureAction.Delete,
                    SecureLeoXmlEvent.SecureItemType.User,
                    user,
                    null);
            }
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    // The user is matched by ID ignoring case within the company, and only the
                    // first match is taken.
                    Users u = model.Users.Where(
                        data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (u != null)
                    {
                        //remove users password for all datasources
                        IQueryable<Passwords> passwds = model.Passwords.Where(
                            data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase));
                        // Passwords, domain links, parameter values and rights are queued for
                        // removal before the user itself; nothing is written until the single
                        // SaveChanges below, so they are committed together.
                        model.Passwords.RemoveRange(passwds);
                        //remove users domain links
                        IQueryable<User_Domain_Links> udls = model.User_Domain_Links.Where(
                            data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase));
                        model.User_Domain_Links.RemoveRange(udls);
                        //remvoe parameter value for user.
                        IQueryable<ModParamUserValue> mpuvs = model.ModParamUserValue.Where(
                            data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)); ;
                        model.ModParamUserValue.RemoveRange(mpuvs);
                        //remove user rights.
                        IQueryable<UserRights> urs = model.UserRights.Where(
                            data => data.CompanyID == companyID && data.UserID.Equals(user, StringComparison.CurrentCultureIgnoreCase));
                        model.UserRights.RemoveRange(urs);
                        //now remove users.
                        model.Users.Remove(u);
                        // One SaveChanges commits all five removals as a unit; if it throws, the
                        // catch block below reports the error and none of them is committed.
                        model.SaveChanges();
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                // The message names the current method and its declaring type, read by reflection,
                // together with the exception's inner messages.
                string errors = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO) {
                    SendLeoSecureError(
                        System.DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Delete,
                        SecureLeoXmlEvent.SecureItemType.User,
                        user,
                        errors,
                        null);
                }
                // The fault thrown here carries no text; the error details reach only the trace
                // when bTraceLEO is set.
                throw new FaultException();
            }
        }

        /// <summary>
        /// Creates or updates the credential a user has for one datasource: an existing row matched
        /// by company, user and datasource is updated in place, otherwise a new row is added.
        /// </summary>
        public void SetUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd)
        {
            Init();
            if (bTraceLEO) {
                SendLeoSecureEvent(
                    System.DateTime.UtcNow,
                    SecureLeoXmlEvent.SecureAction.Update,
                    SecureLeoXmlEvent.SecureItemType.User,
                    user,
                    string.Concat("UserLogin/Set/", datasource));
            }
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    // The user check runs before the credential lookup, so no row is created for
                    // this user until that check has passed.
                    CheckUserExists(model, companyID, user);
                    Passwords pss = model.Passwords.Where(
                        data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase) && data.Alias_DDI.Equals(datasource, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    // With no match, a new row keyed by the caller's user and datasource strings
                    // is added; for example, setting datasource "Sales" when only "sales" exists
                    // updates that row instead, because the match ignores case.
                    if (pss == null)
                    {
                        pss = new Passwords();
                        pss.CompanyID = companyID;
                        pss.User_ID = user;
                        pss.Alias_DDI = datasource;
                        model.Passwords.Add(pss);
                    }
                    // Login and password are assigned on both paths, to the found row or the new
                    // one, and stored by the single SaveChanges.
                    pss.Login = dsLogin;
                    pss.SetPassword(dsPwd);
                    model.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string errors = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO) {
                    SendLeoSecureError(
                        System.DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Update,
                        SecureLeoXmlEvent.SecureItemType.User,
                        user,
                        errors,
                        string.Concat("UserLogin/Set/", datasource));
                }
                // Unlike RemoveUser, this fault carries the error text back to the caller.
                throw new FaultException(errors);
            }
        }

        /// <summary>
        /// Inserts a credential row without first looking for an existing match for the same user
        /// and datasource, and sends no trace events, unlike SetUserLoginDataSource.
        /// </summary>
        public void RestoreUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    CheckUserExists(model, companyID, user);
                    Passwords pss = new Passwords();
                    pss.CompanyID = companyID;
                    pss.User_ID = user;
                    pss.Alias_DDI = datasource;
                    pss.Login = dsLogin;
                    pss.SetPassword(dsPwd);
                    model.Passwords.Add(pss);
                    model.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns every stored credential of one user, one entry per datasource, or an empty array
        /// when the user has none.
        /// </summary>
        public CnDDSLogin_wcf[] GetUserDataSourceLogins(string company, string user)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    CheckUserExists(model, companyID, user);
                    IQueryable<Passwords> logins = model.Passwords.Where(
                        data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase));
                    List<CnDDSLogin_wcf> rets = new List<CnDDSLogin_wcf>();
                    foreach (Passwords login in logins)
                    {
                        CnDDSLogin_wcf ret = new CnDDSLogin_wcf();
                        // Company and UserID come from the caller's arguments rather than the
                        // stored row, so the returned casing is the caller's; Datasource keeps the
                        // stored casing.
                        ret.Company = company;
                        ret.UserID = user;
                        ret.Datasource = login.Alias_DDI;
                        ret.DSLogin = login.Login;
                        // GetPassword reads the password back from the row written by SetPassword.
                        ret.DSPassword = login.GetPassword();
                        rets.Add(ret);
                    }
                    return rets.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns the credentials of every user in the company, ordered by user ID then
        /// datasource; unlike the single-user variant there is no user check.
        /// </summary>
        public CnDDSLogin_wcf[] GetUsersDataSourceLogins(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    IOrderedQueryable<Passwords> logins = model.Passwords.Where(
                        data => data.CompanyID == companyID).OrderBy(data => data.User_ID).ThenBy(data => data.Alias_DDI);
                    List<CnDDSLogin_wcf> rets = new List<CnDDSLogin_wcf>();
                    foreach (Passwords login in logins)
                    {
                        CnDDSLogin_wcf ret = new CnDDSLogin_wcf();
                        ret.Company = company;
                        // UserID is read from each row here because the rows span many users.
                        ret.UserID = login.User_ID;
                        ret.Datasource = login.Alias_DDI;
                        ret.DSLogin = login.Login;
                        ret.DSPassword = login.GetPassword();
                        rets.Add(ret);
                    }
                    return rets.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns the one credential a user has for a datasource; when the user passes the check
        /// but has no credential for that datasource, a fault with code UserNotFound is thrown.
        /// </summary>
        public CnDDSLogin_wcf GetUserDataSourceLogin(string company, string user, string datasource)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    CheckUserExists(model, companyID, user);
                    Passwords pss = model.Passwords.Where(
                        data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase) && data.Alias_DDI.Equals(datasource, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (pss != null)
                    {
                        CnDDSLogin_wcf ret = new CnDDSLogin_wcf();
                        ret.Company = company;
                        ret.UserID = user;
                        ret.Datasource = pss.Alias_DDI;
                        ret.DSLogin = pss.Login;
                        ret.DSPassword = pss.GetPassword();
                        return ret;
                    }
                    else throw new FaultException("User not found!", new FaultCode("UserNotFound"));
                }
            }
            catch (FaultException)
            {
                // FaultExceptions are rethrown as they are, so the UserNotFound code and faults
                // from the helper calls are not rewrapped by the generic handler below.
                throw;
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Reports whether a credential row exists for the user and datasource; the user check
        /// still runs first.
        /// </summary>
        public Boolean UserDataSourceLoginExists(string company, string user, string datasource)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    CheckUserExists(model, companyID, user);
                    Passwords pss = model.Passwords.Where(
                        data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase) && data.Alias_DDI.Equals(datasource, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (pss != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Deletes one credential row, returning false when no row matches; there is no user check
        /// here, so an unknown user yields false.
        /// </summary>
        public bool RemoveUserLoginDataSource(string company, string user, string datasource)
        {
            Init();
            if (bTraceLEO) {
                // The deletion is traced as an Update of the user with a "UserLogin/Delete/"
                // prefix rather than as a Delete action.
                SendLeoSecureEvent(
                    System.DateTime.UtcNow,
                    SecureLeoXmlEvent.SecureAction.Update,
                    SecureLeoXmlEvent.SecureItemType.User,
                    user,
                    string.Concat("UserLogin/Delete/", datasource));
            }
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    Passwords ps = model.Passwords.Where(
                        data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase) && data.Alias_DDI.Equals(datasource, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (ps != null)
                    {
                        model.Passwords.Remove(ps);
                        model.SaveChanges();
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                string errors = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO) {
                    SendLeoSecureError(
                        System.DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Update,
                        SecureLeoXmlEvent.SecureItemType.User,
                        user,
                        errors,
                        string.Concat("UserLogin/Delete/", datasource));
                }
                throw new FaultException(errors);
            }
        }

        /// <summary>
        /// Synchronises a user's credentials with the given list: stored rows whose datasource is
        /// not in the list are deleted, and list entries with a password are created or updated.
        /// Entries with a null password keep their stored row untouched. For example, with stored
        /// A, B and C and the list a with a password, B with a null password and D with a password,
        /// C is deleted, A is updated, B is left as it is and D is created.
        /// </summary>
        public void SetUserLogins(string company, string user, CnDDSLogin_wcf[] dsLogins)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    //first remove all logins that are not in the list
                    IEnumerable<string> listDS = dsLogins.Select(x => x.Datasource.ToLower());
                    // The list is compared in lower case on both sides, so "Sales" in the list
                    // keeps a stored "SALES". This query is deferred and is evaluated once for the
                    // trace and again by RemoveRange.
                    IQueryable<Passwords> psdel = model.Passwords.Where(
                        data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase) && !listDS.Contains(data.Alias_DDI.ToLower()));
                    
                    // trace the logins that will be deleted and those that will be set
                    if(bTraceLEO) {
                        // Trace names join the deletions with the entries that carry a password;
                        // Union drops duplicate names.
                        string[] names = psdel.Select(x=> 
                            string.Concat("UserLogin/Delete/",x.Alias_DDI)).Union(
                                dsLogins.Where(x=> (x.DSPassword != null)).Select(x => 
                                    string.Concat("UserLogin/Set/",x.Datasource))).ToArray();
                        // No event is sent when nothing will be deleted or set.
                        if (names.Length > 0) {
                            SendLeoSecureEvent(
                                System.DateTime.UtcNow,
                                SecureLeoXmlEvent.SecureAction.Update,
                                SecureLeoXmlEvent.SecureItemType.User,
                                user,
                                String.Join(";",names));
                        }
                    }
                    // Deletions are queued before the updates, but all of them reach the database
                    // only at the final SaveChanges.
                    if (psdel != null) model.Passwords.RemoveRange(psdel);
                    foreach (CnDDSLogin_wcf login in dsLogins.ToList())
                    {
                        // A null password means the entry is kept but not changed, so its login is
                        // not updated either.
                        if (login.DSPassword != null)
                        {
                            // Each entry is looked up again by datasource, ignoring case, to
                            // decide between update and insert, as in SetUserLoginDataSource.
                            Passwords pss = model.Passwords.Where(
                            data => data.CompanyID == companyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase) && data.Alias_DDI.Equals(login.Datasource, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                            if (pss == null)
                            {
                                pss = new Passwords();
                                pss.CompanyID = companyID;
                                pss.User_ID = user;
                                pss.Alias_DDI = login.Datasource;
                                model.Passwords.Add(pss);
                            }
                            pss.Login = login.DSLogin;
                            pss.SetPassword(login.DSPassword);
                        }
                    }
                    // A single SaveChanges commits the deletions, updates and inserts together.
                    model.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string errors = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO) {
                    SendLeoSecureEvent(
                        System.DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Update,
                        SecureLeoXmlEvent.SecureItemType.User,
                        user,
                        errors);
                }
                throw new FaultException(errors);
            }
        }

        /// <summary>
        /// Returns the group names for a Windows user by passing that user's token groups, when
        /// they can be read, to WindowsAuthentication.GetUserGroups.
        /// </summary>
        public string[] GetWindowsUserGroups(string company, string user)
        {
            Init();
            try
            {
                // Stays null whenever the Windows identity below cannot be built.
                System.Security.Principal.IdentityReferenceCollection irc = null;
                try
                {
                    // Building a WindowsIdentity from a name can throw, for example when the
                    // account cannot be resolved; the exception is swallowed so the lookup still
                    // proceeds with a null collection.
                    System.Security.Principal.WindowsIdentity wi = new System.Security.Principal.WindowsIdentity(user);
                    irc = wi.Groups;
                }
                catch (Exception) { }
                // The CnDBAI source and the possibly null group collection decide the result
                // inside GetUserGroups.
                return WindowsAuthentication.GetUserGroups(WindowsAuthenticationDS.CnDBAI, user, irc);
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Counts the company's users whose dwReserved1 has every bit of ZALVIRO_USER_CAL set.
        /// </summary>
        public int GetNumberOfDeclaredConnectUsers(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    return model.Users.Where(
                        data => data.CompanyID == companyID && (data.dwReserved1 & ZALVIRO_USER_CAL) == ZALVIRO_USER_CAL
                        ).Count();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns the IDs of the company's users that have no domain link row, comparing user IDs
        /// ignoring case.
        /// </summary>
        public string[] GetUsersNotInGroup(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities model = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(model, company);
                    IQueryable<string> stringsSharedTeam = from u in model.Users
                                                            where u.CompanyID == companyID && model.User_Domain_Links.Count(
                                                                udl => udl.CompanyID == companyID && u.User_ID.Equals(
                                                                    udl.User_ID, StringComparison.CurrentCultureIgnoreCase)) == 0
                                                            select u.User_ID;
                    List<string> strings = new List<string>();

                    // Enumerating the query runs it against the database; the results are copied
                    // into a list before the context is disposed, and an empty array is returned
                    // when every user has a link.
                    foreach (string s in stringsSharedTeam)
                        strings.Add(s);

                    return strings.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(
                    GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        #endregion
    }
}
