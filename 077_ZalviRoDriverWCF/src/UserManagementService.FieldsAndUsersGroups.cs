/*
 * Maintains the links between users and groups of a company, stored as User_Domain_Links rows, and
 * answers lookups over them for WCF clients. Each operation calls Init, opens its own
 * CnDBAIEntities context, turns the company name into an ID with GetCompanyID and filters its
 * queries by that ID. The four operations that change membership report what they do through
 * SendLeoSecureEvent when the registry flag bTraceLEO is set, and report failures through
 * SendLeoSecureError. Exceptions raised inside each operation's try block reach the caller as a
 * FaultException carrying the text built by GetInnerExceptionsMessage.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using NLog;
using System.ServiceModel;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity;
using System.IO;
using System.Linq.Expressions;
using System.DirectoryServices.AccountManagement;
using System.Text.RegularExpressions;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.Secure;

#pragma warning disable 1591

namespace ZalviRo.Driver.WCF
{
    // NOTE: If you change the class name "UserManagementService" here, you must also update the reference to "UserManagementService" in Web.config and in the associated .svc file.
    public partial class UserManagementService : IZalviRoLogManager, Driver.WCF.Secure.ILastExports, Driver.WCF.OAuth2.IOAuth2Module, IFileManager, Driver.WCF.MenuBuilder.IMenuBuilderManager, Driver.WCF.Secure.IHomePage, Driver.WCF.Secure.IRSSFeeds, Driver.WCF.Secure.ISecure, Driver.WCF.Secure.IRights, Driver.WCF.Secure.IDDIs, Driver.WCF.Secure.IMenus, Driver.WCF.Secure.IProperties, Driver.WCF.Secure.ICompanies, Driver.WCF.Secure.IGroups, Driver.WCF.Secure.IUsers, Driver.WCF.Secure.IUsersGroups
    {
		/// <summary>
		/// Named NLog logger; it is static, so all service instances share it.
		/// </summary>
		private static readonly Logger D7Tasks_Logger = LogManager.GetLogger("zalviro.renrino.d7tasks");
		/// <summary>
		/// Maps numeric event IDs to message text; entries 103 and 106 hold a {0} placeholder for a
		/// failure detail, so they need formatting before display.
		/// </summary>
		private static readonly Dictionary<int, string> dicEvtMessages = new Dictionary<int, string>(){
				{101, "Task started"},{102, "Task completed"},{103, "Task failed: {0}"},
				{104, "Schedule started"},{105, "Schedule completed"},{106, "Schedule failed: {0}"}};

        private static readonly string NOEVENTMESSAGE = "Event message not found";
        /// <summary>
        /// Names of two DDIs; the second equals DATASET_VISION_CSV_WEB_DDI, so renaming one means
        /// renaming the other as well.
        /// </summary>
        public static String[] _arr_internal_ddis = { "DataSet Vision CSV" , "DataSet Vision CSV_Web" };
        private static int ZALVIRO_USER_CAL = 1;
        private static int ZALVIRO_WEBBUILDER_USER = 2;
        public static string ZALVIRO_DEFAULT_COMPANY = "__defaultZalviRoCompany";
        protected static string DATASET_VISION_CSV_WEB_DDI="DataSet Vision CSV_Web";
        /// <summary>
        /// Read once when the type is initialised, so a registry change needs a process restart to
        /// take effect. It is true only for a DWORD value of 1. A missing key makes GetValue return
        /// null, and a missing value returns the default 0. A string value "1" fails the as int?
        /// cast and gives null. None of these equals 1, so tracing stays off in those cases.
        /// </summary>
        protected static bool bTraceLEO = (global::Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\DataSet\leo\Secure", "Trace", 0) as int?) == 1;
        /// <summary>
        /// Static flag and lock object, shared by every instance of the service in the process.
        /// </summary>
        static bool bInitDone = false;
        static readonly object oLock = new object();
        /// <summary>
        /// Describes one column by name and type; maxLen is nullable, so a column can carry no
        /// stated length.
        /// </summary>
        public class ColInfosEntity
        {
            public string colName { get; set; }
            public string colType { get; set; }
            public int? maxLen { get; set; }
        }

        /*********************************************/
        /********** Active Directory service *********/
        #region

        public string[] ListUserAndGroup( string company)
        {
 			Init();
			try
			{
                // Each call opens and disposes its own context, so no tracked entities carry over
                // from one call to the next.
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context,company);
                    // Inner join, so a user with no link row, or a link row with no matching user,
                    // is left out. User IDs are compared lower-cased on both sides, and both
                    // tables are restricted to the same company.
                    return (from u in context.Users
                            join udl in context.User_Domain_Links on u.User_ID.ToLower() equals udl.User_ID.ToLower()
                            where udl.CompanyID == companyID && u.CompanyID == companyID
                            orderby udl.User_Domain
                            select new 
                            {
                                // The concatenation runs in memory after AsEnumerable. A row with
                                // group Sales, ID u42 and last name Lee becomes "Sales\tu42\tLee",
                                // and the array keeps the order by group name.
                                User_Domain = udl.User_Domain,
                                User_ID = u.User_ID,
                                Last_Name = u.Last_Name
                            }
                           ).AsEnumerable()
                           .Select(x => x.User_Domain + "\t" + x.User_ID + "\t" + x.Last_Name).ToList().ToArray();
                }
            }
            catch (Exception ex)
            {
                // Builds a message through GetInnerExceptionsMessage, tagged with the current
                // method and class names. It is then rethrown as a FaultException, so the WCF
                // caller gets a fault rather than the original exception type.
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(fault);
            }
        }


		public string GetWindowsUserSecureGroups(string company, string user)
		{
			Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // The user's Windows group names are lower-cased once here, and User_Domain is
                    // lower-cased in the query, so matching ignores case. The database's own
                    // spelling is what gets returned.
                    string[] arrWGroups = this.GetWindowsUserGroups(company, user).Select(x => x.ToLower()).ToArray();
                    int companyID = GetCompanyID(context, company);
                    // Only groups flagged Actived are kept, so a known but deactivated group is
                    // dropped. The query is deferred and runs when String.Join enumerates it,
                    // still inside the using block. Example: Windows groups SALES and hr, with one
                    // active row Sales, give "Sales"; with no match the result is an empty string.
                    var ddis =
                            (from data in context.User_Domains
                                where data.CompanyID == companyID && 
                                    arrWGroups.Contains(data.User_Domain.ToLower()) &&
                                    data.Actived == true
                                select data.User_Domain);
                    return String.Join(";",ddis);
                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(fault);
            }
        }

        public string[] GetUserGroups(string company, string userName)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                   int companyID = GetCompanyID(context, company);				
                    // Collects the group names linked to userName in this company, sorted by group
                    // name. The user name is compared under CurrentCultureIgnoreCase. An unknown
                    // user yields an empty array, not an error.
                    var linkedGroups =
                            (
                            from data in context.User_Domain_Links
                            where data.CompanyID == companyID && data.User_ID.Equals(userName, StringComparison.CurrentCultureIgnoreCase)
                            orderby data.User_Domain
                            select data
                        );

                    var lstGroups = new System.Collections.Generic.List<string>();
                    foreach (User_Domain_Links data in linkedGroups)
                    {
                        lstGroups.Add(data.User_Domain);
                    }
                    return lstGroups.ToArray();

                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(fault);
            }
        }
        public string[] GetGroupUsers(string company, string groupName)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                   int companyID = GetCompanyID(context, company);				
                    // Mirror of GetUserGroups from the group side: it returns the user IDs of
                    // every link to groupName, sorted by user ID, or an empty array when the group
                    // has no links.
                    var linkedUsers =
                            (
                            from data in context.User_Domain_Links
                            where  data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)
                            orderby data.User_ID
                            select data
                        );

                    var uList = new System.Collections.Generic.List<string>();
                    foreach (User_Domain_Links data in linkedUsers)
                    {
                        uList.Add(data.User_ID);
                    }
                    return uList.ToArray();

                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(fault);
            }
        }
        public ZalviRoUserGroupLnk_wcf[] GetAllUserGroupLinks(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                   int companyID = GetCompanyID(context, company);				
                    // Every link of the company, sorted by group name only, so this query sets no
                    // order among the users of one group.
                    var linkedGroupNames =
                            (
                            from data in context.User_Domain_Links
                            where  data.CompanyID == companyID 
                            orderby data.User_Domain
                            select data
                        );

                    var lst = new System.Collections.Generic.List<ZalviRoUserGroupLnk_wcf>();
                    foreach (User_Domain_Links data in linkedGroupNames)
                    {
                        ZalviRoUserGroupLnk_wcf datawcf = new ZalviRoUserGroupLnk_wcf();
                        // Echoes the company name the caller passed in, not the stored ID.
                        datawcf.Company = company;
                        datawcf.UserID = data.User_ID;
                        datawcf.GroupName = data.User_Domain;
                        lst.Add(datawcf);
                    }
                    return lst.ToArray() ;
                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(fault);
            }
        }
 
        public void AddUserToGroup(string company, string groupName,string userName)
        {
            Init();
            if (bTraceLEO)
            {
                // The trace event is sent before the insert, so it goes out even when the insert
                // then fails; the catch block then adds an error event for the same group.
                SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName,"User/Add/" + userName);
            }
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                   int companyID = GetCompanyID(context, company);				
					// Nothing checks for an existing link, so calling this twice adds a second row
					// unless the database refuses it. The reserved columns are set to 0
					// explicitly.
					var newRow = new User_Domain_Links();
					newRow.CompanyID = companyID;
					newRow.User_Domain = groupName;
					newRow.User_ID = userName;
					newRow.dwReserved1 = 0;
					newRow.dwReserved2 = 0;
					context.User_Domain_Links.Add(newRow);
					context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    // Reports the failure with the same group and User/Add/ detail as the event
                    // sent before the try.
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group,groupName, fault, "User/Add/" + userName);
                }
                throw new FaultException(fault);
            }
        }
        public void SetUserGroups(string company, string username, string[] groups)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                   int companyID = GetCompanyID(context, company);				
                    // This query is deferred. It is enumerated by the trace comparison and again
                    // by RemoveRange, so both see the user's links as they stood before any
                    // change.
                    var linked =
                            (
                            from data in context.User_Domain_Links
                            where data.CompanyID == companyID &&
                                data.User_ID.Equals(username, StringComparison.CurrentCultureIgnoreCase)
                            select data
                        );
                    if (bTraceLEO)
                    {
                        // Set differences on lower-cased names. Groups to drop are the current
                        // ones minus the requested ones, groups to add are the reverse, and Union
                        // removes duplicates. Example: current Sales and HR with requested hr and
                        // IT give "Group/Delete/sales;Group/Add/it". Nothing is sent when the two
                        // sets match.
                        var currentGroups = from x in linked
                                            select x.User_Domain.ToLower();
                        var allGroups = from x in groups
                                        select x.ToLower();
                        var removed = currentGroups.Except(allGroups);
                        var added = allGroups.Except(currentGroups);

                        var arrSend = (from x in removed
                                       select "Group/Delete/" + x).Union
                                       (from x in added
                                        select "Group/Add/" + x
                                       ).ToArray();
                        if (arrSend != null && arrSend.Length > 0)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User, username, String.Join(";", arrSend));
                        }
                    }
                    // The old links are deleted and committed by the first SaveChanges, then the
                    // new ones are committed by a second. If the second save fails, the user is
                    // left with no links. Each entry of groups becomes one row, duplicates
                    // included, and an empty array leaves the user in no group.
                    if (linked != null)
                        context.User_Domain_Links.RemoveRange(linked);
                    context.SaveChanges();
                    foreach (var group in groups.ToList())
                    {
                        var newRow = new User_Domain_Links();
                        newRow.CompanyID = companyID;
                        newRow.User_Domain = group;
                        newRow.User_ID = username;
                        newRow.dwReserved1 = 0;
                        newRow.dwReserved2 = 0;
                        context.User_Domain_Links.Add(newRow);
                    }
                    context.SaveChanges();

                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    // The error detail is the fixed text Group/Set rather than the list of
                    // changes.
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User, username, fault, "Group/Set");
                }
                throw new FaultException(fault);
            }
        }
        public bool RemoveUserFromGroup(string company, string groupName, string userName)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    // Group and user are both matched under CurrentCultureIgnoreCase. Only the
                    // first matching row is taken, so where duplicate links exist, one call
                    // removes just one of them.
                    var linked =
                            (
                            from data in context.User_Domain_Links
                            where data.CompanyID == companyID && 
                                data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)
                                && data.User_ID.Equals(userName, StringComparison.CurrentCultureIgnoreCase)
                            select data
                        ).FirstOrDefault();
                    // When no link exists, the method returns false and sends no trace event. For
                    // a real removal the event is sent before SaveChanges.
                    if (linked != null)
                    {
                        if (bTraceLEO)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "User/Delete/" + userName);
                        }
                        context.User_Domain_Links.Remove(linked);
                        context.SaveChanges();
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, fault, "User/Delete/" + userName);
                }
                throw new FaultException(fault);
            }
        }
        public void SetGroupUsers(string company, string groupname, string[] users)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                   int companyID = GetCompanyID(context, company);				
                    // Same replace-all pattern as SetUserGroups, seen from the group side: the
                    // deferred query is read by the trace comparison and then by RemoveRange.
                    var linked =
                            (
                            from data in context.User_Domain_Links
                            where data.CompanyID == companyID &&
                                data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)
                            select data
                        );
                    if (bTraceLEO)
                    {
                        var currUsers = from x in linked
                                        select x.User_ID.ToLower();
                        var allUsers = from x in users
                                       select x.ToLower();
                        // removed keeps the stored spelling of User_ID, while added uses the
                        // lower-cased input, so traced names can differ in case. Both lists carry
                        // the Group/Delete/ and Group/Add/ prefixes followed by user IDs. Example:
                        // stored A1 and B2 with requested b2 and c3 give
                        // "Group/Delete/A1;Group/Add/c3".
                        var removed = from x in linked
                                      where !allUsers.Contains(x.User_ID.ToLower())
                                      select x.User_ID;
                        var added = from x in allUsers
                                    where !currUsers.Contains(x)
                                    select x;
                        var arrSend = (from x in removed
                                       select "Group/Delete/" + x).Union
                                       (from x in added
                                        select "Group/Add/" + x
                                       ).ToArray();

                        if (arrSend != null && arrSend.Length > 0)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupname, String.Join(";", arrSend));
                        }
                    }

                    // As in SetUserGroups, the deletes are committed before the inserts. Each
                    // entry of users becomes one row, duplicates included, and an empty array
                    // leaves the group with no members.
                    if (linked != null)
                        context.User_Domain_Links.RemoveRange(linked);
                    context.SaveChanges();
                    foreach (var user in users.ToList())
                    {
                        var newRow = new User_Domain_Links();
                        newRow.CompanyID = companyID;
                        newRow.User_Domain = groupname;
                        newRow.User_ID = user;
                        newRow.dwReserved1 = 0;
                        newRow.dwReserved2 = 0;
                        context.User_Domain_Links.Add(newRow);
                    }
                    context.SaveChanges();

                }
            }
            catch (Exception ex)
            {
                var fault = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupname, fault, "Group/Set");
                }
                throw new FaultException(fault);
            }
        }

    #endregion
    }
}
