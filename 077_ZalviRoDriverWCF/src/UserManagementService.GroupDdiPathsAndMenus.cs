/*
 * Manages a group's database rows for one company: deleting a group together with its dependent
 * rows, adding, listing, removing and replacing the group's DDI path links, and reading and
 * replacing its menu links. Every public method calls Init() first, opens its own CnDBAIEntities
 * context, and turns the company name into an ID with GetCompanyID before querying. When bTraceLEO
 * is set, the methods that change data send a security event before the work and a security error
 * if it fails. Any exception becomes a FaultException carrying the text built by
 * GetInnerExceptionsMessage. The two Set methods delete and re-insert a group's links inside one
 * database transaction.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices;
using System.Runtime.InteropServices; // for access to DLL
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Xml.Serialization; // for serializing
using ZalviRo.DataFormat;
using ZalviRo.RENRINO.Project;

using ZalviRo.Security;
using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Driver.WCF.OAuth2;
using ZalviRo.Secure;
using ZalviRo.Driver.WCF.MenuBuilder;
using System.Text.RegularExpressions;
using ZalviRo.OAuth2.Dto;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager, ILastExports, IOAuth2Module, IFileManager, IMenuBuilderManager,
                                        IHomePage,         // Homeages on Aris Launchpad
                                        IRSSFeeds,         // RSS Feed Management
                                        ISecure,
                                        ICompanies, 
                                        IUsers,
                                        IProperties,
                                        IUsersGroups,
                                        IMenus,
                                        IGroups,
                                        IDDIs,
                                        IRights
                                        
    {
        /// <summary>
        /// Returns true when a group with this name exists in the company and was deleted, and
        /// false when no such group is found. The name filters ask for a case-insensitive match, so
        /// "Sales" and "sales" select the same rows.
        /// </summary>
        public bool RemoveGroup(string company, string groupName)
        {
            Init();

            // The Delete event is sent before the lookup, so it is logged even when the group does
            // not exist or the delete fails. On failure, a separate error event follows from the
            // catch block.
            if (bTraceLEO)
            {
                SendLeoSecureEvent(
                    DateTime.UtcNow,
                    SecureLeoXmlEvent.SecureAction.Delete,
                    SecureLeoXmlEvent.SecureItemType.Group,
                    groupName,
                    null);
            }

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // Every query below also filters by this ID, so a group with the same name in
                    // another company is never touched.
                    int companyID = this.GetCompanyID(context, company);
                    var groupNameT = groupName;

                    // FirstOrDefault yields null when nothing matches. In that case the if block
                    // is skipped, SaveChanges is never called, and the method returns false.
                    User_Domains group = context.User_Domains.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupNameT, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (group != null)
                    {
                        // RFE 18589
                        // Remove the group from Data_Domain_Paths table before the group from User_Domains to preserve referential integrity.
                        var dataRepositoryPathsForGroup = context.Data_Domain_Paths.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupNameT, StringComparison.CurrentCultureIgnoreCase));
                        // RemoveRange only marks rows as deleted in the context. Nothing reaches
                        // the database until the single SaveChanges below, which writes these rows
                        // and the group deletion together.
                        context.Data_Domain_Paths.RemoveRange(dataRepositoryPathsForGroup);

                        // Remove the group from User_Domain_Links table before the group from User_Domains to preserve referential integrity.
                        var userDomainLinksForGroup = context.User_Domain_Links.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupNameT, StringComparison.CurrentCultureIgnoreCase));
                        context.User_Domain_Links.RemoveRange(userDomainLinksForGroup);

                        // Remove the menus associated with this group before removing the group
                        var menuLinks = context.Menu_Links.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupNameT, StringComparison.CurrentCultureIgnoreCase));
                        context.Menu_Links.RemoveRange(menuLinks);

                        // Remove the user groups from the ModParamValue table before the group from User_Domains to preserve referential integrity.
                        var userModParamForGroup = context.ModParamValue.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupNameT, StringComparison.CurrentCultureIgnoreCase));            
                        context.ModParamValue.RemoveRange(userModParamForGroup);

                        // Remove the user domain rights from the UserDomainRights table before the group from User_Domains to preserve referential integrity.
                        var userDomainRightsForGroup = context.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain.Equals(groupNameT, StringComparison.CurrentCultureIgnoreCase));
                        context.UserDomainRights.RemoveRange(userDomainRightsForGroup);

                        // Remove the group
                        context.User_Domains.Remove(group);

                        // If this save throws, control goes to the catch block, and the caller
                        // gets a fault instead of true.
                        context.SaveChanges();

                        return true;
                    }
                }

                // Also reached when the group lookup returned null.
                return false;
            }
            catch (Exception exc)
            {
                // The method and class names come from reflection, so the message identifies where
                // the failure happened without any hard-coded text.
                string innerException = GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(
                        DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Delete,
                        SecureLeoXmlEvent.SecureItemType.Group,
                        groupName,
                        innerException,
                        null); // No details
                }

                // Only the message text crosses to the WCF client. The original exception type and
                // stack trace are not sent.
                throw new FaultException(innerException);
            }
        }

        /// <summary>
        /// Inserts one row that links the alias and path to the group. This method does not look
        /// for an existing identical row first.
        /// </summary>
        public void AddDDIPathToGroup(string company, string groupName, string DDIAlias, string DDIPath)
        {
            Init();

            if (bTraceLEO)
            {
                SendLeoSecureEvent(
                    DateTime.UtcNow,
                    SecureLeoXmlEvent.SecureAction.Update,
                    SecureLeoXmlEvent.SecureItemType.Group,
                    groupName,
                    "DDI Path/Add/" + DDIAlias);
            }

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = this.GetCompanyID(context, company);

                    // Runs before the row is built. The group name is then stored exactly as the
                    // caller passed it, not as it is spelled in User_Domains.
                    this.CheckGroupExists(context, companyID, groupName);

                    Data_Domain_Paths ddiPath = new Data_Domain_Paths();

                    ddiPath.CompanyID = companyID;
                    ddiPath.User_Domain = groupName;
                    ddiPath.Alias_DDI = DDIAlias;
                    ddiPath.Path_DDI = DDIPath;
                    // The reserved columns are set to 0 on every insert, the same as in
                    // SetGroupDDIPaths.
                    ddiPath.dwReserved1 = 0;
                    ddiPath.dwReserved2 = 0;

                    context.Data_Domain_Paths.Add(ddiPath);
                    context.SaveChanges();
                }
            }
            catch (Exception exc)
            {
                string innerException = GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(
                        DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Update,
                        SecureLeoXmlEvent.SecureItemType.Group,
                        groupName,
                        innerException,
                        "DDI Path/Add");
                }

                throw new FaultException(innerException);
            }
        }

        /// <summary>
        /// Returns the group's links sorted by alias. There is no CheckGroupExists call here, so an
        /// unknown group gives an empty array rather than a fault.
        /// </summary>
        public CnDDDIPath_wcf[] GetGroupDDIPaths(string company, string groupName)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = this.GetCompanyID(context, company);

                    var allPaths = context.Data_Domain_Paths.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase));

                    // The sort is part of the query, so the rows arrive from the database already
                    // in alias order.
                    var orderedPaths = allPaths.OrderBy(data => data.Alias_DDI);

                    List<CnDDDIPath_wcf> pathsWCF = new List<CnDDDIPath_wcf>();

                    // Loop thru the DDIs and create the corresponding wcf classes
                    foreach (var ddiPath in orderedPaths)
                    {
                        CnDDDIPath_wcf pathWCF;

                        pathWCF = new CnDDDIPath_wcf();
                        // Company echoes the caller's string. GroupName on the next line is read
                        // from the stored row, so its casing can differ from the argument.
                        pathWCF.Company = company;
                        pathWCF.GroupName = ddiPath.User_Domain;
                        pathWCF.DDIAlias = ddiPath.Alias_DDI;
                        pathWCF.DDIPath = ddiPath.Path_DDI;

                        pathsWCF.Add(pathWCF);
                    }

                    return pathsWCF.ToArray();
                }
            }
            catch (Exception exc)
            {
                throw new FaultException(GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns the links of every group in the company. When bIncludeInternalDDIs is false,
        /// aliases found in _arr_internal_ddis are left out.
        /// </summary>
        public CnDDDIPath_wcf[] GetAllGroupDDIPathLnks(string company, bool bIncludeInternalDDIs)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = this.GetCompanyID(context, company);

                    var allPaths = context.Data_Domain_Paths.Where(data => data.CompanyID == companyID);

                    List<CnDDDIPath_wcf> pathsWCF = new List<CnDDDIPath_wcf>();

                    // Loop thru the DDIs and create the corresponding wcf classes
                    foreach (var ddiPathLnk in allPaths)
                    {
                        // if we don't want internal DDIs and this alias is an internal DDI we'll skip it
                        if (!bIncludeInternalDDIs && _arr_internal_ddis.Any(x => x == ddiPathLnk.Alias_DDI))
                            continue;

                        // Each skipped row still comes from the database. The internal-alias
                        // filter runs in memory, one row at a time.
                        CnDDDIPath_wcf pathWCF;

                        pathWCF = new CnDDDIPath_wcf();
                        pathWCF.Company = company;
                        pathWCF.GroupName = ddiPathLnk.User_Domain;
                        pathWCF.DDIAlias = ddiPathLnk.Alias_DDI;
                        pathWCF.DDIPath = ddiPathLnk.Path_DDI;

                        pathsWCF.Add(pathWCF);
                    }

                    // Sort by Path_DDI (path), then Alias_DDI (alias) and return as an array
                    return pathsWCF.OrderBy(x => x.DDIAlias).OrderBy(x => x.DDIPath).ToArray();
                }
            }
            catch (Exception exc)
            {
                throw new FaultException(GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Deletes at most one link matching the group, alias and path, and returns false when none
        /// matches. The group and path filters ask for a case-insensitive match, while the alias
        /// uses plain equality.
        /// </summary>
        public bool RemoveDDIPathFromGroup(string company, string groupName, string DDIAlias, string DDIPath)
        {
            Init();

            if (bTraceLEO)
            {
                SendLeoSecureEvent(
                    DateTime.UtcNow,
                    SecureLeoXmlEvent.SecureAction.Update,
                    SecureLeoXmlEvent.SecureItemType.Group,
                    groupName,
                    "DDIPath/Delete/" + DDIAlias);
            }

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = this.GetCompanyID(context, company);

                    this.CheckGroupExists(context, companyID, groupName);

                    // If duplicate rows match, only the first is removed by each call.
                    var ddiPath = context.Data_Domain_Paths.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase) && data.Alias_DDI == DDIAlias && data.Path_DDI.Equals(DDIPath, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (ddiPath != null)
                    {
                        context.Data_Domain_Paths.Remove(ddiPath);
                        context.SaveChanges();

                        return true;
                    }
                }

                return false;
            }
            catch (Exception exc)
            {
                string innerException = GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(
                        DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Update,
                        SecureLeoXmlEvent.SecureItemType.Group,
                         groupName,
                         innerException,
                         "DDI Path/Delete");
                }

                throw new FaultException(innerException);
            }
        }

        /// <summary>
        /// Replaces the whole set of links for the group with ddiPaths. An empty array leaves the
        /// group with no links.
        /// </summary>
        public void SetGroupDDIPaths(string company, string groupName, CnDDDIPath_wcf[] ddiPaths)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                using (var transaction = context.Database.BeginTransaction())
                {
                    int companyID = this.GetCompanyID(context, company);

                    this.CheckGroupExists(context, companyID, groupName);

                    // This is a deferred query. The logging block and RemoveRange each enumerate
                    // it, and each enumeration reads the current rows again.
                    var ddiPathsLnks = context.Data_Domain_Paths.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase));

                    // RFE 28027 Login Log - Log Menu DDIs Changes
                    // When security logging is on we'll go thru the ddi paths logging the deletes,
                    // additions, and updates prior to committing the changes. 
                    if (bTraceLEO)
                    {
                        // ddis to delete
                        var ddiAliasesOld = ddiPathsLnks.Select(x => x.Alias_DDI).Distinct();
                        // The aliases on each side are compared to classify changes. An alias only
                        // in the old rows is a delete, and an alias only in ddiPaths is an add.
                        var ddiAliasesNew = ddiPaths.Select(x => x.DDIAlias).Distinct();

                        var delDDIAlias = ddiAliasesOld.Except(ddiAliasesNew);
                        var addDDIAlias = ddiAliasesNew.Except(ddiAliasesOld);

                        // ddis added
                        var newDDIPaths = ddiPaths.Where(x => !addDDIAlias.Contains(x.DDIAlias)).Select(x => x.DDIAlias + "/" + x.DDIPath);

                        // ddiPaths changed
                        var oldDDIPaths = ddiPathsLnks.Where(x => !delDDIAlias.Contains(x.Alias_DDI)).Select(x => x.Alias_DDI + "/" + x.Path_DDI);
                        // Aliases present on both sides are compared as "alias/path" strings. Any
                        // string found on only one side marks that alias as updated, and the alias
                        // is recovered as the text before the first '/'. Example: old rows A/p1
                        // and B/p2, new rows A/p9 and C/p3. This gives delete B and add C. The
                        // strings A/p9 and A/p1 then differ, so A is also marked as updated.
                        var updDDIAlias = newDDIPaths.Except(oldDDIPaths).Union(oldDDIPaths.Except(newDDIPaths)).Select(x => x.Split('/')[0]).Distinct();

                        // For the example above, the joined detail is
                        // DDIPath/Delete/B;DDIPath/Add/C;DDIPath/Update/A.
                        var details = delDDIAlias.Select(x => "DDIPath/Delete/" + x).Union(
                                              addDDIAlias.Select(x => "DDIPath/Add/" + x)).Union(
                                              updDDIAlias.Select(x => "DDIPath/Update/" + x)).ToArray();

                        // When old and new match exactly, no event is sent, but the rows are still
                        // deleted and inserted again below.
                        if (details.Length > 0)
                        {
                            SendLeoSecureEvent(
                                DateTime.UtcNow,
                                SecureLeoXmlEvent.SecureAction.Update,
                                SecureLeoXmlEvent.SecureItemType.Group,
                                groupName,
                                string.Join(";", details));
                        }
                    }
                    // RFE 28027 End

                    if (ddiPathsLnks != null)
                    {
                        context.Data_Domain_Paths.RemoveRange(ddiPathsLnks);
                    }

                    // This save removes the old links inside the transaction. If adding the new
                    // links then fails, nothing is committed and the previous paths remain.
                    context.SaveChanges();

                    // Add each of the new links
                    foreach (CnDDDIPath_wcf ddiPath_wcf in ddiPaths)
                    {
                        // Each entry is inserted as given. Duplicate entries in ddiPaths are not
                        // merged, and the caller's groupName is stored as written.
                        Data_Domain_Paths ddiPath = new Data_Domain_Paths();
                        ddiPath.CompanyID = companyID;
                        ddiPath.User_Domain = groupName;
                        ddiPath.Alias_DDI = ddiPath_wcf.DDIAlias;
                        ddiPath.Path_DDI = ddiPath_wcf.DDIPath;
                        ddiPath.dwReserved1 = 0;
                        ddiPath.dwReserved2 = 0;

                        context.Data_Domain_Paths.Add(ddiPath);
                    }

                    context.SaveChanges();
                    // Commit runs only after the second save succeeds. An exception before this
                    // point skips Commit, and disposing the transaction without committing undoes
                    // the earlier delete.
                    transaction.Commit();
                }
            }
            catch (Exception exc)
            {
                // The error is reported after the using blocks have been left, so by then the
                // transaction has already been disposed without commit.
                string innerException = GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(
                        DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Update,
                        SecureLeoXmlEvent.SecureItemType.Group,
                        groupName,
                        innerException,
                        "DDIPath");
                }

                throw new FaultException(innerException);
            }
        }

        //--------------------------------
        // Menu functions (what menus does this user have access to)
        //--------------------------------
        public string[] GetGroupMenus(string company, string groupName)
        {
            // Returns the aliases of the menus linked to the group, sorted alphabetically. A group
            // without links gives an empty array.
            int companyID;

            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    companyID = this.GetCompanyID(context, company);

                    // Only the MenuIDs are selected. Each ID is turned into an alias by a separate
                    // GetMenuAlias call on the same context inside the loop.
                    var menuLnks = context.Menu_Links.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)).Select(data => data.MenuID);

                    List<string> menus = new List<string>();

                    // Loop thru the menuLnks
                    foreach (var menuLnk in menuLnks)
                    {
                        menus.Add(this.GetMenuAlias(context, companyID, menuLnk));
                    }

                    // The sort runs in memory on the aliases, not on the MenuIDs stored in the
                    // table.
                    return menus.OrderBy(m => m).ToArray();
                }
            }
            catch (Exception exc)
            {
                throw new FaultException(GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns the names of the groups linked to one menu. A menuID with no links gives an
        /// empty array, and duplicate link rows give repeated names.
        /// </summary>
        public string[] GetMenuGroups(string company, int menuID)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = this.GetCompanyID(context, company);

                    // The sort by group name happens in the query. The loop below only copies the
                    // already-ordered names into a list.
                    var menuLnks = context.Menu_Links.Where(data => data.CompanyID == companyID && data.MenuID == menuID).OrderBy(data => data.User_Domain).Select(data => data.User_Domain);

                    List<string> menuGroups = new List<string>();

                    // Loop thru the menu links and collect the group names
                    foreach (var menuLnk in menuLnks)
                    {
                        menuGroups.Add(menuLnk);
                    }

                    return menuGroups.ToArray();
                }
            }
            catch (Exception exc)
            {
                throw new FaultException(GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// get all lnks so that we can add custom groups based on menu access
        /// </summary>
        /// <param name="company"></param>
        /// <returns></returns>
        public ZalviRoGroupMenuLnk_wcf[] GetAllGroupMenuLnks(string company)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // Check if this company exists
                    int companyID = this.GetCompanyID(context, company);

                    // This is an inner join on MenuID alone, so links whose MenuID has no row in
                    // Menus are dropped. A link appears once for each Menus row that has its
                    // MenuID. The rows are ordered by menu description, but the description is not
                    // copied to the result.
                    var groups = (from data in context.Menu_Links
                                  join data2 in context.Menus on data.MenuID equals data2.MenuID
                                  where data.CompanyID == companyID
                                  orderby data2.Description
                                  select data);

                    List<ZalviRoGroupMenuLnk_wcf> groupMenuLnksWCF = new List<ZalviRoGroupMenuLnk_wcf>();

                    // Loop thru the groups
                    foreach (var group in groups)
                    {
                        ZalviRoGroupMenuLnk_wcf groupLnkWCF;

                        // Setup the wcf object with all of the information
                        groupLnkWCF = new ZalviRoGroupMenuLnk_wcf();
                        // Company echoes the caller's string. GroupName and MenuID come from the
                        // stored link row.
                        groupLnkWCF.Company = company;
                        groupLnkWCF.GroupName = group.User_Domain;
                        groupLnkWCF.MenuID = group.MenuID;

                        groupMenuLnksWCF.Add(groupLnkWCF);
                    }

                    return groupMenuLnksWCF.ToArray();
                }
            }
            catch (Exception exc)
            {
                throw new FaultException(GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Replaces the group's menu links with the menus named in menus, which are aliases
        /// resolved to IDs through GetMenuID. The transaction keeps the delete and the inserts
        /// together.
        /// </summary>
        public void SetGroupMenus(string company, string groupName, string[] menus)
        {
            int companyID;

            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                using (var transaction = context.Database.BeginTransaction())
                {
                    companyID = this.GetCompanyID(context, company);
                    this.CheckGroupExists(context, companyID, groupName);

                    var menusLnks = context.Menu_Links.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase));

                    // RFE 28027 Login Log - Log Menu Changes
                    // When security logging is on we'll go thru the menus logging the deletes,
                    // additions, and updates prior to committing the changes. 
                    if (bTraceLEO)
                    {
                        // ToArray runs the ID query at once. The Select after it is lazy, so
                        // GetMenuAlias runs again each time origMenus is enumerated, once for each
                        // Except below.
                        var origMenus = menusLnks.Select(x => x.MenuID).ToArray().Select(x => GetMenuAlias(context, companyID, x));
                        // Except uses the default string comparison, so aliases differing only in
                        // case count as changes. Example: old Sales and Admin, new Admin and
                        // Reports. This gives Menu/Delete/Sales;Menu/Add/Reports. Menus have no
                        // paths, so there is no update category here.
                        var delMenus = origMenus.Except(menus);
                        var addMenus = menus.Except(origMenus);
                        var changedMenus = delMenus.Select(x => "Menu/Delete/" + x).Union(
                                           addMenus.Select(x => "Menu/Add/" + x)).ToArray();

                        // As with DDI paths, an unchanged list sends no event, but the links are
                        // still rewritten.
                        if (changedMenus.Length > 0)
                        {
                            SendLeoSecureEvent(
                                DateTime.UtcNow,
                                SecureLeoXmlEvent.SecureAction.Update,
                                SecureLeoXmlEvent.SecureItemType.Group,
                                groupName,
                                string.Join(";", changedMenus));
                        }
                    }
                    // RFE 28027 End

                    if (menusLnks != null)
                    {
                        context.Menu_Links.RemoveRange(menusLnks);
                    }

                    // This save removes the old menu links inside the transaction. If resolving or
                    // adding the new menus then fails, nothing is committed and the old links remain.
                    context.SaveChanges();

                    // Add each of the new links
                    foreach (string menu in menus)
                    {
                        Menu_Links menuLnk = new Menu_Links();
                        menuLnk.CompanyID = companyID;
                        menuLnk.User_Domain = groupName;
                        // The alias is resolved inside the transaction. If GetMenuID throws,
                        // Commit is never reached, and the links deleted earlier in this
                        // transaction are not committed.
                        menuLnk.MenuID = GetMenuID(context, companyID, menu);

                        context.Menu_Links.Add(menuLnk);
                    }

                    context.SaveChanges();
                    // Committing here makes the delete and the new links permanent together.
                    transaction.Commit();
                }
            }
            catch (Exception exc)
            {
                // The logged error detail is only "Menu". The aliases involved appear only in the
                // exception text.
                string innerException = GetInnerExceptionsMessage(exc, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(
                        DateTime.UtcNow,
                        SecureLeoXmlEvent.SecureAction.Update,
                        SecureLeoXmlEvent.SecureItemType.Group,
                        groupName,
                        innerException,
                        "Menu");
                }

                throw new FaultException(innerException);
            }
        }
    }
}
