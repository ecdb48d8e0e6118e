 /*
  * Exposes group-right management and DDI listing as WCF operations backed by an Entity Framework
  * context. Each public method calls Init outside its try block and opens a fresh CnDBAIEntities
  * context. It resolves the company name to an ID and rethrows any error from the try as a
  * FaultException whose text GetInnerExceptionsMessage builds. Right rows are keyed by company ID,
  * group name and right ID. When bTraceLEO is set, writing methods send a secure event before
  * working and a secure error on failure. DDI queries flag aliases found in _arr_internal_ddis as
  * internal, and some secured DDIs get a provider read from an INI file.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.ServiceModel;
using ZalviRo;
using ZalviRo.Configuration.Common;
using ZalviRo.Security.Cryptography;
using ZalviRo.Driver.WCF.MenuBuilder;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : Driver.WCF.IZalviRoLogManager, Driver.WCF.Secure.ILastExports, Driver.WCF.OAuth2.IOAuth2Module, Driver.WCF.IFileManager, ZalviRo.Driver.WCF.MenuBuilder.IMenuBuilderManager, ZalviRo.Driver.WCF.Secure.IHomePage, ZalviRo.Driver.WCF.Secure.IRSSFeeds, ZalviRo.Driver.WCF.Secure.ISecure, ZalviRo.Driver.WCF.Secure.IRights, ZalviRo.Driver.WCF.Secure.IDDIs, ZalviRo.Driver.WCF.Secure.IMenus, ZalviRo.Driver.WCF.Secure.IProperties, ZalviRo.Driver.WCF.Secure.ICompanies, ZalviRo.Driver.WCF.Secure.IGroups, ZalviRo.Driver.WCF.Secure.IUsers, ZalviRo.Driver.WCF.Secure.IUsersGroups
    {
        #region GROUP RIGHTS
#pragma warning disable CS1591
        /// <summary>
        /// Returns every right row of the company across all groups. The group owning each row ends
        /// up in ItemID, so callers tell groups apart by that field. No group check is made, and a
        /// company with no rows yields an empty array, not a fault.
        /// </summary>
        public Secure.ZalviRoRight_wcf[] GetAllGroupsRights(String company)
        {
            // Init runs before the try, so an exception it throws reaches the caller unwrapped
            // rather than as the FaultException built in the catch.
            Init();

            try
            {
                // A new context is created for each call, so nothing is cached between requests.
                // The using block disposes it even when an exception escapes.
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);
                    // The query is deferred and only runs when the foreach below enumerates it.
                    var lstRights = d.UserDomainRights.Where(data => data.CompanyID == companyID);

                    List<Secure.ZalviRoRight_wcf> lstWCFRights = new List<Secure.ZalviRoRight_wcf>();

                    foreach (var rightItem in lstRights)
                    {
                        Secure.ZalviRoRight_wcf oRightItem = new Secure.ZalviRoRight_wcf();

                        oRightItem.RightID = rightItem.RightID;
                        // RightName is read through the Rights navigation property of each row;
                        // the row itself holds only RightID.
                        oRightItem.RightName = rightItem.Rights.RightName;

                        oRightItem.Company = company;
                        oRightItem.ItemID = rightItem.UserDomain;

                        oRightItem.Action = rightItem.Action;
                        oRightItem.ResourcesStr = rightItem.Resources;
                        // Resources is stored as one comma-separated string and is returned both
                        // raw and split; for example "A,B" gives {"A","B"}. A null column makes
                        // Split throw, and the catch turns that into a fault for the whole call.
                        oRightItem.Resources = rightItem.Resources.Split(',');

                        lstWCFRights.Add(oRightItem);
                    }

                    return lstWCFRights.ToArray();
                }
            }
            catch (Exception e)
            {
                // GetCurrentMethod is called inside this method's catch, so the fault text carries
                // this method's name and its class name next to the inner exception messages.
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Uses the same mapping as GetAllGroupsRights but is limited to one group, after
        /// CheckGroupExists has run for it. An existing group with no rights yields an empty array.
        /// </summary>
        public Secure.ZalviRoRight_wcf[] GetGroupAllRights(String company, String groupName)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    var lstRights = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName);

                    List<Secure.ZalviRoRight_wcf> lstWCFRights = new List<Secure.ZalviRoRight_wcf>();

                    foreach (var rightItem in lstRights)
                    {
                        Secure.ZalviRoRight_wcf oRightItem = new Secure.ZalviRoRight_wcf();

                        oRightItem.RightID = rightItem.RightID;
                        oRightItem.RightName = rightItem.Rights.RightName;

                        oRightItem.Company = company;
                        oRightItem.ItemID = rightItem.UserDomain;

                        oRightItem.Action = rightItem.Action;
                        oRightItem.ResourcesStr = rightItem.Resources;
                        oRightItem.Resources = rightItem.Resources.Split(',');

                        lstWCFRights.Add(oRightItem);
                    }

                    return lstWCFRights.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Answers whether a row exists for the group and right ID without mapping it. Any
        /// exception from the company lookup or the group check surfaces as a fault rather than as
        /// false.
        /// </summary>
        public bool GroupRightByIDIsDefined(String company, String groupName, int rightID)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    // FirstOrDefault returns null when no row matches, and that is the only path
                    // that returns false.
                    var oRight = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName && data.RightID == rightID).FirstOrDefault();
                    return oRight != null;
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Looks up a single right of the group by numeric ID and maps it the same way as the list
        /// methods.
        /// </summary>
        public Secure.ZalviRoRight_wcf GetGroupRightByID(String company, String groupName, int rightID)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    var oRight = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName && data.RightID == rightID).FirstOrDefault();

                    // When no row matches, the "Right not found!" FaultException is thrown inside
                    // the try. The catch below wraps it again, so the caller receives a
                    // FaultException built by GetInnerExceptionsMessage rather than one carrying
                    // the RightNotFound code.
                    if (oRight != null)
                    {
                        Secure.ZalviRoRight_wcf oWCFRight = new Secure.ZalviRoRight_wcf();

                        oWCFRight.RightID = oRight.RightID;
                        oWCFRight.RightName = oRight.Rights.RightName;

                        oWCFRight.Company = company;
                        oWCFRight.ItemID = oRight.UserDomain;

                        oWCFRight.Action = oRight.Action;
                        oWCFRight.ResourcesStr = oRight.Resources;
                        oWCFRight.Resources = oRight.Resources.Split(',');

                        return oWCFRight;
                    }
                    else
                        throw new FaultException("Right not found!", new FaultCode("RightNotFound"));
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Works like GetGroupRightByID but takes a right name, which GetRightID turns into the ID
        /// used in the query.
        /// </summary>
        public Secure.ZalviRoRight_wcf GetGroupRight(String company, String groupName, String rightName)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    int rightID = GetRightID(d, rightName);

                    var oRight = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName && data.RightID == rightID).FirstOrDefault();

                    if (oRight != null)
                    {
                        Secure.ZalviRoRight_wcf oWCFRight = new Secure.ZalviRoRight_wcf();

                        oWCFRight.RightID = oRight.RightID;
                        oWCFRight.RightName = oRight.Rights.RightName;

                        oWCFRight.Company = company;
                        oWCFRight.ItemID = oRight.UserDomain;

                        oWCFRight.Action = oRight.Action;
                        oWCFRight.ResourcesStr = oRight.Resources;
                        oWCFRight.Resources = oRight.Resources.Split(',');

                        return oWCFRight;
                    }
                    else
                        throw new FaultException("Right not found!", new FaultCode("RightNotFound"));
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Creates or updates a single right of the group. An existing row for the company, group
        /// and right keeps its key and gets the new Action and Resources; otherwise a new row is
        /// added. rightResources is stored as given, so the caller must supply the comma-separated
        /// form that the read methods split.
        /// </summary>
        public void SetGroupRight(String company, String groupName, String rightName, String rightAction, String rightResources)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    // The audit event is sent before the company, group and right are resolved. A
                    // call that later fails therefore reports both this event and the error event
                    // from the catch.
                    if (bTraceLEO)
                        SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, "Right/Set/" + rightName);

                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    int rightID = GetRightID(d, rightName);

                    var dbRight = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName && data.RightID == rightID).FirstOrDefault();

                    // Only a new entity gets its key fields set here; Action and Resources are
                    // then set on both paths by the shared lines below.
                    if (dbRight == null)
                    {
                        dbRight = new UserDomainRights();
                        dbRight.RightID = rightID;
                        dbRight.CompanyID = companyID;
                        dbRight.UserDomain = groupName;

                        d.UserDomainRights.Add(dbRight);
                    }

                    dbRight.Action = rightAction;
                    dbRight.Resources = rightResources;

                    // One SaveChanges commits either the insert or the update; until this point
                    // nothing has reached the database.
                    d.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // The message is built once so that the same text goes to the error event and to
                // the fault.
                string strErr = GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, strErr, "Right/Set/" + rightName);

                throw new FaultException(strErr);
            }
        }


        /// <summary>
        /// Performs the same upsert as SetGroupRight but is keyed by right ID. The ID is used
        /// directly with no name lookup, and GetRightName is called only to label the audit event.
        /// </summary>
        public void SetGroupRightByID(String company, String groupName, int rightID, String rightAction, String rightResources)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    // GetRightName runs only when tracing is on, and it runs before the company
                    // and group checks.
                    if (bTraceLEO)
                        SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, "Right/Set/" + GetRightName(d, rightID));

                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    var dbRight = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName && data.RightID == rightID).FirstOrDefault();

                    if (dbRight == null)
                    {
                        dbRight = new UserDomainRights();
                        dbRight.RightID = rightID;
                        dbRight.CompanyID = companyID;
                        dbRight.UserDomain = groupName;

                        d.UserDomainRights.Add(dbRight);
                    }

                    dbRight.Action = rightAction;
                    dbRight.Resources = rightResources;

                    d.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string strErr = GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name);

                // The error detail ends in "Right/Set/" with no right name, since the name is only
                // fetched inside the tracing branch of the try.
                if (bTraceLEO)
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, strErr, "Right/Set/");

                throw new FaultException(strErr);
            }
        }


        /// <summary>
        /// Replaces the whole right set of the group with the given array. Existing rows are
        /// removed, one row per array entry is added, and a single SaveChanges commits both. An
        /// empty array therefore leaves the group with no rights, and a null array ends in a fault.
        /// </summary>
        public void SetGroupRights(String company, String groupName, Secure.ZalviRoRight_wcf[] rights)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    // This one query feeds both the tracing block and RemoveRange. It describes
                    // the rows as stored before this call, since nothing is saved until the end.
                    var lstRights = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName);

                    #region TRACE RIGHT EVENTS
                    // The tracing block only computes and sends the event; it changes nothing in
                    // the context. Its queries run against the stored rows before the removal
                    // below.
                    if (bTraceLEO)
                    {
                        // These name sequences are what the differences below work on; Except
                        // yields distinct names, so a name repeated in the input counts once.
                        var desc_lstRights = lstRights.Select(x => x.Rights.RightName);

                        var desc_rights = rights.Select(x => x.RightName);

                        // Difference: rights to be deleted
                        var deletedRightNames = desc_lstRights.Except(desc_rights);

                        // Difference: rights to be added
                        var addedRightNames = desc_rights.Except(desc_lstRights);

                        // Group rights description (as it will be after commit)
                        var aft_dbg_desc = rights.Select(x => x.RightName + "/" + string.Join(",", x.Resources));

                        // Intersections: rights to be updated
                        var updtRightsNames = desc_lstRights.Except(deletedRightNames).Except(addedRightNames);

                        // A kept right counts as changed when its stored name/resources pair, such
                        // as "R2/A,B", is not among the incoming pairs built from joined
                        // resources. Action is not compared, so a change to Action alone gives no
                        // Change entry.
                        var changedRights = lstRights.Where(x => updtRightsNames.Contains(x.Rights.RightName) && (!aft_dbg_desc.Contains(x.Rights.RightName + "/" + x.Resources)));

                        var changedRightNames = changedRights.Select(x => x.Rights.RightName);

                        // For example, stored R1 and R2 with incoming R2 and R3 gives
                        // "Right/Delete/R1" and "Right/Add/R3". It adds "Right/Change/R2" only if
                        // R2's resources differ. The events are joined with semicolons into one
                        // detail string.
                        var rightEvents = deletedRightNames.Select(x => "Right/Delete/" + x).Union(addedRightNames.Select(x => "Right/Add/" + x)).Union(changedRightNames.Select(x => "Right/Change/" + x));

                        // No event is sent when names and resources all match. Each ToArray call
                        // evaluates the deferred queries again.
                        if (rightEvents.ToArray().Length > 0)
                            SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, String.Join(";", rightEvents.ToArray()));
                    }
                    #endregion

                    // RemoveRange enumerates the query and marks each stored row deleted. The rows
                    // leave the database only at the SaveChanges below, together with the inserts.
                    if (lstRights != null)
                        d.UserDomainRights.RemoveRange(lstRights);

                    // Each entry becomes a new row even when a row for the same right was just
                    // marked deleted, so an unchanged right is deleted and re-added in one save.
                    // Any exception from GetRightID aborts the call before SaveChanges, so none of
                    // the removals are committed.
                    foreach (Secure.ZalviRoRight_wcf wcfRight in rights.ToList())
                    {
                        int rightID = GetRightID(d, wcfRight.RightName);

                        UserDomainRights oRight = new UserDomainRights();
                        oRight.RightID = rightID;
                        oRight.CompanyID = companyID;
                        oRight.UserDomain = groupName;

                        oRight.Action = wcfRight.Action;
                        // Resources arrive as an array and are stored joined; for example
                        // {"A","B"} becomes "A,B", the form that the read methods split again.
                        oRight.Resources = String.Join(",", wcfRight.Resources);

                        d.UserDomainRights.Add(oRight);
                    }

                    d.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string strErr = GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, strErr, "Right/Set");

                throw new FaultException(strErr);
            }
        }


        /// <summary>
        /// Deletes one right of the group by name and reports whether a row was found. A missing
        /// row returns false without saving, while errors from the company, group or right lookups
        /// become faults.
        /// </summary>
        public bool RemoveGroupRight(String company, String groupName, String rightName)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    // The Delete event is sent before the row lookup, so it goes out even when no
                    // row exists and the method returns false.
                    if (bTraceLEO)
                        SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, "Right/Delete/" + rightName);

                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    int rightID = GetRightID(d, rightName);

                    var oRight = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName && data.RightID == rightID).FirstOrDefault();

                    if (oRight != null)
                    {
                        d.UserDomainRights.Remove(oRight);
                        d.SaveChanges();

                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception e)
            {
                string strErr = GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, strErr, "Right/Delete/" + rightName);

                throw new FaultException(strErr);
            }
        }


        /// <summary>
        /// Deletes one right of the group by numeric ID, with the same return rule as
        /// RemoveGroupRight. GetRightName is used only for the audit label.
        /// </summary>
        public bool RemoveGroupRightByID(String company, String groupName, int rightID)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    if (bTraceLEO)
                        SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, "Right/Delete/" + GetRightName(d, rightID));

                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    var oRight = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName && data.RightID == rightID).FirstOrDefault();

                    if (oRight != null)
                    {
                        d.UserDomainRights.Remove(oRight);
                        d.SaveChanges();

                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception e)
            {
                string strErr = GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, strErr, "Right/Delete/");

                throw new FaultException(strErr);
            }
        }


        /// <summary>
        /// Removes every right row of the group in one save. For a group with no rights, the save
        /// has nothing to write and the method returns normally.
        /// </summary>
        public void ResetGroupRights(String company, String groupName)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    if (bTraceLEO)
                        SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, "Right/Reset");

                    int companyID = GetCompanyID(d, company);
                    CheckGroupExists(d, companyID, groupName);

                    var lstRights = d.UserDomainRights.Where(data => data.CompanyID == companyID && data.UserDomain == groupName);

                    foreach (var modParam in lstRights)
                    {
                        d.UserDomainRights.Remove(modParam);
                    }

                    d.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string strErr = GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Group, groupName, strErr, "Right/Reset");

                throw new FaultException(strErr);
            }
        }
        #endregion


        #region DDIs

        /// <summary>
        /// Reads the Provider key from the INI section named by the DDI alias. The file path comes
        /// from the setting zalviro.data.ddi.ddix2ddi.ini, and GetPrivateProfileString does the
        /// read.
        /// </summary>
        private string GetDDIProvider(string DDIAlias)
        {
            try
            {
                // The builder's capacity of 255 is passed as the buffer size, so a longer value
                // comes back truncated to fit that buffer.
                StringBuilder strData = new StringBuilder(255);
                ISettingProperty strAppDataDDIPath = new Settings();
                strAppDataDDIPath.GetProperty("zalviro.data.ddi.ddix2ddi.ini");
                // The empty default means a missing section or key yields an empty string rather
                // than null.
                GetPrivateProfileString(DDIAlias, "Provider", "", strData, strData.Capacity, strAppDataDDIPath.GetProperty("zalviro.data.ddi.ddix2ddi.ini"));
                return strData.ToString();
            }
            catch
            {
                // Any exception gives null, so callers see null for a failed read and an empty
                // string for a missing key.
                return null;
            }
        }


        /// <summary>
        /// Lists the company's DDI aliases sorted by alias. When bIncludeInternalDDIs is false,
        /// aliases found in _arr_internal_ddis are skipped. The match uses string ==, so it is
        /// exact and case-sensitive.
        /// </summary>
        public String[] GetAllDDIAliases(String company, bool bIncludeInternalDDIs)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);

                    // The query sorts before the loop filters, so the kept aliases stay in alias
                    // order.
                    var ddiAliases = d.DDI.Where(data => data.CompanyID == companyID)
                        .OrderBy(data => data.Alias_DDI)
                        .Select(data => data.Alias_DDI);

                    List<string> filteredList = new List<string>();
                    foreach (var ddiAlias in ddiAliases)
                    {
                        if (!bIncludeInternalDDIs) // Exclude if internal.
                            if (_arr_internal_ddis.Any(x => x == ddiAlias))
                                continue;

                        filteredList.Add(ddiAlias);
                    }
                    return filteredList.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Maps each DDI row of the company, sorted by alias, to a CnDDDI_wcf with its full
        /// settings, including the password from GetPwd. Internal aliases are flagged here rather
        /// than dropped.
        /// </summary>
        public Secure.CnDDDI_wcf[] GetAllDDIs(String company)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);

                    var dbDDIs = d.DDI.Where(data => data.CompanyID == companyID)
                        .OrderBy(data => data.Alias_DDI);

                    List<Secure.CnDDDI_wcf> ddis = new List<Secure.CnDDDI_wcf>();

                    foreach (DDI ddiData in dbDDIs)
                    {
                        Secure.CnDDDI_wcf ddi = new Secure.CnDDDI_wcf();

                        ddi.DDICompany = company;
                        ddi.DDIAlias = ddiData.Alias_DDI;
                        // Calling .Value on these nullable columns throws when a row holds null.
                        // That exception becomes a fault for the whole call rather than a skipped
                        // row.
                        ddi.AllowDA = ddiData.AllowDA.Value;
                        ddi.Locked = ddiData.Locked.Value;
                        ddi.NbMaxUser = ddiData.NbMaxSilmultaneousUser.Value;
                        ddi.UserID = ddiData.UserID;
                        ddi.Pwd = ddiData.GetPwd();
                        ddi.UseUniqueIDPwd = ddiData.UseUniqueIDPwd.Value;
                        // Only the value 1 sets PreventUsrChgID; GetValueOrDefault turns null into
                        // 0, which gives false.
                        ddi.PreventUsrChgID = ddiData.dwReserved1.GetValueOrDefault() == 1;

                        ddi.ALWAYSUSEDDP = ddiData.AlwaysUseDDP.Value;
                        ddi.DDIID = ddiData.ddiid.Value;
                        ddi.bSecured = ddiData.SecuredConfiguration.Value;

                        ddi.RunInServerProcess = ddiData.RunInServerProcess.Value;
                        ddi.UseWindowsProcess = ddiData.UseWindowsProcess.Value;

                        ddi.bInternal = _arr_internal_ddis.Any(x => x == ddiData.Alias_DDI);

                        ddis.Add(ddi);
                    }

                    return ddis.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Works like GetAllDDIAliases but is limited to DDIs whose SecuredConfiguration is true. A
        /// null SecuredConfiguration does not match, and the query sets no order.
        /// </summary>
        public String[] GetSecuredDDIAliases(String company, bool bIncludeInternalDDIs)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);

                    var ddiAliases = d.DDI.Where(data => data.CompanyID == companyID && data.SecuredConfiguration == true)
                        .Select(data => data.Alias_DDI);

                    List<string> filteredList = new List<string>();
                    foreach (var ddiAlias in ddiAliases)
                    {
                        if (!bIncludeInternalDDIs) // Exclude if internal.
                            if (_arr_internal_ddis.Any(x => x == ddiAlias))
                                continue;

                        filteredList.Add(ddiAlias);
                    }

                    return filteredList.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }


        /// <summary>
        /// Returns, for each secured DDI of the company, its alias, secured flag, masked DDI ID and
        /// internal flag. Only DDIs of one type also get a provider read by GetDDIProvider.
        /// </summary>
        public Secure.CnDDDIInfos_wcf[] GetSecuredDDIs(String company)
        {
            Init();

            try
            {
                using (CnDBAIEntities d = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(d, company);

                    var dbDDIs = d.DDI.Where(data => data.CompanyID == companyID && data.SecuredConfiguration == true);
                    List<Secure.CnDDDIInfos_wcf> ddis = new List<Secure.CnDDDIInfos_wcf>();

                    foreach (DDI ddi in dbDDIs)
                    {
                        Secure.CnDDDIInfos_wcf DDIEntry = new Secure.CnDDDIInfos_wcf();

                        DDIEntry.DDIAlias = ddi.Alias_DDI;
                        DDIEntry.bSecured = ddi.SecuredConfiguration.Value;

                        // Parse primary DDI.
                        Int32 ddiidValue = ddi.ddiid.Value;
                        // Only the low eight bits are kept; for example, a ddiid of 274 (0x112)
                        // gives 274 & 0xFF = 18.
                        DDIEntry.DDIID = ddiidValue & 0xFF;
                        // The test uses the masked value, and only this value triggers the INI
                        // read. Every other value gets a null Provider, and a failed read also
                        // leaves it null.
                        if (DDIEntry.DDIID == 18)
                        {
                            DDIEntry.Provider = this.GetDDIProvider(DDIEntry.DDIAlias);
                        }
                        else
                        {
                            DDIEntry.Provider = null;
                        }

                        // Unlike the alias methods, this method keeps internal DDIs and only flags
                        // them.
                        DDIEntry.bInternal = _arr_internal_ddis.Any(x => x == ddi.Alias_DDI);

                        ddis.Add(DDIEntry);
                    }

                    return ddis.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }
#pragma warning restore CS1591
        #endregion
    }
}
