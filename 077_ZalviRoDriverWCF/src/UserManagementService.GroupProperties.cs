/*
 * Reads and writes property definitions (ModParam) and their stored values for groups
 * (ModParamValue, keyed by CompanyID, property ID N_ and User_Domain) through a CnDBAIEntities
 * context, as part of the UserManagementService partial class. Each public method calls Init,
 * opens its own context, turns the company name into an ID with GetCompanyID and, for most group
 * calls, runs CheckGroupExists before touching data. Writes are staged on the context and
 * committed by one SaveChanges at the end of the call. When bTraceLEO is set, changes are reported
 * with SendLeoSecureEvent and failures with SendLeoSecureError. Any exception leaves as a
 * FaultException whose text comes from GetInnerExceptionsMessage.
 */
using System;
using System.ServiceModel;
using System.DirectoryServices;
using System.Linq;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Collections.Generic;
using ZalviRo.Configuration;
using ZalviRo.Driver.WCF.Secure;
using System.Net.Mail;
using System.Data.Entity.Validation;
using System.Security.Principal;
using System.Data.SqlTypes;
using ZalviRo.Driver.WCF.OAuth2;
using ZalviRo.Driver.WCF.MenuBuilder;


namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager, ILastExports, IOAuth2Module, IFileManager, IMenuBuilderManager, IHomePage, IRSSFeeds, ISecure, IRights, IDDIs, IMenus, IProperties, ICompanies, IGroups, IUsers, IUsersGroups
    {
        #region IGroups Membri di

        /// <summary>
        /// Returns one entry per property definition of the company, each filled with this group's
        /// stored value. The definition is turned into a ZalviRoProperty_wcf by GetZalviRoProperty,
        /// and then a separate query looks up the group's value row for it.
        /// </summary>
        public ZalviRoProperty_wcf[] GetGroupProperties(string company, string groupName, bool bModel)
        {
            // Init runs before the try block, so an exception thrown by Init is not turned into a
            // FaultException here.
            Init();
            try
            {
                using(CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    CheckGroupExists(context, companyID, groupName);
                    // When bModel is true every definition of the company is returned; when false
                    // only those whose Model is "#" are.
                    IQueryable<ModParam> props = context.ModParam.Where(data => data.CompanyID == companyID && (bModel || data.Model == "#"));
                    List<ZalviRoProperty_wcf> results = new List<ZalviRoProperty_wcf>();
                    // The loop issues one extra value query per definition, so the cost grows with
                    // the size of the company's property table.
                    foreach(ModParam prop in props)
                    {
                        ZalviRoProperty_wcf propItem = GetZalviRoProperty(context, prop);
                        var propValue = context.ModParamValue.Where(data => data.CompanyID == companyID && data.N_ == prop.N_ && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                        // A missing value row gives a null PropertyValue, not an empty string, so
                        // callers can tell an unset property from one set to "".
                        if(propValue != null)
                            propItem.PropertyValue = propValue.Value;
                        else
                            propItem.PropertyValue = null;
                        results.Add(propItem);
                    }
                    return results.ToArray();
                }
            }
            catch(Exception ex)
            {
                // Every failure, including one raised by GetCompanyID or CheckGroupExists, is
                // reported as a FaultException whose text names this method and its declaring
                // type.
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns true when at least one value row exists for this group and property ID. There is
        /// no CheckGroupExists call here, so an unknown group name simply yields false instead of
        /// going through the group check.
        /// </summary>
        public bool PropertyByIDHasGroupValue(string company, string groupname, int propID)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    return context.ModParamValue.Where(data => data.CompanyID == companyID && data.N_ == propID && data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault() != null;
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns the group's stored value for one property ID. ItemID is taken from the stored
        /// User_Domain, which may differ in letter case from the groupname argument.
        /// </summary>
        public ZalviRoPropertyValue_wcf GetGroupPropertyByIDValue(string company, string groupname, int propID)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    ModParamValue propData = context.ModParamValue.Where(data => data.CompanyID == companyID && data.N_ == propID && data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    // A missing row raises a FaultException inside the try block, so it also
                    // passes through the catch below, which wraps it in a new FaultException built
                    // from GetInnerExceptionsMessage.
                    if (propData != null)
                        return new ZalviRoPropertyValue_wcf() { ItemID = propData.User_Domain, PropertyValue = propData.Value };
                    else
                        throw new FaultException("Property value not found! (id=" + propID.ToString() + ")", new FaultCode("PropValueNotFound"));
                }
            }
            catch(Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Deletes this group's value for the property identified by model and name; the definition
        /// itself and other groups' values stay. Returns true only when a value row was actually
        /// deleted.
        /// </summary>
        public bool RemoveGroupProperty(string company, string groupName, string propName,
            string propModel)
        {
            int companyID;
            int propID;

            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(context, company);
                    CheckGroupExists(context, companyID, groupName);

                    // GetPropertyID signals an unknown model/name pair with -1, and that case
                    // returns false without writing anything.
                    propID = GetPropertyID(context, companyID, propModel, propName);
                    if (propID == -1)
                        return false;

                    ModParamValue modValue = context.ModParamValue.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)
                                        && data.N_ == propID).FirstOrDefault();
                    if(modValue != null)
                    {
                        // The audit event is sent before SaveChanges, so if the save fails both
                        // this event and the error event from the catch block are sent.
                        if (bTraceLEO)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Property/Delete/" + propName);
                        }

                        context.ModParamValue.Remove(modValue);
                        context.SaveChanges();
                        return true;
                    }

                    return false; 
                }
            }
            catch (Exception ex)
            {
                // The message is built once and used for both the audit error and the fault, so
                // the two always match.
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Property/Delete/" + propName);
                }
                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Same as RemoveGroupProperty, but the property is given by ID, so no name-to-ID lookup is
        /// needed; -1 is treated as "no property", the same value GetPropertyID uses when nothing
        /// matches.
        /// </summary>
        public bool RemoveGroupPropertyByID(string company, string groupName, int propID)
        {
            int companyID;

            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(context, company);
                    CheckGroupExists(context, companyID, groupName);

                    if (propID == -1)
                        return false;

                    ModParamValue modValue = context.ModParamValue.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)
                                        && data.N_ == propID).FirstOrDefault();
                    if (modValue != null)
                    {
                        if (bTraceLEO)
                        {
                            // The property name for the audit text is read through the value row's
                            // ModParam navigation property, because only the ID was passed in.
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Property/Delete/" + modValue.ModParam.ParamName);
                        }

                        context.ModParamValue.Remove(modValue);
                        context.SaveChanges();
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    // This error text has no property name, since the name is only known after the
                    // value row has been loaded.
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Property/Delete");
                }
                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Shared upsert for one group value; it only stages changes on the given context and the
        /// caller must call SaveChanges. A null propValue means delete, an existing row is updated
        /// in place, and a missing row is added. propName is used only for the audit text.
        /// </summary>
        private void __SetGroupPropertyValue(CnDBAIEntities context, int companyID, string groupName, int propID, string propValue, string propName)
        {
            ModParamValue modValue = context.ModParamValue.Where(data => data.CompanyID == companyID && data.User_Domain.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)
                                        && data.N_ == propID).FirstOrDefault();

            // Null removes the row when there is one and does nothing otherwise; an empty string
            // is not null, so it is stored as a value.
            if (propValue == null)
            {
                if (modValue != null)
                {
                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Property/Delete/" + propName);
                    }
                    context.ModParamValue.Remove(modValue);
                }

                return;
            }
            
            // Audit rules: "Add" when no row exists yet, "Change" only when the stored string
            // differs, and no event when the new value equals the old one.
            if (bTraceLEO)
            {
                if (modValue == null)
                {
                    SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Property/Add/" + propName);
                }
                else if (modValue.Value != propValue)
                {
                    SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, "Property/Change/" + propName);
                }
            }
            // A new row gets property ID, company and the group name exactly as passed in; the
            // value is set below for both the new and the existing row.
            if (modValue == null)
            {
                modValue = new ModParamValue();
                modValue.N_ = propID;
                modValue.CompanyID = companyID;
                modValue.User_Domain = groupName;
                context.ModParamValue.Add(modValue);
            }
            else if (context.Entry(modValue).State == System.Data.Entity.EntityState.Deleted)
            {
                context.Entry(modValue).State = System.Data.Entity.EntityState.Modified;
            }
            modValue.Value = propValue;
        }

        /// <summary>
        /// Sets one group value, with the property found by model and name; the helper stages the
        /// change and the single SaveChanges below commits it.
        /// </summary>
        public void SetGroupPropertyValue(string company, string groupName, string propName,
            string propModel, string propValue)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    CheckGroupExists(context, companyID, groupName);

                    int propID = GetPropertyID(context, companyID, propModel, propName);

                    __SetGroupPropertyValue(context, companyID, groupName, propID, propValue, propName);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Property/Set/" + propName);
                }
                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Same as SetGroupPropertyValue, but by property ID. GetPropertyName is looked up only to
        /// supply the name for the audit text.
        /// </summary>
        public void SetGroupPropertyByIDValue(string company, string groupName, 
            int propID, string propValue)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    CheckGroupExists(context, companyID, groupName);

                    __SetGroupPropertyValue(context, companyID, groupName, propID, propValue, GetPropertyName(context, propID));
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupName, sMsg, "Property/Set");
                }
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Replaces the group's set of values: every existing value whose definition has Model "#"
        /// is deleted, then one new row is added for each supplied property. Values of definitions
        /// with other models are not deleted by this call.
        /// </summary>
        public void SetGroupProperties(string company, string groupname, ZalviRoProperty_wcf[] properties)
        {
            int companyID;

            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(context, company);
                    CheckGroupExists(context, companyID, groupname);

                    // The query is deferred, so it is run again each time it is used: by the audit
                    // comparison and by RemoveRange.
                    var existingData = (from data in context.ModParamValue
                                        join data2 in context.ModParam
                                        on data.N_ equals data2.N_
                                        where data.CompanyID == companyID && data.User_Domain.Equals(groupname, StringComparison.CurrentCultureIgnoreCase)
                                        && data2.Model == "#"
                                        select data);  // This can be recreated from IDs but creates a compound SQL query for each ID and is heavy on large properties tables

                    // Example: stored A=1, B=2 and sent B=3, C=4. compareAllProps is {A},
                    // compareSentProps is {C}, updtPropNames is {B}, and "B/2" is not among the
                    // sent "B/3", "C/4", so B counts as changed. One event is sent:
                    // "Property/Delete/A;Property/Add/C;Property/Change/B".
                    if(bTraceLEO)   // Send events only if necessary
                    {
                        var paramNames = existingData.Select(x => x.ModParam.ParamName);

                        // Except works on sets, so a name repeated in the input or in the stored
                        // rows appears only once in the audit text.
                        var compareAllProps = paramNames.Except(properties.Select(x => x.PropertyName));
                        var compareSentProps = properties.Select(x => x.PropertyName).Except(paramNames);
                        var groupPropsFullDesc = properties.Select(x => x.PropertyName + "/" + x.PropertyValue);

                        var updtPropNames = paramNames.Except(compareAllProps).Except(compareSentProps);

                        // A property counts as changed when its name is in both sets but its
                        // "name/value" pair was not sent; an identical pair produces no event.
                        var updtData = existingData.Where(x => updtPropNames.Contains(x.ModParam.ParamName) && !groupPropsFullDesc.Contains(x.ModParam.ParamName + "/" + x.Value)).Select(x => x.ModParam.ParamName);

                        var descriptions = compareAllProps.Select(x => "Property/Delete/" + x).Union(compareSentProps.Select(x => "Property/Add/" + x)).Union(updtData.Select(x => "Property/Change/" + x)).ToArray();

                        // No event is sent when the stored and sent sets are identical.
                        if(descriptions.Length > 0)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupname, string.Join(";", descriptions));
                        }
                    }

                    if (existingData != null)
                    {
                        // The old rows are only marked for deletion here; deletions and inserts
                        // are committed together by the single SaveChanges, so a failed save
                        // leaves the previous values in place.
                        context.ModParamValue.RemoveRange(existingData);
                    }

                    // GetPropertyID is called once per supplied property, and its result is used
                    // as the row's N_ as it comes back.
                    foreach (ZalviRoProperty_wcf prop in properties.ToList())
                    {
                        int propID = GetPropertyID(context, companyID, prop.PropertyModel, prop.PropertyName);
                        ModParamValue modValue = new ModParamValue();
                        modValue.N_ = propID;
                        modValue.CompanyID = companyID;
                        modValue.User_Domain = groupname;
                        modValue.Value = prop.PropertyValue;
                        context.ModParamValue.Add(modValue);
                    }

                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Group, groupname, sMsg, "Property/Set");
                }
                throw new FaultException(sMsg);
            }
        }

        
        /// <summary>
        /// Maps every stored group value of the company through GetZalviRoPropGroupValue. There is
        /// no group check, and the result is an empty array when the company has no values.
        /// </summary>
        public ZalviRoPropertyValue_wcf[] GetAllGroupsProperties(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    // Returns every group's values for the company with no model filter.
                    // GetZalviRoPropGroupValue is called once per row on the open context.
                    IQueryable<ModParamValue> existingData = context.ModParamValue.Where(data => data.CompanyID == companyID);

                    List<ZalviRoPropertyValue_wcf> zalviRoValues = new List<ZalviRoPropertyValue_wcf>();
                    foreach(ModParamValue value in existingData)
                    {
                        ZalviRoPropertyValue_wcf zalviRoValue = GetZalviRoPropGroupValue(context, value);
                        zalviRoValues.Add(zalviRoValue);
                    }

                    return zalviRoValues.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #endregion

        #region IProperties Membri di

        /// <summary>
        /// Deletes a property definition found by model and name, together with all of its group
        /// values and user values in this company; returns false when the definition does not
        /// exist.
        /// </summary>
        public bool RemoveProperty(string company, string propName, string propModel)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    // GetPropertyData returns null for an unknown model/name pair, and that is the
                    // only case that returns false.
                    ModParam propData = GetPropertyData(context, companyID, propModel, propName);
                    if (propData == null)
                        return false;

                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Property, propName);
                    }

                    // Group values and user values are marked for removal in the same context as
                    // the definition, so the single SaveChanges deletes all of them together or
                    // none.
                    var existingData = context.ModParamValue.Where(data => data.CompanyID == companyID
                            && data.N_ == propData.N_);
                    context.ModParamValue.RemoveRange(existingData);

                    var existingUserData = context.ModParamUserValue.Where(data => data.CompanyID == companyID
                            && data.N_ == propData.N_);
                    context.ModParamUserValue.RemoveRange(existingUserData);

                    context.ModParam.Remove(propData);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Property, propName, sMsg);
                }
                throw new FaultException(sMsg);
            }
            // Reached only after the save has succeeded; every failure leaves through the catch as
            // a FaultException.
            return true;
        }

        /// <summary>
        /// Same as RemoveProperty, but the definition is found by ID; its stored name is used for
        /// the audit event.
        /// </summary>
        public bool RemovePropertyByID(string company, int propID)
        {
            int companyID;

            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(context, company);

                    ModParam propData = GetPropertyData(context, companyID, propID);
                    if (propData == null)
                        return false;

                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Property, propData.ParamName);
                    }

                    var existingData = context.ModParamValue.Where(data => data.CompanyID == companyID && data.N_ == propID);
                    context.ModParamValue.RemoveRange(existingData);

                    var existingUserData = context.ModParamUserValue.Where(data => data.CompanyID == companyID && data.N_ == propID);
                    context.ModParamUserValue.RemoveRange(existingUserData);

                    context.ModParam.Remove(propData);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Delete, SecureLeoXmlEvent.SecureItemType.Property, sMsg);
                }
                throw new FaultException(sMsg);
            }
            return true;
        }

        /// <summary>
        /// Changes the Model of the first definition in the company whose name matches, whatever
        /// its current model. Nothing happens when no definition matches, and no error is raised.
        /// </summary>
        public void SetPropertyModel(string company, string propName, string propModel)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    // If several definitions share the name under different models, FirstOrDefault
                    // picks one of them and only that one is changed.
                    ModParam propData = context.ModParam.Where(data => data.CompanyID == companyID && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (propData != null)
                    {
                        if (bTraceLEO)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Property, propName, "Model");
                        }
                        propData.Model = propModel;
                        context.SaveChanges();
                    }
                }
            }
            catch(Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Property, propName, sMsg, "Model");
                }
                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// Rewrites a definition's name, model and packed Description. Description holds the
        /// description and the type, plus the AD attribute for types 6 and 7, separated by the
        /// character with code 1.
        /// </summary>
        public void UpdatePropertyInfosByID(string company, int propID, string propName, string propModel, string propDesc, 
            int propType, string propADAttr)
        {
            int companyID;

            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(context, company);
                    ModParam existingProp = GetPropertyData(context, companyID, propID);

                    if (existingProp != null)
                    {
                        bool bDeleteValues = false;
                        // For types 6 and 7 the AD attribute is stored and all group and user
                        // values of the property are deleted.
                        if (propType == 6 || propType == 7) 
                            bDeleteValues = true;

                        if (bTraceLEO)
                        {
                            List<string> diffs = new List<string>();
                            // Split on character code 1 to compare with the stored parts; desc[0]
                            // always exists, and a missing second part counts as a type change.
                            string[] desc = existingProp.Description.Split(new char[] { Convert.ToChar(1) });
                            if (propDesc != desc[0])
                            {
                                diffs.Add("Description");
                            }

                            if(desc.Length < 2 || propType.ToString() != desc[1])
                            {
                                diffs.Add("Type");
                            }

                            // The AD attribute is compared only for types 6 and 7; for other types
                            // a stored attribute is dropped without being listed in the audit
                            // text.
                            if(bDeleteValues && (desc.Length < 3 || propADAttr != desc[2]))
                            {
                                diffs.Add("AD Attribute");
                            }

                            if(diffs.Count > 0)
                            {
                                SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Property, propName, string.Join(";", diffs));
                            }
                        }

                        
                        // Name and model are overwritten every time and are not part of the audit
                        // comparison above.
                        existingProp.ParamName = propName;
                        existingProp.Model = propModel;
                        if (bDeleteValues)
                        {
                            // Example: propDesc "Mail", propType 6 and propADAttr "mail" are
                            // stored as "Mail", code 1, "6", code 1, "mail"; with type 2 only
                            // "Mail", code 1, "2" would be stored.
                            existingProp.Description = propDesc + Convert.ToChar(1).ToString() + propType.ToString()
                                                                + Convert.ToChar(1).ToString() + propADAttr;
                        }
                        else
                        {
                            existingProp.Description = propDesc + Convert.ToChar(1).ToString() + propType.ToString();
                        }

                        // The values are deleted on every call with type 6 or 7, even when the
                        // type was already 6 or 7 before.
                        if(bDeleteValues)
                        {
                            var existingData = context.ModParamValue.Where(data => data.CompanyID == companyID && data.N_ == propID);
                            context.ModParamValue.RemoveRange(existingData);
                            var existingUserData = context.ModParamUserValue.Where(data => data.CompanyID == companyID && data.N_ == propID);
                            context.ModParamUserValue.RemoveRange(existingUserData);
                        }

                        // The definition update and any value deletions are committed together;
                        // when the ID is not found nothing is saved and no error is raised.
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                string sMsg = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Property, propName, sMsg);
                }
                throw new FaultException(sMsg);
            }
        }

        /// <summary>
        /// True when GetPropertyData finds a definition with this ID in the company.
        /// </summary>
        public bool PropertyByIDExists(string company, int propID)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    return GetPropertyData(context, companyID, propID) != null;
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #endregion
    }
}
