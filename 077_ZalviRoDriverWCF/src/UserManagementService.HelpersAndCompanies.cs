/*
 * Serves the service's property-definition, Active Directory, company and group operations, plus
 * the helpers they share. Every public method here calls Init first; database work opens a fresh
 * CnDBAIEntities context per call and turns a company name into its numeric ID with GetCompanyID
 * before filtering rows. Failures are caught and rethrown as a plain FaultException whose text
 * comes from GetInnerExceptionsMessage. When bTraceLEO is set, the company and model-wide property
 * changes report a LEO audit event before the change and an error event when it fails. The AD
 * methods look up a property's stored AD attribute name and then read that attribute from the
 * directory.
 */
namespace ZalviRo.Driver.WCF
{
    using ZalviRo.Driver.WCF.Secure;
    using ZalviRo.LEO;
    using CsvHelper;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.DirectoryServices;
    using System.DirectoryServices.ActiveDirectory;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.ServiceModel;
    using System.Text;
    using System.Diagnostics;
    using ZalviRo.DataFormat.Converters;

    /// <summary>
    /// Service WCF principal - Includes Security, MenuBuilder
    /// </summary>
    public partial class UserManagementService : IZalviRoLogManager, Secure.ILastExports, OAuth2.IOAuth2Module,
        IFileManager, MenuBuilder.IMenuBuilderManager, Secure.IHomePage, Secure.IRSSFeeds,
        Secure.ISecure, Secure.IRights, Secure.IDDIs, Secure.IMenus, Secure.IProperties, Secure.ICompanies, Secure.IGroups,
        Secure.IUsers, Secure.IUsersGroups
    {
        #region INITIALIZATION & GENERAL PURPOSES METHODS

        /// <summary>
        /// Gets the property infos by identifier.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property identifier.</param>
        /// <returns></returns>
        public ZalviRoProperty_wcf GetPropertyInfosByID(string company, int propID)
        {
            // Runs the one-time startup step before any database access; every public entry point
            // in this class repeats this call.
            Init();

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    // An unknown company gives 0 here rather than a fault, so the property lookup
                    // simply finds nothing for it.
                    int nCompanyID = this.GetCompanyID(context, company);
                    var found = this.GetPropertyData(context, nCompanyID, propID);

                    // The "PropNotFound" fault thrown here is caught by the handler below and
                    // rewrapped, so callers get a plain FaultException whose message holds the
                    // original text but not this fault code.
                    return found == null
                        ? throw new FaultException("Property not found! (id=" + propID + ")", new FaultCode("PropNotFound"))
                        : this.GetZalviRoProperty(context, found);
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        /// <summary>
        /// Deletes every property row of the company whose Model equals propModel exactly.
        /// Properties restored as type 6 or 7 are stored with Model "#" (see RestoreProperty), so
        /// they match only when propModel is "#".
        /// </summary>
        public void DeleteModelProperties(string company, string propModel)
        {
            Init();

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    var nCompanyID = this.GetCompanyID(context, company);
                    var datas = context.ModParam.Where(data => data.CompanyID == nCompanyID && data.Model == propModel);

                    // The audit event is sent before the delete runs, so it is reported even when
                    // the delete then fails; the catch reports the failure separately.
                    if (bTraceLEO)
                        this.SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Property, "*", "Model/" + propModel);

                    // RemoveRange marks the queried rows as deleted; nothing reaches the database
                    // until SaveChanges on the next line.
                    context.ModParam.RemoveRange(datas);
                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                var error = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    this.SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Property, "*", error, "Model/" + propModel);

                throw new FaultException(error);
            }
        }
        /// <summary>
        /// Moves every property of the company from oldModel to newModel, matching oldModel
        /// exactly. Iterating the query loads and tracks the rows, each row's Model is changed in
        /// memory, and one SaveChanges writes them all.
        /// </summary>
        public void UpdatePropertiesModel(string company, string oldModel, string newModel)
        {
            Init();

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    var nCompanyID = this.GetCompanyID(context, company);
                    var datas = context.ModParam.Where(data => data.CompanyID == nCompanyID && data.Model == oldModel);

                    if (bTraceLEO)
                        this.SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Property, "*", "Model/" + oldModel + "/" + newModel);

                    foreach (var data in datas)
                        data.Model = newModel;

                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                var error = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    this.SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Property, "*", "Model/" + oldModel + "/" + newModel);

                throw new FaultException(error);
            }
        }
        /// <summary>
        /// Restores the property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propertyID">The property identifier.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyType">Type of the property.</param>
        /// <param name="propertyDesc">The property desc.</param>
        /// <param name="propertyModel">The property model.</param>
        /// <exception cref="FaultException"></exception>
        public void RestoreProperty(string company, int propertyID, string propertyName, int propertyType, string propertyDesc, string propertyModel)
        {
            // Re-creates a property row under its former numeric ID. The work runs in one
            // transaction on a context type that permits explicit identity values, so a failure
            // before Commit rolls back the insert.
            Init();

            using (var context = new CnDBAIEntitiesInsertIdentity())
            {
                using (var dbContextTransaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        int nCompanyID = this.GetCompanyID(context, company);
                        // IDENTITY_INSERT must be ON for ModParam, or SQL Server rejects the
                        // explicit value given to N_ below.
                        context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[ModParam] ON");

                        var modParam = new ModParamII { CompanyID = nCompanyID, N_ = propertyID, ParamName = propertyName };

                        // Types 6 and 7 are the ones IsADUserProperty and IsADGroupProperty test
                        // for. For them the model text goes into Description after a \x0001
                        // separator and Model becomes "#": desc "Mail", type 6, model "mail" gives
                        // Description "Mail\x0001" + "6\x0001mail". For other types, e.g. type 2,
                        // Description is "Mail\x00012" and Model keeps the given model.
                        if (propertyType == 6 || propertyType == 7)
                        {
                            modParam.Description = propertyDesc + "\x0001" + propertyType + "\x0001" + propertyModel;
                            modParam.Model = "#";
                        }
                        else
                        {
                            modParam.Description = propertyDesc + "\x0001" + propertyType;
                            modParam.Model = propertyModel;
                        }

                        context.ModParamIIs.Add(modParam);
                        context.SaveChanges();
                        // Identity insert is switched back OFF before Commit, after the row has
                        // been saved.
                        context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[ModParam] OFF");
                        dbContextTransaction.Commit();
                    }
                    catch (Exception e)
                    {
                        dbContextTransaction.Rollback();
                        throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                }
            }
        }
        /// <summary>
        /// Gets the ad user attribute list.
        /// </summary>
        /// <returns></returns>
        public string[] GetADUserAttrList()
        {
            // Lists the attribute names the forest schema defines for the "user" class, both
            // mandatory and optional, as GetAllProperties returns them.
            Init();
            var attrs = new List<string>();

            try
            {
                using (var schema = ActiveDirectorySchema.GetSchema(new DirectoryContext(DirectoryContextType.Forest)))
                {
                    var userClass = schema.FindClass("user");
                    foreach (ActiveDirectorySchemaProperty prop in userClass.GetAllProperties())
                        attrs.Add(prop.Name);
                }
            }
            catch (Exception e)
            {
                // Errors are only traced, not rethrown, so a caller gets whatever names were
                // gathered before the failure, often an empty array.
                Trace.WriteLine("*** ZalviRo.Driver.WFFC - Error in GetADGroupAttrList() - " + GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }

            return attrs.ToArray();
        }
        /// <summary>
        /// Gets the ad group attribute list.
        /// </summary>
        /// <returns></returns>
        public string[] GetADGroupAttrList()
        {
            // Same as GetADUserAttrList but for the schema's "group" class; failures are traced
            // and yield a partial or empty array.
            Init();
            var attrs = new List<string>();

            try
            {
                using (var schema = ActiveDirectorySchema.GetSchema(new DirectoryContext(DirectoryContextType.Forest)))
                {
                    var groupClass = schema.FindClass("group");
                    foreach (ActiveDirectorySchemaProperty prop in groupClass.GetAllProperties())
                        attrs.Add(prop.Name);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("*** ZalviRo.Driver.WFFC - Error in GetADGroupAttrList() - " + GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }

            return attrs.ToArray();
        }
        /// <summary>
        /// Determines whether [is AD user property] [the specified company].
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property identifier.</param>
        /// <returns>
        ///   <c>true</c> if [is AD user property] [the specified company]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsADUserProperty(string company, int propID)
        {
            Init();

            try
            {
                // A missing property makes GetPropertyInfosByID fault; that fault is caught below
                // and wrapped once more, so its message gains a second method prefix.
                var type = this.GetPropertyInfosByID(company, propID);
                return type.PropertyType == 6 ? true : false;
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        /// <summary>
        /// Determines whether [is ad group property] [the specified company].
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property identifier.</param>
        /// <returns>
        ///   <c>true</c> if [is ad group property] [the specified company]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsADGroupProperty(string company, int propID)
        {
            Init();

            try
            {
                var type = this.GetPropertyInfosByID(company, propID);
                // Type 7 marks an AD group property, the same code RestoreProperty and
                // GetADGroupPropertyValue test for.
                return type.PropertyType == 7 ? true : false;
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        /// <summary>
        /// Gets the ad user property value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property identifier.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public string GetADUserPropertyValue(string company, int propID, string user)
        {
            // Returns null when the property is not of type 6, an empty string when no user
            // matches or the user lacks the attribute, and otherwise every value of the attribute
            // joined with ";".
            Init();

            try
            {
                var prop = this.GetPropertyInfosByID(company, propID);

                if (prop.PropertyType != 6)
                    return null;

                // PropertyADAttr holds the name of the AD attribute to read, for instance one of
                // the names GetADUserAttrList returns.
                var group = prop.PropertyADAttr;
                var res = new List<string>();

                // rootDSE supplies defaultNamingContext, the domain's root distinguished name,
                // which becomes the base of the subtree search.
                using (var dir = new DirectoryEntry("LDAP://rootDSE"))
                {
                    using (var child = new DirectoryEntry("LDAP://" + dir.Properties["defaultNamingContext"][0]))
                    {
                        using (var search = new DirectorySearcher(child))
                        {
                            search.SearchScope = SearchScope.Subtree;
                            // The account name is escaped so characters such as * or ( in it match
                            // literally instead of changing the filter.
                            search.Filter = "(&(ObjectClass=user)(sAMAccountName=" + EscapeLdapFilterValue(user) + "))";
                            SearchResult result = search.FindOne();

                            if (result != null)
                            {
                                // A multi-valued attribute yields one string per value: two values
                                // "CN=A" and "CN=B" become "CN=A;CN=B".
                                if (result.Properties.Contains(group))
                                {
                                    foreach (var gs in result.Properties[group])
                                        res.Add(gs.ToString());
                                }
                            }

                            return string.Join(";", res);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        /// <summary>
        /// Gets the ad group property value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property identifier.</param>
        /// <param name="group">The group.</param>
        /// <returns></returns>
        public string GetADGroupPropertyValue(string company, int propID, string group)
        {
            // Group counterpart of GetADUserPropertyValue: null unless the property is type 7, an
            // empty string when the group or attribute is absent, else the attribute's values
            // joined with ";".
            Init();

            try
            {
                var prop = this.GetPropertyInfosByID(company, propID);

                if (prop.PropertyType != 7)
                    return null;

                var member = prop.PropertyADAttr;
                var res = new List<string>();

                using (var dir = new DirectoryEntry("LDAP://rootDSE"))
                {
                    using (var child = new DirectoryEntry("LDAP://" + dir.Properties["defaultNamingContext"][0]))
                    {
                        using (var search = new DirectorySearcher(child))
                        {
                            search.SearchScope = SearchScope.Subtree;
                            // Matches the group by its sAMAccountName, escaped the same way as for
                            // users.
                            search.Filter = "(&(ObjectClass=group)(sAMAccountName=" + EscapeLdapFilterValue(group) + "))";
                            SearchResult result = search.FindOne();

                            if (result != null)
                            {
                                if (result.Properties.Contains(member))
                                {
                                    foreach (var gs in result.Properties[member])
                                        res.Add(gs.ToString());
                                }
                            }

                            return string.Join(";", res);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #endregion

#region *** GENERAL USE METHODS ***

        /// <summary>
        /// Escapes a value for use inside an LDAP search filter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static string EscapeLdapFilterValue(string value)
        {
            // Null and empty strings are returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;

            var sb = new StringBuilder();

            // Each character is handled once and replaced by its \hh hex form, so escapes already
            // written are never escaped again: "a*(b)" becomes "a\2a\28b\29".
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the inner exception.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns></returns>
        private Exception GetInnerException(Exception e)
        {
            // Walks from the first inner exception down to the deepest one and returns that
            // innermost exception.
            var ie = e.InnerException;

            while (ie.InnerException != null)
                ie = ie.InnerException;

            return ie;
        }
        /// <summary>
        /// Gets the inner exceptions message.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="className"></param>
        /// <returns></returns>
        private string GetInnerExceptionsMessage(Exception e, string methodName, string className = null)
        {
            // The base text comes from the ZalviRo.Core GetMessage extension; the loop below then
            // puts each inner message in front of it.
            var eMessage = ZalviRo.Core.Exceptions.Extensions.GetMessage(e, true, 5, true, true, 0);

            // Each step puts the deeper message first. For e with inner B whose inner is C: after
            // one pass "B --- X", after two "C --- B --- X", where X is the base text.
            while (e.InnerException != null)
            {
                e = e.InnerException;
                eMessage = e.Message + " --- " + eMessage;
            }

            // With className given the result reads "Class.Method() exception: ..."; with null or
            // blank className the dot is left out, and a null className adds nothing to the text.
            return className + (string.IsNullOrWhiteSpace(className) ? string.Empty : ".")
                + methodName + "() exception: " + eMessage;
        }
        /// <summary>
        /// Gets the last inner exception message.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns></returns>
        private string GetLastInnerExceptionMessage(Exception e)
        {
            // Returns the message of the deepest inner exception, or e's own message when it has
            // no inner exception.
            while (e.InnerException != null)
                e = e.InnerException;

            return e.Message;
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        private void Init()
        {
            // oLock and bInitDone are shared state: the lock lets only one thread test and set the
            // flag, so RemoveAllLocks runs at most once per bInitDone reset, before any request
            // proceeds.
            lock (oLock)
            {
                if (!bInitDone)
                {
                    Trace.WriteLine("UserManagementService::Init() => removing all locks...");

                    this.RemoveAllLocks();
                    // The flag is set only after RemoveAllLocks returns; if that call throws, the
                    // next call to Init tries again.
                    bInitDone = true;
                }
            }
        }

        /// <summary>
        /// Updates the primary key value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="table_name">Name of the table.</param>
        /// <param name="column_name">Name of the column.</param>
        /// <param name="old_value">The old value.</param>
        /// <param name="new_value">The new value.</param>
        /// <returns></returns>
        private int UpdatePrimaryKeyValue(CnDBAIEntities context, string table_name, string column_name, string old_value, string new_value)
        {
            // Each single quote in both values is doubled before the call, e.g. "l'usine" becomes
            // "l''usine". A null old_value or new_value throws NullReferenceException here.
            return context.UpdatePrimaryKeyValue(table_name, column_name, old_value.Replace("'", "''"), new_value.Replace("'", "''"));
        }

        /// <summary>
        /// Checks the user exists.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <param name="userID">The user identifier.</param>
        /// <exception cref="FaultException">User not found!</exception>
        private void CheckUserExists(CnDBAIEntities context, int companyID, string userID)
        {
            // Only existence is checked; the method returns normally when a row of the company has
            // this user ID and faults with code "UserNotFound" otherwise.
            var user = context.Users.Where(data => data.CompanyID == companyID && data.User_ID.Equals(userID, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

            if (user == null)
                throw new FaultException("User not found!", new FaultCode("UserNotFound"));
        }
        /// <summary>
        /// Checks the group exists.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <exception cref="FaultException">Group not found!</exception>
        private void CheckGroupExists(CnDBAIEntities context, int companyID, string groupName)
        { 
            // Groups are rows of User_Domains, matched by company and User_Domain name; a miss
            // faults with code "GroupNotFound".
            var group = context.User_Domains.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

            if (group == null)
                throw new FaultException("Group not found!", new FaultCode("GroupNotFound"));
        }
        /// <summary>
        /// Gets the company identifier.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="company">The company.</param>
        /// <returns></returns>
        private int GetCompanyID(CnDBAIEntities context, string company)
        {
           // Returns 0 when no company has this name, since FirstOrDefault on int yields its
           // default; callers then filter on CompanyID 0 instead of faulting.
           return context.Companies.Where(data => data.CompanyName.Equals(company, StringComparison.CurrentCultureIgnoreCase)).Select(data => data.CompanyID).FirstOrDefault();
        }
        /// <summary>
        /// Gets the name of the company.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        /// <exception cref="FaultException"></exception>
        private string GetCompanyName(CnDBAIEntities context, int companyID)
        {
            // Unlike GetCompanyID, an unknown ID is a fault rather than a default value.
            var company = context.Companies.Where(data => data.CompanyID == companyID).Select(data => data.CompanyName).FirstOrDefault();

            if (company == null)
                throw new FaultException("Company ID not found! (" + companyID + ")");

            return company;
        }
        /// <summary>
        /// Gets the menu identifier.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <param name="menuName">Name of the menu.</param>
        /// <returns></returns>
        private int GetMenuID(CnDBAIEntities context, int companyID, string menuName)
        {
            // A menu is found by its Description text within the company; 0 when none matches.
            return context.Menus.Where(data => data.CompanyID == companyID && data.Description.Equals(menuName, StringComparison.CurrentCultureIgnoreCase)).Select(data => data.MenuID).FirstOrDefault();
        }
        /// <summary>
        /// Gets the name of the menu.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <param name="menuID">The menu identifier.</param>
        /// <returns></returns>
        private string GetMenuAlias(CnDBAIEntities context, int companyID, int menuID)
        {
            // Reverse of GetMenuID: gives the menu's Description, or null when the ID is not found
            // in the company.
            return context.Menus.Where(data => data.CompanyID == companyID && data.MenuID == menuID).Select(data => data.Description).FirstOrDefault();
        }

        /// <summary>
        /// Sends the leo secure event.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="action">The action.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="itemProperty">The item property.</param>
        private void SendLeoSecureEvent(DateTime dt, SecureLeoXmlEvent.SecureAction action, SecureLeoXmlEvent.SecureItemType itemType, string itemName, string itemProperty = null)
        {
            // custom header sent by client
            int idx = OperationContext.Current.OutgoingMessageHeaders.FindHeader("user", "zalviro.dal.service");
            // Reads the user and connection ID from the custom headers in the
            // "zalviro.dal.service" namespace. FindHeader gives -1 when a header is absent, and
            // GetHeader then throws.
            string userName = OperationContext.Current.OutgoingMessageHeaders.GetHeader<string>(idx);
            // The connection ID is read the same way as the user name, from the "cnxid" header in
            // the same namespace.
            idx = OperationContext.Current.OutgoingMessageHeaders.FindHeader("cnxid", "zalviro.dal.service");
            string cnxID = OperationContext.Current.OutgoingMessageHeaders.GetHeader<string>(idx);

            // The event uses the SECURE_CHANGE_EVENTID identifier and carries the user, the
            // connection ID, the action, the item type, the item name and the optional property
            // name.
            var leo = new SecureLeoXmlEvent(
                SecureLeoXmlEvent.SECURE_CHANGE_EVENTID, DateTime.UtcNow, userName, cnxID,
                action,
                itemType,
                itemName,
                itemProperty,
                null, D7LOGSeverity.D7LOG_DEBUG);

            // Change events are reported at debug severity.
            leo.ReportEventXML(D7LOGSeverity.D7LOG_DEBUG);
        }

        /// <summary>
        /// Sends the leo secure error.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="action">The action.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="error">The error.</param>
        /// <param name="itemProperty">The item property.</param>
        private void SendLeoSecureError(DateTime dt, SecureLeoXmlEvent.SecureAction action, SecureLeoXmlEvent.SecureItemType itemType, string itemName, string error, string itemProperty = null)
        {
            // custom header sent by client
            int idx = OperationContext.Current.OutgoingMessageHeaders.FindHeader("user", "zalviro.dal.service");
            // Uses the same user and connection headers as SendLeoSecureEvent.
            string userName = OperationContext.Current.OutgoingMessageHeaders.GetHeader<string>(idx);
            idx = OperationContext.Current.OutgoingMessageHeaders.FindHeader("cnxid", "zalviro.dal.service");
            string cnxID = OperationContext.Current.OutgoingMessageHeaders.GetHeader<string>(idx);

            var leo = new SecureLeoXmlEvent(
                SecureLeoXmlEvent.SECURE_CHANGE_EVENTID, DateTime.UtcNow, userName, cnxID,
                action, itemType, itemName,
                itemProperty,
                null, D7LOGSeverity.D7LOG_DEBUG);

            // Error events use the same event ID as change events but are reported at warning
            // severity, which sets them apart in the log.
            leo.ReportEventXML(D7LOGSeverity.D7LOG_WARNING);
        }

        /// <summary>
        /// Gets the changed columns.
        /// </summary>
        /// <param name="obj1">The obj1.</param>
        /// <param name="obj2">The obj2.</param>
        /// <returns></returns>
        private string GetChangedColumns(Object obj1, Object obj2)
        {
            // Reads every public property of User_Domains from both objects and keeps the names
            // whose values differ by object.Equals. Both arguments must be User_Domains instances,
            // or GetValue throws.
            var props = typeof(User_Domains).GetProperties()
                        .Where(property => !Equals(property.GetValue(obj1), property.GetValue(obj2)))
                        .Select(property => property.Name)
                        .ToList();

            // Names are joined with ";" in the order reflection returns them, e.g.
            // "Description;Actived"; an empty string means no property differs.
            return string.Join(";", props);
        }

#endregion

#region *** Companies & Groups & Users & Menus methods ***

        /// <summary>
        /// Gets the name of the default company.
        /// </summary>
        /// <returns></returns>
        public string GetDefaultCompanyName()
        {
            // Returns null when no company is flagged IsDefault. There is no try/catch here, so
            // database errors reach the caller unwrapped.
            Init();
            string comp = null;

            using (var context = new CnDBAIEntities())
            {
                // If several rows are flagged, the first one the query returns is used.
                var datas = context.Companies.Where(data => data.IsDefault == true).FirstOrDefault();

                if (datas != null)
                    comp = datas.CompanyName;
            }

            return comp;
        }
        /// <summary>
        /// Gets the services configuration.
        /// </summary>
        /// <returns></returns>
        public ZalviRo.Driver.WCF.Secure.ZalviRoCompany_wcf[] GetCompanies()
        {
            Init();

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    // Each Companies row becomes one entry carrying only its name and active flag.
                    var companies = context.Companies.Select(data => data);
                    var res = new List<ZalviRoCompany_wcf>();

                    foreach (var company in companies)
                    {
                        ZalviRoCompany_wcf sc = default(ZalviRoCompany_wcf);
                        sc.CompanyName = company.CompanyName;
                        sc.IsActive = company.Actived;

                        res.Add(sc);
                    }

                    return res.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        /// <summary>
        /// Adds the new company.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="bActive">if set to <c>true</c> [b active].</param>
        /// <exception cref="FaultException">A company with the same name already exists!</exception>
        public void AddNewCompany(string company, bool bActive)
        {
            // Creates a company under a name not already in use; a duplicate faults with code
            // "CompanyAlreadyExists", which the catch below rewraps into a plain FaultException.
            Init();

            // The create event is reported before the attempt, so it appears even for a duplicate
            // or a failed save; the catch reports the error as well.
            if (bTraceLEO)
                SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Company, company);

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    var ret = context.Companies.Where(data => data.CompanyName == company && data.CompanyName.Equals(company, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (ret == null)
                    {
                        // Only the first company is stored with IsDefault set to true.
                        ret = new ZalviRo.Driver.WCF.Companies { CompanyName = company, Actived = bActive, IsDefault = !context.Companies.Any(data => data.IsDefault), Description = string.Empty, dwReserved = 0 };
                        context.Companies.Add(ret);
                        context.SaveChanges();
                    }
                    else
                        throw new FaultException("A company with the same name already exists!", new FaultCode("CompanyAlreadyExists"));
                }
            }
            catch (Exception e)
            {
                var error = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    this.SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Company, company, error);

                throw new FaultException(error);
            }
        }
        /// <summary>
        /// Removes the company.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <returns></returns>
        public bool RemoveCompany(string company)
        {
            // Returns false, without a fault, when no company has the name; true once the row is
            // deleted.
            Init();

            if (bTraceLEO)
                this.SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Company, company);

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    // The name is matched case-insensitively in the current culture, as in
                    // RenameCompany and SetCompanyIsActive.
                    var ret = context.Companies.Where(data => data.CompanyName.Equals(company, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (ret != null)
                    {
                        context.Companies.Remove(ret);
                        context.SaveChanges();
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                var error = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    this.SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Company, company, error);

                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
        /// <summary>
        /// Renames the company.
        /// </summary>
        /// <param name="oldCompanyName">Old name of the company.</param>
        /// <param name="newCompanyName">New name of the company.</param>
        /// <exception cref="FaultException">Company not found!</exception>
        public void RenameCompany(string oldCompanyName, string newCompanyName)
        {
            // Only the CompanyName column changes; other tables refer to companies by CompanyID
            // from GetCompanyID, so their rows stay linked to the renamed company.
            Init();

            if (bTraceLEO)
                this.SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Company, oldCompanyName,
                                        "CompanyName");

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    // An unknown old name faults with code "CompanyNotFound", which the catch
                    // below rewraps.
                    var ret = context.Companies.Where(data => data.CompanyName.Equals(oldCompanyName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (ret != null)
                    {
                        ret.CompanyName = newCompanyName;
                        context.SaveChanges();
                    }
                    else
                        throw new FaultException("Company not found!", new FaultCode("CompanyNotFound"));
                }
            }
            catch (Exception e)
            {
                var error = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                    this.SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Company, oldCompanyName,
                                         error,
                                        "CompanyName");

                throw new FaultException(error);
            }
        }
        /// <summary>
        /// Sets the company is active.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="bActive">if set to <c>true</c> [b active].</param>
        /// <exception cref="FaultException">Company not found!</exception>
        public void SetCompanyIsActive(string company, bool bActive)
        {
            // Sets the Actived flag of the named company; an unknown name faults, then the fault
            // is rewrapped and reported as an error event.
            Init();

            if (bTraceLEO)
                this.SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Company, company,
                                        "Actived");

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    var ret = context.Companies.Where(data => data.CompanyName.Equals(company, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (ret != null)
                    {
                        ret.Actived = bActive;
                        context.SaveChanges();
                    }
                    else
                        throw new FaultException("Company not found!", new FaultCode("CompanyNotFound"));
                }
            }
            catch (Exception e)
            {
                var error = GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                    this.SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Company, company, error, "Actived");

                throw new FaultException(error);
            }
        }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <returns></returns>
        public ZalviRo.Driver.WCF.Secure.ZalviRoGroup_wcf[] GetGroups(string company)
        {
            // Returns the company's groups sorted by name; an unknown company resolves to ID 0 and
            // so usually gives an empty array.
            Init();

            try
            {
                using (var context = new CnDBAIEntities())
                {
                    var companyID = this.GetCompanyID(context, company);

                    var groups = context.User_Domains.Where(data => data.CompanyID == companyID).OrderBy(data => data.User_Domain);
                    var res = new List<ZalviRoGroup_wcf>();

                    foreach (var group in groups)
                    {
                        ZalviRoGroup_wcf sg = default(ZalviRoGroup_wcf);
                        sg.GroupCompany = company;
                        sg.GroupName = group.User_Domain;
                        // Supervisor and Actived are read with .Value, so a null in either column
                        // throws InvalidOperationException, which the catch turns into a
                        // FaultException.
                        sg.IsSuperAdmin = group.Supervisor.Value;
                        sg.IsActive = group.Actived.Value;
                        // GroupCompany echoes the caller's company text as given, not the spelling
                        // stored in the database.
                        sg.GroupDescription = group.Description;
                        res.Add(sg);
                    }

                    return res.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

#endregion
    }
}
