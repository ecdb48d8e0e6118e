/*
 * Reads and changes the groups stored as User_Domains rows, always scoped to one company. Each
 * method calls Init, opens its own CnDBAIEntities context and turns the company name into an id
 * with GetCompanyID before querying. Database failures are turned into a plain FaultException
 * whose text comes from GetInnerExceptionsMessage, so WCF callers receive a fault rather than the
 * raw exception. AddNewGroup and UpdateGroup also report to the LEO secure log through
 * SendLeoSecureEvent and SendLeoSecureError. UpdateGroup runs inside a database transaction,
 * because a rename rewrites the group name across several related tables and a failure must roll
 * all of them back.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using ZalviRo.Configuration;
using ZalviRo.Core;
using ZalviRo.Driver.WCF.OAuth2;
using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.Driver.WCF.Secure;
using ZalviRo.LEO;
using ZalviRo.Secure.UserManagement;
using ZalviRo.Security.Cryptography;
using NLog;
using System.Data.Entity;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService :
        IZalviRoLogManager,
        ILastExports,
        IOAuth2Module,
        IFileManager,
        IMenuBuilderManager,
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
        #region Group Commands

        /// <summary>
        /// Gets the active groups.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <returns></returns>
        public string[] GetActiveGroups(string company)
        {
            // Init runs before the try block, so an exception from it reaches the caller without
            // the FaultException wrapping below.
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyId = GetCompanyID(context, company);
                    // Only rows whose Actived is exactly true are kept, so a null Actived counts
                    // as inactive. Names come back sorted; for example, active groups "Sales" and
                    // "Admin" return as ["Admin", "Sales"].
                    return context.User_Domains.Where(data => data.CompanyID == companyId && data.Actived == true).OrderBy(data => data.User_Domain).Select(data => data.User_Domain).ToArray();
                }
            }
            catch (Exception ex)
            {
                // The method name and declaring type name are passed so the fault text says where
                // the failure happened.
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        public ZalviRoGroup_wcf GetGroup(string company, string groupName)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyId = GetCompanyID(context, company);
                    // The name match ignores case, so "sales" finds a group stored as "Sales".
                    // FirstOrDefault gives null when nothing matches.
                    User_Domains userDomain = context.User_Domains.Where(
                        data =>
                        data.CompanyID == companyId &&
                        (data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase))).FirstOrDefault();
                    if (userDomain != null)
                    {
                        // Supervisor and Actived are nullable, and .Value throws when either is
                        // null; that exception is caught below and returned as a fault.
                        return new ZalviRoGroup_wcf
                        {
                            GroupName = userDomain.User_Domain,
                            GroupCompany = company,
                            IsSuperAdmin = userDomain.Supervisor.Value,
                            IsActive = userDomain.Actived.Value,
                            GroupDescription = userDomain.Description
                        };
                    }
                    // This is thrown inside the try, so the catch below replaces it, and the
                    // caller gets the fault built there rather than this one with its
                    // GroupNotFound code.
                    throw new FaultException("Group not found!", new FaultCode("GroupNotFound"));
                }

            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Groups the exists.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        public bool GroupExists(string company, string groupName)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyId = GetCompanyID(context, company);
                    // Count() > 0 turns the number of case-insensitive name matches into a yes/no
                    // answer.
                    return (context.User_Domains.Where(data => data.CompanyID == companyId &&
                        (data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase))).Count()) > 0;
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Adds the new group.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="bActive">if set to <c>true</c> [b active].</param>
        /// <param name="bAdmin">if set to <c>true</c> [b admin].</param>
        public void AddNewGroup(string company, string groupName, bool bActive, bool bAdmin, string description)
        {
            Init();

            // Raise secure event regarding the group create action
            if (bTraceLEO)
            {
                // The create event is sent before the insert is tried, so it is logged even when
                // the insert later fails. A failure then also sends a matching error from the
                // catch block. "SuperAdmin" is attached only for admin groups.
                SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Group, groupName, (bAdmin ? "SuperAdmin" : null));
            }

            try
            {

                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // The duplicate check is case-insensitive, so adding "SALES" fails while
                    // "Sales" exists in the same company.
                    int companyId = GetCompanyID(context, company);
                    User_Domains userDomain = context.User_Domains.Where(
                        data =>
                        data.CompanyID == companyId &&
                        (data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase))).FirstOrDefault();
                    // An empty description is stored as null, so "" and null end up as the same
                    // stored value.
                    if (description == "") { description = null; }
                    // The else branch throws the GroupAlreadyExists fault, which the catch below
                    // logs and wraps again like any other failure.
                    if (userDomain == null)
                    {
                        userDomain = new User_Domains();
                        userDomain.User_Domain = groupName;
                        userDomain.CompanyID = companyId;
                        userDomain.Actived = bActive;
                        userDomain.Supervisor = bAdmin;
                        userDomain.Description = description;
                        // The reserved columns are always written as 0 or null for new groups.
                        userDomain.dwReserved1 = 0;
                        userDomain.dwReserved2 = 0;
                        userDomain.szReserved1 = null;
                        userDomain.szReserved2 = null;

                        context.User_Domains.Add(userDomain);
                        // Add only stages the new row; SaveChanges writes it to the database.
                        context.SaveChanges();
                    }
                    else
                    {
                        // Group exists, throw error
                        throw new FaultException("A group with the same name already exists!", new FaultCode("GroupAlreadyExists"));
                    }
                }
            }
            catch (Exception ex)
            {
                // One message is built and used twice, in the LEO error and in the fault, so both
                // carry the same text.
                string errorMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Group, groupName, errorMsg, null);
                }
                throw new FaultException(errorMsg);
            }
        }

        /// <summary>
        /// Updates the group.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupname">The groupname.</param>
        /// <param name="zalviroGroup">The ZALVIRO group.</param>
        public void UpdateGroup(string company, string groupname, ZalviRoGroup_wcf zalviroGroup)
        {
            Init();
            // The context is opened outside the try so the transaction and its rollback in the
            // catch block share it.
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                // Both SaveChanges calls below run in this one transaction. A rename therefore
                // updates the group row and all its references together or not at all.
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        int companyId = GetCompanyID(context, company);
                        CheckGroupExists(context, companyId, groupname);
                        // A new name only has to be free when the name is actually changing. The
                        // conflict search ignores case, like the other name lookups.
                        if (groupname != zalviroGroup.GroupName)
                        {
                            // Group name being changed, must check for conflict
                            User_Domains otherGroup = context.User_Domains.Where(
                                data =>
                                data.CompanyID == companyId &&
                                (data.User_Domain.Equals(zalviroGroup.GroupName, StringComparison.CurrentCultureIgnoreCase))).FirstOrDefault();
                            if (otherGroup != null) throw new FaultException("Another group with the same name already exists!", new FaultCode("GroupAlreadyExists"));
                        }
                        // This lookup compares names with plain ==, while the other lookups use
                        // the case-ignoring Equals.
                        User_Domains userDomain = context.User_Domains.Where(
                            data =>
                            data.CompanyID == companyId &&
                            (data.User_Domain == groupname)).FirstOrDefault();
                        // The empty-to-null step happens before the comparison below, so changing
                        // a null description to "" is not reported as a change.
                        if (zalviroGroup.GroupDescription == "") { zalviroGroup.GroupDescription = null; }
                        if (userDomain != null)
                        {
                            // The update event names each changed field, joined with ";". For
                            // example, a rename together with deactivation sends
                            // "GroupName;Actived". If nothing differs, no event is sent. The event
                            // goes out before any save.
                            if (bTraceLEO)
                            {
                                // Log entry for secure update
                                List<String> list = new List<string>();
                                if (groupname != zalviroGroup.GroupName)
                                {
                                    list.Add("GroupName");
                                }
                                if (userDomain.Description != zalviroGroup.GroupDescription)
                                {
                                    list.Add("Description");
                                }
                                if (userDomain.Actived != zalviroGroup.IsActive)
                                {
                                    list.Add("Actived");
                                }
                                if (userDomain.Supervisor != zalviroGroup.IsSuperAdmin)
                                {
                                    list.Add("SuperAdmin");
                                }
                                if (list.Count > 0)
                                {
                                    SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupname, String.Join(";", list));
                                }
                            }

                            // The name is not assigned here. Description and flags are saved
                            // first, and the rename is handled separately below.
                            userDomain.Description = zalviroGroup.GroupDescription;
                            userDomain.Actived = zalviroGroup.IsActive;
                            userDomain.Supervisor = zalviroGroup.IsSuperAdmin;

                            context.SaveChanges();

                            // For a rename, UpdatePrimaryKeyValue receives the bracketed table and
                            // column names with the old and new names. Then every dependent row in
                            // the same company that holds the old name is changed in memory.
                            if (groupname != zalviroGroup.GroupName)
                            {
                                // group name changed; update references
                                string tableName = "[User Domains]";
                                string fieldName = "[User Domain]";
                                UpdatePrimaryKeyValue(context, tableName, fieldName, groupname, zalviroGroup.GroupName);

                                // Data_Domain_Paths rows carry the group name, so they are moved
                                // to the new name to keep the group's data access paths.
                                var dataDomainPaths = context.Data_Domain_Paths.Where(
                                    data =>
                                    data.CompanyID == companyId &&
                                    (data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)));
                                foreach (Data_Domain_Paths ddp in dataDomainPaths)
                                {
                                    ddp.User_Domain = zalviroGroup.GroupName;
                                }

                                // User_Domain_Links rows are moved to the new name so the users
                                // already linked stay in the renamed group.
                                var userDomainLinks = context.User_Domain_Links.Where(
                                    data =>
                                    data.CompanyID == companyId &&
                                    (data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)));
                                foreach (User_Domain_Links udl in userDomainLinks)
                                {
                                    udl.User_Domain = zalviroGroup.GroupName;
                                }

                                // Menu_Links rows carry the group name and are moved to the new
                                // name as well.
                                var menuLinks = context.Menu_Links.Where(
                                    data =>
                                    data.CompanyID == companyId &&
                                    (data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)));
                                foreach (Menu_Links ml in menuLinks)
                                {
                                    ml.User_Domain = zalviroGroup.GroupName;
                                }

                                // ModParamValue rows carry the group name and are moved to the new
                                // name as well.
                                var modParamValues = context.ModParamValue.Where(
                                    data =>
                                    data.CompanyID == companyId &&
                                    (data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)));
                                foreach (ModParamValue mpv in modParamValues)
                                {
                                    mpv.User_Domain = zalviroGroup.GroupName;
                                }

                                // UserDomainRights names its column UserDomain, not User_Domain,
                                // but it is moved to the new name in the same way.
                                var userDomainRights = context.UserDomainRights.Where(
                                    data =>
                                    data.CompanyID == companyId &&
                                    (data.UserDomain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)));
                                foreach (UserDomainRights udr in userDomainRights)
                                {
                                    udr.UserDomain = zalviroGroup.GroupName;
                                }
                                // This second SaveChanges writes all the dependent row changes
                                // inside the same transaction.
                                context.SaveChanges();
                            }
                        }
                        else
                        {
                            // group not found; throw error
                            throw new FaultException("Group not found!", new FaultCode("GroupNotFound"));
                        }
                        // Commit is reached only when no step threw; otherwise the catch below
                        // rolls back both saves.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // The rollback undoes any rows already saved in this call, including the
                        // description and flag changes from the first SaveChanges.
                        transaction.Rollback();
                        // This message is built with the type name and null and is used only for
                        // the LEO error; the fault thrown below builds its own message.
                        string errorMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, null);
                        // Unlike AddNewGroup, this error is sent whether or not bTraceLEO is set.
                        SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupname, errorMsg, null);
                        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Gets a list of user domains (groups) that do not have any
        /// associated data access paths
        /// </summary>
        /// <param name="company">Company</param>
        /// <returns>
        /// String array containing list of all user domains (groups) that do not have a single
        /// data access path
        /// </returns>
        public string[] GetGroupsWithNoDataAccess(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // The company id is resolved before the query is built, so an unknown company
                    // fails here, before the query runs.
                    int companyId = GetCompanyID(context, company);

                    // A group is listed when no Data_Domain_Paths row of its company carries its name, compared
                    // ignoring case. The query is run by the loop below.
                    IQueryable<string> groupsWithNoDataAccess =
                        from d in context.User_Domains
                        where d.CompanyID == companyId && context.Data_Domain_Paths
                            .Where(ddp => ddp.CompanyID == d.CompanyID && d.User_Domain.Equals(ddp.User_Domain, StringComparison.CurrentCultureIgnoreCase))
                            .Count() == 0
                        select d.User_Domain;

                    // The loop copies the query results into a list before the context is
                    // disposed, so the returned array does not depend on the closed context.
                    List<string> result = new List<string>();

                    foreach (var groupWithNoDataAccess in groupsWithNoDataAccess)
                    {
                        result.Add(groupWithNoDataAccess);
                    }

                    // There is no OrderBy, so the names come back in whatever order the database
                    // returns them, unlike GetActiveGroups.
                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Gets a list of user domains (groups) that are not associated to any user
        /// </summary>
        /// <param name="company">Company</param>
        /// <returns>
        /// String array containing list od all user domains (groups) that are not associated to
        /// any user
        /// </returns>
        public string[] GetGroupsWithNoUser(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // The same pattern as GetGroupsWithNoDataAccess is used here, with user links
                    // in place of data paths.
                    int companyId = GetCompanyID(context, company);

                    // A group is listed when no User_Domain_Links row of its company carries its name, compared
                    // ignoring case.
                    IQueryable<string> groupsWithNoUser =
                        from d in context.User_Domains
                        where d.CompanyID == companyId && context.User_Domain_Links
                            .Where(udl => udl.CompanyID == d.CompanyID && d.User_Domain.Equals(udl.User_Domain, StringComparison.CurrentCultureIgnoreCase))
                            .Count() == 0
                        select d.User_Domain;

                    // Results are copied into a list while the context is still open, and they are
                    // not sorted.
                    List<string> result = new List<string>();

                    foreach (var groupWithNoUserResult in groupsWithNoUser)
                    {
                        result.Add(groupWithNoUserResult);
                    }

                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Gets a list of all DDI aliases that the provided set of groups can access
        /// </summary>
        /// <param name="company">Company</param>
        /// <param name="groups">Groups</param>
        /// <returns>
        /// String array containing the list of all distinct DDI aliases that the provided
        /// set of groups can access
        /// </returns>
        public string[] GetGroupsAliases(string company, string[] groups)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // Only groups of this company are joined, so aliases from another company's
                    // groups with the same names are never returned.
                    int companyId = GetCompanyID(context, company);

                    // Each group is joined to its data paths by company and exact name. Only
                    // groups named in the groups array are kept, and one alias is produced for
                    // each matching path. An empty groups array produces no rows.
                    IQueryable<string> aliasesResult =
                        from userDomain in context.User_Domains
                        from dataDomainPath in context.Data_Domain_Paths
                        where userDomain.CompanyID == dataDomainPath.CompanyID &&
                            userDomain.User_Domain == dataDomainPath.User_Domain &&
                            groups.Contains(userDomain.User_Domain) &&
                            userDomain.CompanyID == companyId
                        select dataDomainPath.Alias_DDI;

                    List<string> result = new List<string>();

                    // Distinct removes aliases shared by several groups. For example, if "Sales"
                    // has aliases A and B and "HR" has B, the result is A and B once each.
                    foreach (var aliasResult in aliasesResult.Distinct<string>())
                    {
                        result.Add(aliasResult);
                    }

                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Any failure in building or running the query comes back as a fault, with the
                // method and type named in its text.
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        #endregion
    }
}
