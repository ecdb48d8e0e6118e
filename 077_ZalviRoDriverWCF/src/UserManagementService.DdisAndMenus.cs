/*
 * Implements the service's DDI and menu operations against the CnDBAIEntities database, always
 * scoped to one company whose ID comes from GetCompanyID. Every public method calls Init first and
 * then opens its own short-lived context, so no entity or context is shared between calls. DDI
 * rows are keyed by company and alias, and their dependent Passwords and Data_Domain_Paths rows
 * carry the same alias, so renames and deletes touch all three tables. Menus are linked to groups
 * through Menu_Links rows, which drive the per-group lookups and are deleted along with their
 * menu. Most failures are rethrown as a FaultException whose text comes from
 * GetInnerExceptionsMessage, and the menu add, remove and update operations also report to the LEO
 * trace when bTraceLEO is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Data;
using System.Data.Entity;
using System.IO;

using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.Driver.WCF.OAuth2;

namespace ZalviRo.Driver.WCF
{
public partial class UserManagementService : IZalviRoLogManager, ILastExports, IOAuth2Module, IFileManager, IMenuBuilderManager, IHomePage, IRSSFeeds, ISecure, IRights, IDDIs, IMenus, IProperties, ICompanies, IGroups, IUsers, IUsersGroups
{
#region IDDIs Members
    /// <summary>
    /// Creates a DDI for the company only when no row with the same alias exists there; all
    /// settings come from the arguments, and the reserved columns are reset or reused for flags.
    /// </summary>
    public void AddNewDDI(string company, string ddiAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);

                // The duplicate check compares aliases with CurrentCultureIgnoreCase, so "Main"
                // and "MAIN" count as the same DDI.
                DDI d = context.DDI.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(ddiAlias, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                // When a match is found, the else branch throws a DDIAlreadyExists fault, but the
                // catch below rewraps it, so the caller gets a FaultException built from
                // GetInnerExceptionsMessage instead of that fault code.
                if (d == null)
                {
                    d = new DDI();
                    d.CompanyID = companyID;
                    d.Alias_DDI = ddiAlias;
                    d.AllowDA = allowDA;
                    d.Locked = locked;
                    d.NbMaxSilmultaneousUser = nbMaxUser;
                    d.UserID = userID;
                    // The password is stored through SetPwd, not assigned directly; GetDDI reads
                    // it back with GetPwd, so both sides must stay paired.
                    d.SetPwd(pwd);
                    d.UseUniqueIDPwd = useUniqueIDPwd;
                    // dwReserved1 holds the PreventUsrChgID flag as 1 or 0; GetDDI treats only the
                    // value 1 as true.
                    d.dwReserved1 = (preventUsrChgID ? 1 : 0); // PreventUsrChgID
                    d.AlwaysUseDDP = alwaysUseDDP;
                    d.ddiid = ddiid;
                    d.SecuredConfiguration = isSecured;
                    d.RunInServerProcess = runInServerProcess;
                    d.UseWindowsProcess = useWindowsProcess;
                    // The remaining reserved columns are set to fixed empty values so a new row
                    // never starts with leftover data.
                    d.dwReserved2 = 0;
                    d.szReserved1 = null;
                    d.szReserved2 = null;

                    context.DDI.Add(d);
                    context.SaveChanges();
                }
                else
                    throw new FaultException("A DDI with the same alias already exists!", new FaultCode("DDIAlreadyExists"));
            }
        }
        catch (Exception e)
        {
            // Any exception, including the duplicate fault above, reaches the caller as a plain
            // FaultException with a message naming this method and its declaring type.
            throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
        }
    }

    /// <summary>
    /// Overwrites an existing DDI's settings and, when the alias changes, moves the DDI and its
    /// Passwords and Data_Domain_Paths rows to the new alias, all inside one database transaction.
    /// </summary>
    public void UpdateDDI(string company, string ddiAlias, CnDDDI_wcf zalviroDDI_wcf)
    {
        Init();
        using (CnDBAIEntities context = new CnDBAIEntities())
        {
            // The transaction spans both SaveChanges calls and the key update, so a failure at any
            // step rolls back the settings change as well as the rename.
            using (var tran = context.Database.BeginTransaction())
            {
                try
                {
                    int companyID = GetCompanyID(context, company);
                    DDI d = context.DDI.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(ddiAlias, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    // If no DDI matches, nothing is changed and the empty transaction is still
                    // committed; unlike GetDDI, no fault is raised.
                    if (d != null)
                    {
                        // Alias_DDI is not assigned here; a new alias reaches the DDI row only
                        // through UpdatePrimaryKeyValue below.
                        d.CompanyID = companyID;
                        d.AllowDA = zalviroDDI_wcf.AllowDA;
                        d.Locked = zalviroDDI_wcf.Locked;
                        d.NbMaxSilmultaneousUser = zalviroDDI_wcf.NbMaxUser;
                        d.UserID = zalviroDDI_wcf.UserID;
                        d.SetPwd(zalviroDDI_wcf.Pwd);
                        d.UseUniqueIDPwd = zalviroDDI_wcf.UseUniqueIDPwd;
                        d.dwReserved1 = (zalviroDDI_wcf.PreventUsrChgID ? 1 : 0); // PreventUsrChgID
                        d.AlwaysUseDDP = zalviroDDI_wcf.ALWAYSUSEDDP;
                        d.ddiid = zalviroDDI_wcf.DDIID;
                        d.SecuredConfiguration = zalviroDDI_wcf.bSecured;
                        d.RunInServerProcess = zalviroDDI_wcf.RunInServerProcess;
                        d.UseWindowsProcess = zalviroDDI_wcf.UseWindowsProcess;

                        // The settings are saved before the rename so that the key update runs
                        // against a row that already holds the new values.
                        context.SaveChanges();

                        // This is an ordinal, case-sensitive comparison, so renaming "Sales" to
                        // "SALES" also runs the dependency update, even though the lookups above
                        // ignore case.
                        if (ddiAlias != zalviroDDI_wcf.DDIAlias)
                        {
                            // update all dependencies
                            
                            string sTnme = "DDI";
                            string sPkClmnNmes = "[Alias DDI]";

                            // The table name and the bracketed key column name are passed to
                            // UpdatePrimaryKeyValue, which receives the old and new alias for the
                            // DDI row itself.
                            UpdatePrimaryKeyValue(context, sTnme, sPkClmnNmes, ddiAlias, zalviroDDI_wcf.DDIAlias);                            

                            // Passwords
                            foreach (ZalviRo.Driver.WCF.Passwords user in context.Passwords.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(ddiAlias, StringComparison.CurrentCultureIgnoreCase)))
                            {
                                // Each Passwords row of this company that carries the old alias is
                                // moved to the new one so it stays attached to the renamed DDI.
                                user.Alias_DDI = zalviroDDI_wcf.DDIAlias;
                            }

                            // Data_Domain_Paths
                            foreach (ZalviRo.Driver.WCF.Data_Domain_Paths user in context.Data_Domain_Paths.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(ddiAlias, StringComparison.CurrentCultureIgnoreCase)))
                            {
                                // Data_Domain_Paths rows are relinked the same way, so GetDDIPaths
                                // returns them under the new alias.
                                user.Alias_DDI = zalviroDDI_wcf.DDIAlias;
                            }
                            
                            // This second save writes the relinked dependency rows within the same
                            // transaction.
                            context.SaveChanges();
                        }
                    }

                    // The commit happens only after every save has succeeded.
                    tran.Commit();
                }
                catch (Exception e)
                {
                    // The rollback undoes both saves and the key update before the error is
                    // rewrapped as a FaultException.
                    tran.Rollback();
                    throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }
            }
        }
    }

    /// <summary>
    /// Deletes a DDI together with its Passwords and Data_Domain_Paths rows; it returns false, not
    /// a fault, when the alias is not found for the company.
    /// </summary>
    public bool RemoveDDI(string company, string DDIAlias)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);
                DDI d = context.DDI.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(DDIAlias, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (d != null)
                {
                    IQueryable<ZalviRo.Driver.WCF.Passwords> pws = context.Passwords.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(DDIAlias, StringComparison.CurrentCultureIgnoreCase));
                    // Dependent rows are marked for removal before the DDI itself, so that no
                    // password or path row is left behind under the removed alias.
                    context.Passwords.RemoveRange(pws);
                    IQueryable<ZalviRo.Driver.WCF.Data_Domain_Paths> ddps = context.Data_Domain_Paths.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(DDIAlias, StringComparison.CurrentCultureIgnoreCase));
                    context.Data_Domain_Paths.RemoveRange(ddps);

                    context.DDI.Remove(d);
                    // One SaveChanges applies all three removals together.
                    context.SaveChanges();
                    return true;
                }
                else
                    return false;
            }
        }
        catch (Exception e)
        {
            throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
        }
    }

    /// <summary>
    /// Returns a DDI's settings for the client, or a DDINotFound fault that the catch rewraps into
    /// a plain FaultException.
    /// </summary>
    public ZalviRo.Driver.WCF.Secure.CnDDDI_wcf GetDDI(string company, string AliasDDI)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                DDI ddiData;
                int companyID = GetCompanyID(context, company);
                ddiData = context.DDI.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(AliasDDI, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (ddiData != null)
                {
                    // Most nullable columns are read with .Value, so a NULL in any of them throws,
                    // and the caller sees that as a FaultException; PreventUsrChgID alone defaults
                    // to false through GetValueOrDefault, and bInternal is true only when
                    // _arr_internal_ddis holds exactly the stored alias.
                    return new ZalviRo.Driver.WCF.Secure.CnDDDI_wcf()
                    {
                        DDIAlias = ddiData.Alias_DDI,
                        AllowDA = ddiData.AllowDA.Value,
                        Locked = ddiData.Locked.Value,
                        NbMaxUser = ddiData.NbMaxSilmultaneousUser.Value,
                        UserID = ddiData.UserID,
                        Pwd = ddiData.GetPwd(),
                        UseUniqueIDPwd = ddiData.UseUniqueIDPwd.Value,
                        PreventUsrChgID = (ddiData.dwReserved1.GetValueOrDefault() == 1),
                        ALWAYSUSEDDP = ddiData.AlwaysUseDDP.Value,
                        DDIID = ddiData.ddiid.Value,
                        bSecured = ddiData.SecuredConfiguration.Value,
                        RunInServerProcess = ddiData.RunInServerProcess.Value,
                        UseWindowsProcess = ddiData.UseWindowsProcess.Value,
                        bInternal = _arr_internal_ddis.Any(x => x == ddiData.Alias_DDI)
                    };
                }
                else
                    throw new FaultException("DDI not found!", new FaultCode("DDINotFound"));
            }
        }
        catch (Exception e)
        {
            throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
        }
    }

    public bool DDIExists(string company, string DDIAlias)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);
                // The existence test uses the same company and case-insensitive alias match as the
                // other DDI lookups.
                return (context.DDI.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(DDIAlias, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault() != null);
            }
        }
        catch (Exception e)
        {
            throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
        }
    }

    /// <summary>
    /// Lists the group path entries stored for one DDI; the result is an empty array, not null,
    /// when none exist.
    /// </summary>
    public ZalviRo.Driver.WCF.Secure.CnDDDIPath_wcf[] GetDDIPaths(string company, string DDIAlias)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);
                IQueryable<ZalviRo.Driver.WCF.Data_Domain_Paths> ddPaths = context.Data_Domain_Paths.Where(data => data.CompanyID == companyID && data.Alias_DDI.Equals(DDIAlias, StringComparison.CurrentCultureIgnoreCase));
                List<CnDDDIPath_wcf> result = new List<CnDDDIPath_wcf>();
                foreach (Data_Domain_Paths dp in ddPaths)
                {
                    CnDDDIPath_wcf ddpwcf = new CnDDDIPath_wcf();
                    // Company echoes the caller's argument, while GroupName comes from the row's
                    // User_Domain column.
                    ddpwcf.Company = company;
                    ddpwcf.GroupName = dp.User_Domain;
                    ddpwcf.DDIAlias = dp.Alias_DDI;
                    ddpwcf.DDIPath = dp.Path_DDI;
                    result.Add(ddpwcf);
                }
                return result.ToArray();
            }
        }
        catch (Exception e)
        {
            throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
        }
    }
#endregion

#region IMenus Members
    /// <summary>
    /// Collects, without duplicates, the menus linked through Menu_Links to any of the given
    /// groups, running one query per group.
    /// </summary>
    public ZalviRoMenu_wcf[] GetGroupsMenus(string company, string[] groups)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);

                List<ZalviRoMenu_wcf> menus = new List<ZalviRoMenu_wcf>();

                foreach (string grp in groups)
                {
                    // The join keeps only menus that have a link row for this group, and the rows
                    // come back sorted by Description within the group.
                    var groupMenus = from data in context.Menus
                               join data2 in context.Menu_Links on data.MenuID equals data2.MenuID
                               where data.CompanyID == companyID && data2.User_Domain.Equals(grp, StringComparison.CurrentCultureIgnoreCase)
                               orderby data.Description
                               select data;

                    foreach (Menus menu in groupMenus)
                    {
                        // Deduplication is by MenuID, so the first group that brings in a menu
                        // fixes its place; with groups A then B, where A links Zeta and B links
                        // Alpha and Zeta, the result is Zeta, Alpha.
                        if (!menus.Any(m => m.MenuID == menu.MenuID))
                        {
                            ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf m = new ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf();
                            m.Company = company;
                            m.MenuID = menu.MenuID;
                            m.MenuAlias = menu.Description;
                            m.MenuPath = menu.MenuPath;
                            // A menu with a NULL Type is reported with MenuType 0.
                            m.MenuType = menu.Type.GetValueOrDefault();

                            menus.Add(m);
                        }
                    }
                }
                
                return menus.ToArray();
            }
        }
        catch (Exception e)
        {
            throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
        }
    }

    /// <summary>
    /// Returns every menu of the company sorted by Description, with no group filtering.
    /// </summary>
    public ZalviRoMenu_wcf[] GetMenus(string company)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);
                IQueryable<Menus> menusQuery = context.Menus.Where(data => data.CompanyID == companyID).OrderBy(data => data.Description);

                List<ZalviRoMenu_wcf> menus = new List<ZalviRoMenu_wcf>();
                foreach (Menus menu in menusQuery)
                {
                    ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf m = new ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf();
                    m.Company = company;
                    m.MenuID = menu.MenuID;
                    m.MenuAlias = menu.Description;
                    m.MenuPath = menu.MenuPath;
                    m.MenuType = menu.Type.GetValueOrDefault();

                    menus.Add(m);
                }
                return menus.ToArray();
            }
        }
        catch (Exception e)
        {
            throw new FaultException(GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
        }
    }

    /// <summary>
    /// Unlike most methods here, this one and the next two have no catch, so database or company
    /// lookup errors reach the caller unwrapped.
    /// </summary>
    public bool MenuExists(string company, int menuID)
    {
        Init();
        using (CnDBAIEntities context = new CnDBAIEntities())
        {
            int companyID = GetCompanyID(context, company);
            return(context.Menus.Where(data => data.CompanyID == companyID && data.MenuID == menuID).FirstOrDefault() != null);
        }
    }
    /// <summary>
    /// Looks a menu up by its ID within the company; a missing menu raises a MenuNotFound fault
    /// that keeps its fault code, since nothing rewraps it.
    /// </summary>
    public ZalviRoMenu_wcf GetMenu(string company, int menuID)
    {
        Init();
        using (CnDBAIEntities context = new CnDBAIEntities())
        {
            int companyID = GetCompanyID(context, company);
            Menus menu = context.Menus.Where(data => data.CompanyID == companyID && data.MenuID == menuID).FirstOrDefault();
            if (menu != null)
            {
                return new ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf()
                            {
                                Company = company,
                                MenuID = menuID,
                                MenuAlias = menu.Description,
                                MenuPath = menu.MenuPath,
                                MenuType = menu.Type.GetValueOrDefault()
                            };
            }
            else
                throw new FaultException("Menu not found!", new FaultCode("MenuNotFound"));
        }
    }

    /// <summary>
    /// Finds a menu by its description, but only if it is linked to at least one of the caller's
    /// groups.
    /// </summary>
    public ZalviRoMenu_wcf GetMenuByAlias(string company, string menuAlias, string[] groups)
    {
        Init();
        using (CnDBAIEntities context = new CnDBAIEntities())
        {
            int companyID = GetCompanyID(context, company);
            // Here the description is matched with ==, not with the case-insensitive comparison
            // used elsewhere; with no ordering, which row FirstOrDefault returns when several
            // match is not set by this query.
            Menus menu = (from data in context.Menus
                       join data2 in context.Menu_Links on data.MenuID equals data2.MenuID
                       where data.CompanyID == companyID && data.Description == menuAlias && groups.Contains(data2.User_Domain)
                       select data).FirstOrDefault();
            
            if (menu != null)
            {
                return new ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf()
                            {
                                Company = company,
                                MenuID = menu.MenuID,
                                MenuAlias = menu.Description,
                                MenuPath = menu.MenuPath,
                                MenuType = menu.Type.GetValueOrDefault()
                            };
            }
            else
                throw new FaultException("Menu not found!", new FaultCode("MenuNotFound"));
        }
    }

    /// <summary>
    /// Creates a menu when its description is new for the company and returns the ID assigned when
    /// it is saved.
    /// </summary>
    public int AddNewMenu(string company, string menuAlias, string menuPath, int menuType)
    {
        Init();
        // The Create trace event is sent before the insert is tried, so it is logged even when the
        // insert later fails, and the error trace then follows.
        if (bTraceLEO)
        {
            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Menu, menuAlias, null);
        }

        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);

                // The duplicate name check ignores case, so a second "Reports" and "REPORTS" are
                // rejected as the same name.
                Menus m = context.Menus.Where(data => data.CompanyID == companyID && data.Description.Equals(menuAlias, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (m == null)
                {
                    m = new Menus();
                    m.CompanyID = companyID;
                    m.Description = menuAlias;
                    m.MenuPath = menuPath;
                    m.Type = menuType;
                    m.dwReserved1 = 0;
                    m.dwReserved2 = 0;

                    // The entity returned by Add is kept so that MenuID, filled in by SaveChanges,
                    // can be returned.
                    m = context.Menus.Add(m);
                    context.SaveChanges();

                    return m.MenuID;
                }
                else
                    throw new FaultException("A menu with the same name already exists!", new FaultCode("MenuAlreadyExists"));
            }
        }
        catch (Exception e)
        {
            // The message is built once and used for both the error trace and the rethrown fault,
            // so the MenuAlreadyExists fault code is not preserved.
            string eStr = GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name);
            if (bTraceLEO)
            {
                SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Menu, menuAlias, eStr, null);
            }

            throw new FaultException(eStr);
        }
    }

    /// <summary>
    /// Deletes a menu and all its group links, and returns false without tracing when the ID is not
    /// found for the company.
    /// </summary>
    public bool RemoveMenu(string company, int menuID)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);

                Menus m = context.Menus.Where(data => data.CompanyID == companyID && data.MenuID == menuID).FirstOrDefault();
                if (m != null)
                {
                    // The Delete trace uses the menu's description, while the error trace below
                    // can only report the numeric ID.
                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Menu, m.Description, null);
                    }

                    // Link rows are removed in the same save as the menu so that no group keeps a
                    // link to a deleted menu ID.
                    IQueryable<ZalviRo.Driver.WCF.Menu_Links> mls = context.Menu_Links.Where(data => data.CompanyID == companyID && data.MenuID == menuID);
                    context.Menu_Links.RemoveRange(mls);

                    context.Menus.Remove(m);
                    context.SaveChanges();
                    return true;
                }
                else
                    return false;
            }
        }
        catch (Exception e)
        {
            string eStr = GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name);
            if (bTraceLEO)
            {
                SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Menu, menuID.ToString(), eStr, null);
            }

            throw new FaultException(eStr);
        }
    }

    /// <summary>
    /// Replaces a menu's description and path; when the description changes, the rename is also
    /// passed to the task manager.
    /// </summary>
    public void UpdateMenu(string company, int menuID, string newMenuAlias, string newMenuPath)
    {
        Init();
        try
        {
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                int companyID = GetCompanyID(context, company);
                Menus m = context.Menus.Where(data => data.CompanyID == companyID && data.MenuID == menuID).FirstOrDefault();
                if (m != null)
                {
                    if (bTraceLEO)
                    {
                        // The changes are detected before the new values are assigned; if both
                        // fields change, the trace detail is "MenuAlias;MenuPath", and when
                        // nothing changes no Update event is sent.
                        List<string> updates = new List<string>();
                        if (m.Description != newMenuAlias)
                        {
                            updates.Add("MenuAlias");
                        }
                        if (m.MenuPath != newMenuPath)
                        {
                            updates.Add("MenuPath");
                        }

                        if (updates.Count > 0)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Menu, m.Description, String.Join(";", updates));
                        }
                    }

                    // The old description is captured before the entity is overwritten, since the
                    // rename call below needs both names.
                    string currentName = m.Description;
                    m.Description = newMenuAlias;
                    m.MenuPath = newMenuPath;

                    context.SaveChanges();

                    if (currentName != newMenuAlias)
                    {
                        // This call runs after SaveChanges, so if it throws, the database already
                        // holds the new name when the catch reports the error.
                        var l_supportSrv = new D7TASKMANAGERLib.D7TaskManagerX();
                        l_supportSrv.RenameMenuAlias(currentName, newMenuAlias);
                    }
                }
                else
                    throw new FaultException("Menu not found!", new FaultCode("MenuNotFound"));
            }
        }
        catch (Exception e)
        {
            string eStr = GetInnerExceptionsMessage(e, System.Reflection.MethodInfo.GetCurrentMethod().Name, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name);
            if (bTraceLEO)
            {
                // Update failures are traced with the menu ID, because the lookup itself may be
                // what failed.
                SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Menu, menuID.ToString(), eStr, null);
            }

            throw new FaultException(eStr);
        }
    }
#endregion
}
}
