/*
 * Manages property definitions and per-user property values for a company through an Entity
 * Framework context. Definitions live in ModParam rows, and user values live in ModParamUserValue
 * rows, one per user and property id N_. Each public method calls Init, opens its own
 * CnDBAIEntities context, resolves the company id with GetCompanyID and filters its queries by it,
 * then saves once or twice before the context is disposed. Several entry points route single-value
 * writes through the private __SetUserPropertyValue helper, which only stages changes and leaves
 * SaveChanges to its caller. When bTraceLEO is set, changes go out through SendLeoSecureEvent and
 * failures through SendLeoSecureError, and each caught error leaves as a FaultException whose text
 * comes from GetInnerExceptionsMessage.
 */
#region ZalviRo

using System;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Data;

using ZalviRo.Secure.UserManagement;

using ZalviRo.Configuration;



#endregion

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager,
        Secure.ILastExports,
        OAuth2.IOAuth2Module,
        IFileManager,
        MenuBuilder.IMenuBuilderManager,
        Secure.IHomePage,
        Secure.IRSSFeeds,
        Secure.ISecure,
        Secure.IRights,
        Secure.IDDIs,
        Secure.IMenus,
        Secure.IProperties,
        Secure.ICompanies,
        Secure.IGroups,
        Secure.IUsers,
        Secure.IUsersGroups
    {
		#region Property Functions

		/// <summary>
		/// Update the Property info (except name if changed)
		/// </summary>
		/// <param name="company">Root company</param>
		/// <param name="propName">Name of the property to modify</param>
		/// <param name="propModel">Name of the model of the property to modify</param>
		/// <param name="zalviroProp">ZalviRo Property parameter (new values)</param>
		/// <param name="usersValues">ZalviRo Property user array of values</param>
		/// <param name="groupsValues">ZalviRo Property group array of values</param>
        public void UpdatePropertyInfos(string company, string propName, string propModel, Secure.ZalviRoProperty_wcf zalviroProp, Secure.ZalviRoPropertyValue_wcf[] usersValues, Secure.ZalviRoPropertyValue_wcf[] groupsValues)
        {
            // Init runs before the try, so a failure inside it is neither wrapped into a
            // FaultException nor reported to LEO.
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    // Both the rename clash check and the row lookup below are scoped to this
                    // company id.
                    var parentCompanyID = GetCompanyID(db, company);

                    // The clash check runs only when the name changes, and it looks for the new
                    // name under the new model, case-insensitively, within the company.
                    if (propName != zalviroProp.PropertyName)
                    {
                        if (db.ModParam.Where(data => data.CompanyID == parentCompanyID && data.Model == zalviroProp.PropertyModel && data.ParamName.Equals(zalviroProp.PropertyName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault() != null)
                        {
                            throw new FaultException("Another property with the same name already exists!", new FaultCode("PropAlreadyExists"));
                        }
                    }

                    // The row is found by the old name and old model passed in, not by the new
                    // values in zalviroProp.
                    var propData = db.ModParam.Where(data => data.CompanyID == parentCompanyID && data.Model == propModel && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    // A missing row ends in the PropNotFound fault further down, before any value
                    // is staged.
                    if (propData != null)
                    {
                        // isRAD is taken from the new type, so it decides both the stored
                        // description format and whether the existing values are wiped below.
                        bool isRAD = false;
                        if (zalviroProp.PropertyType == 6 || zalviroProp.PropertyType == 7) //is an AD property
                        {
                            isRAD = true;
                        }

                        // The change list compares the row as it is before the assignments that
                        // follow, so this block must stay ahead of them.
                        if (bTraceLEO)
                        {
                            List<string> changedInfos = new List<string>();
                            if (propData.Model != zalviroProp.PropertyModel)
                            {
                                changedInfos.Add("Model");
                            }

                            if (propData.ParamName != zalviroProp.PropertyName)
                            {
                                changedInfos.Add("Name");
                            }

                            string[] descInfos = propData.Description.Split(new char[] { '\u0001' });
                            if (zalviroProp.PropertyDesc != descInfos[0])
                            {
                                changedInfos.Add("Description");
                            }

                            int tstVal = 0;
                            // A type segment that does not parse leaves tstVal at 0, so any
                            // non-zero new type is then reported as changed.
                            int.TryParse(descInfos[1], out tstVal);
                            if (zalviroProp.PropertyType != tstVal)
                            {
                                changedInfos.Add("Type");
                            }

                            // The AD attribute counts as changed when the stored description has
                            // no third segment, as when a non-AD property becomes AD, or when that
                            // segment differs.
                            if (isRAD && (descInfos.Length < 3 || zalviroProp.PropertyADAttr != descInfos[2]))
                            {
                                changedInfos.Add("AD Attribute");
                            }

                            if (changedInfos.Count > 0)
                            {
                                // One event lists every changed field joined by semicolons, for
                                // example "Name;Type", keyed by the old property name.
                                SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Property, propName,
                                                    string.Join(";", changedInfos));
                            }
                        }

                        // The row takes the new model and name, so later lookups by the old name
                        // and model no longer find it.
                        propData.Model = zalviroProp.PropertyModel;
                        propData.ParamName = zalviroProp.PropertyName;
                        if (isRAD)
                        {
                            propData.Description = zalviroProp.PropertyDesc + "\u0001" + zalviroProp.PropertyType.ToString() + "\u0001" + zalviroProp.PropertyADAttr;
                        }
                        else
                        {
                            propData.Description = zalviroProp.PropertyDesc + "\u0001" + zalviroProp.PropertyType.ToString();
                        }

                        // For AD types every stored value of this property in the company is
                        // deleted from both value tables, so only values passed in this call
                        // survive. Non-AD properties keep their existing values, which the loops
                        // below update in place.
                        if (isRAD)
                        {
                            var propValueData = db.ModParamValue.Where(data => data.CompanyID == parentCompanyID && data.N_ == propData.N_);
                            db.ModParamValue.RemoveRange(propValueData);

                            var propUserValueData = db.ModParamUserValue.Where(data => data.CompanyID == parentCompanyID && data.N_ == propData.N_);
                            db.ModParamUserValue.RemoveRange(propUserValueData);
                        }
                    }
                    else
                    {
                        throw new FaultException("Property not found! (" + propName + ")", new FaultCode("PropNotFound"));
                    }

                    // Values are staged after the removals. __SetUserPropertyValue may therefore
                    // find a row already marked Deleted and revive it instead of adding a second
                    // row for the same user and property.
                    if (usersValues != null)
                    {
                        foreach (var currVal in usersValues)
                        {
                            CheckUserExists(db, parentCompanyID, currVal.ItemID);
                            // propName here is the old name and serves only as text in the LEO
                            // events.
                            __SetUserPropertyValue(db, parentCompanyID, currVal.ItemID, propData.N_, currVal.PropertyValue, propName);
                        }
                    }

                    // Group values take the same route as user values, through CheckGroupExists
                    // and __SetGroupPropertyValue.
                    if (groupsValues != null)
                    {
                        foreach (var currVal in groupsValues)
                        {
                            CheckGroupExists(db, parentCompanyID, currVal.ItemID);
                            __SetGroupPropertyValue(db, parentCompanyID, currVal.ItemID, propData.N_, currVal.PropertyValue, propName);
                        }
                    }

                    // Nothing was saved earlier in this method, so this one SaveChanges commits
                    // the rename, description, removals and value changes together.
                    db.SaveChanges();
                } // using cndbaientities
            }
            catch (Exception ex)
            {
                string innerException = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.Property, propName, innerException, null);
                }

                // Coded faults thrown inside the try, such as PropNotFound or PropAlreadyExists,
                // also reach this catch and leave as a new FaultException built from the message
                // text.
                throw new FaultException(innerException);
            }
        }

        /// <summary>
        /// Add new property to D
        /// </summary>
        /// <param name="company">Root company</param>
        /// <param name="propName">Name of the property</param>
        /// <param name="propModel">Name of the model of the property</param>
        /// <param name="propDesc">Description of the property</param>
        /// <param name="propType">Type of the property</param>
        /// <param name="propADAttr">Name of the AD attribute of the property (if AD prop)</param>
        /// <param name="usersValues">Default value of the property for users</param>
        /// <param name="groupsValues">Defalt value of the property for groups</param>
        public int AddNewProperty(string company, string propName, string propModel, string propDesc,
                                        int propType, string propADAttr,
                                        Secure.ZalviRoPropertyValue_wcf[] usersValues, Secure.ZalviRoPropertyValue_wcf[] groupsValues)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    if (bTraceLEO)
                    {
                        // The create event is sent before the company is resolved and before the
                        // name clash check.
                        SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Create, Secure.SecureLeoXmlEvent.SecureItemType.Property, propName,
                                            null);
                    }

                    var parentCompanyID = GetCompanyID(db, company);

                    // This clash check matches the name case-insensitively across the whole
                    // company whatever the model, unlike the rename check in UpdatePropertyInfos,
                    // which also matches the model.
                    var propItem = db.ModParam.Where(data => data.CompanyID == parentCompanyID && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (propItem == null)
                    {
                        propItem = new ModParam();
                        propItem.CompanyID = parentCompanyID;
                        propItem.Model = propModel;
                        propItem.ParamName = propName;

                        // Types 6 and 7 get the three-segment description with the AD attribute;
                        // other types store only text and type, as in UpdatePropertyInfos.
                        if (propType == 6 || propType == 7) //is an AD property
                        {
                            propItem.Description = propDesc + "\u0001" + propType.ToString() + "\u0001" + propADAttr;
                        }
                        else
                        {
                            propItem.Description = propDesc + "\u0001" + propType.ToString();
                        }
                        // The row is saved at once, and N_ is read from the saved entity
                        // afterwards to key the value rows below.
                        propItem = db.ModParam.Add(propItem);
                        db.SaveChanges();

                        int propID = propItem.N_;
						// bChg becomes true when either array is non-null, even an empty one, and
						// then triggers a second SaveChanges for the staged values.
						bool bChg = false;

                        //Add all user default values
                        if (usersValues != null)
                        {
                            foreach (var currVal in usersValues)
                            {
                                CheckUserExists(db, parentCompanyID, currVal.ItemID);
                                // Each entry goes through the shared helper. On a new property no
                                // row exists yet, so an entry whose PropertyValue is null adds
                                // nothing.
                                __SetUserPropertyValue(db, parentCompanyID, currVal.ItemID, propID, currVal.PropertyValue, propName);
                            }
							bChg = true;
                        }

                        //Add all group default values
                        if (groupsValues != null)
                        {
                            foreach (var currVal in groupsValues)
                            {
                                CheckGroupExists(db, parentCompanyID, currVal.ItemID);
                                __SetGroupPropertyValue(db, parentCompanyID, currVal.ItemID, propID, currVal.PropertyValue, propName);
                            }
							bChg = true;
                        }

						if (bChg)
						{
							db.SaveChanges();
						}

                        // The new id is returned only after the staged values have been saved.
                        return propID;
                    }
                    // Reached only when a property with that name already exists in the company;
                    // this fault also passes through the catch below.
                    throw new FaultException("A property with the same name already exists!", new FaultCode("PropertyAlreadyExists"));
                }
            }
			catch (Exception ex)
            {
                string innerException = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {                    
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Create, Secure.SecureLeoXmlEvent.SecureItemType.Property, propName, innerException, null);
                }

                throw new FaultException(innerException);
            }
        }

		#endregion

		#region Properties IDs management

		/// <summary>
		/// Get all user property values of the company
		/// </summary>
		/// <param name="company">Root company</param>
		/// <returns>Property values of all users</returns>
		public Secure.ZalviRoPropertyValue_wcf[] GetAllUsersProperties(string company)
		{
			Init();
			try
			{
				using (CnDBAIEntities db = new CnDBAIEntities())
				{
					var parentCompanyID = GetCompanyID(db, company);

					// The query runs during the foreach and covers every stored user value of the
					// company, for any user and any property model.
					var propValues = db.ModParamUserValue.Where(data => data.CompanyID == parentCompanyID);
					List<Secure.ZalviRoPropertyValue_wcf> props = new List<Secure.ZalviRoPropertyValue_wcf>();
					foreach (var dtValue in propValues)
					{
						// One GetZalviRoPropUserValue call per stored row. A company with no
						// values yields an empty array.
						Secure.ZalviRoPropertyValue_wcf prop = GetZalviRoPropUserValue(db, dtValue);
						props.Add(prop);
					}

					return props.ToArray();
				}
			}
			catch (Exception ex) { throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)); }
		}

			/// <summary>
			/// Get Properties of AUser
			/// </summary>
			/// <param name="company">Root company</param>
			/// <param name="user">User name</param>
			/// <returns>Properties values for this user</returns>
			public Secure.ZalviRoProperty_wcf[] GetUserProperties(string company, string user, bool bModel)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);
                    // With bModel true every property of the company is returned; with false only
                    // rows whose Model is "#". For example, with properties under models "#" and
                    // "X", false returns just the "#" ones.
                    var propValues = db.ModParam.Where(data => data.CompanyID == parentCompanyID && (bModel || data.Model == "#"));
                    List<Secure.ZalviRoProperty_wcf> props = new List<Secure.ZalviRoProperty_wcf>();
                    foreach (var prop in propValues)
                    {
                        Secure.ZalviRoProperty_wcf fullProp = GetZalviRoProperty(db, prop);

                        // One extra query per property looks up this user's value. The property is
                        // still listed when none exists, with PropertyValue set to null.
                        var userVal = db.ModParamUserValue.Where(data => data.CompanyID == parentCompanyID && data.User_ID == user && data.N_ == prop.N_).FirstOrDefault();
                        if (userVal != null)
                        {
                            fullProp.PropertyValue = userVal.Value;
                        }
                        else
                        {
                            fullProp.PropertyValue = null;
                        }

                        props.Add(fullProp);
                    }

                    return props.ToArray();
                }
            }
            catch (Exception ex) { throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)); }
        }

        /// <summary>
        /// Does the user property value associated with the specified id exists?
        /// </summary>
        /// <param name="company">Root company</param>
        /// <param name="user">User name</param>
        public bool PropertyByIDHasUserValue(string company, string user, int propID)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);

                    // True when a value row exists for this company, property id and user, with
                    // the user name compared case-insensitively.
                    return db.ModParamUserValue.Where(data => data.CompanyID == parentCompanyID && data.N_ == propID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault() != null;
                }
            }
            catch (Exception ex) { throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)); }
        }

        /// <summary>
        /// Get Property Value For A User from the property id
        /// </summary>
        /// <param name="company">Root company</param>
        /// <param name="user">User name</param>
        public Secure.ZalviRoPropertyValue_wcf GetUserPropertyByIDValue(string company, string user, int propID)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);

                    var propValueData = db.ModParamUserValue.Where(data => data.CompanyID == parentCompanyID && data.N_ == propID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (propValueData != null)
                    {
                        // Only ItemID and PropertyValue are filled in the returned object.
                        return new Secure.ZalviRoPropertyValue_wcf() { ItemID = propValueData.User_ID, PropertyValue = propValueData.Value };
                    }
                    // No row raises PropValueNotFound, which the catch below rewraps into a plain
                    // FaultException carrying the message.
                    throw new FaultException("Property value (id=" + propID.ToString()+")", new FaultCode("PropValueNotFound"));
                }
            }
            catch (Exception ex) { throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)); }
        }

        /// <summary>
        /// Remove Existing Property For A User
        /// </summary>
        /// <param name="company">Root company</param>
        /// <param name="user">User name</param>
        /// <param name="propName">Property name</param>
        /// <param name="propModel">Property model</param>
        public bool RemoveUserProperty(string company, string user, string propName, string propModel)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);

                    // GetPropertyID turns the model and name into the N_ key used by the value
                    // table.
                    var propID = GetPropertyID(db, parentCompanyID, propModel, propName);

                    var propValueData = db.ModParamUserValue.Where(data => data.CompanyID == parentCompanyID && data.N_ == propID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (propValueData != null)
                    {
                        if (bTraceLEO)
                        {
                            // The event is sent before the row is removed, so it is logged even if
                            // SaveChanges then fails.
                            SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                                "Property/Delete/" + propName);
                        }

                        db.ModParamUserValue.Remove(propValueData);
                        db.SaveChanges();

                        return true;
                    }

                    // False means the user had no value for this property, and nothing was changed
                    // or logged.
                    return false;
                }
            }
            catch (Exception ex)
            {
                string innerException = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                        innerException, "Property/Delete/" + propName);
                }

                throw new FaultException(innerException);
            }
        }

        /// <summary>
        /// Remove a property value of a user from the property id
        /// </summary>
        /// <param name="company">Root company</param>
        /// <param name="user">User name</param>
        /// <param name="propID">Property ID</param>
        public bool RemoveUserPropertyByID(string company, string user, int propID)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);

                    // Same lookup as in RemoveUserProperty, but keyed directly by propID without
                    // resolving a name first.
                    var propValueData = db.ModParamUserValue.Where(data => data.CompanyID == parentCompanyID && data.N_ == propID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (propValueData != null)
                    {
                        if (bTraceLEO)
                        {
                            // The log text reads the property name through the ModParam navigation
                            // of the value row.
                            SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                                "Property/Delete/" + propValueData.ModParam.ParamName);
                        }

                        db.ModParamUserValue.Remove(propValueData);
                        db.SaveChanges();

                        return true;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                string innerException = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                        innerException, "Property/Delete");
                }

                throw new FaultException(innerException);
            }
        }

		#endregion

		#region Properties Names management

		/// <summary>
		/// Stages one user's value for one property in the caller's context without saving. A null
		/// propValue deletes the existing row; any other value adds or updates it. The caller must
		/// call SaveChanges, and propName is used only in LEO event text.
		/// </summary>
		private void __SetUserPropertyValue(CnDBAIEntities context, int companyID, string user, int propID, string propValue, string propName)
        {
            var propValueData = context.ModParamUserValue.Where(data => data.CompanyID == companyID && data.N_ == propID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

            // Null means remove. When no row exists, the call changes nothing and logs nothing.
            if (propValue == null)
            {
                if (propValueData != null)
                {
                    if (bTraceLEO)
                    {
                        // A delete is logged as an update of the user, with the property name in
                        // the detail.
                        SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                            "Property/Delete/" + propName);
                    }

                    context.ModParamUserValue.Remove(propValueData);
                }
                return;
            }

            // Only an add or a real change is logged; setting the same value again logs nothing
            // but still assigns it.
            if (bTraceLEO)
            {
                if (propValueData == null)
                {
                    SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                        "Property/Add/" + propName);
                }
                else if (propValueData.Value != propValue)
                {
                    SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                        "Property/Change/" + propName);
                }
            }

            // A new row gets the property id, company and user as passed, so User_ID keeps the
            // caller's casing.
            if (propValueData == null)
            {
                propValueData = new ModParamUserValue();
                propValueData.N_ = propID;
                propValueData.CompanyID = companyID;
                propValueData.User_ID = user;
                context.ModParamUserValue.Add(propValueData);
            }
            else if (context.Entry(propValueData).State == System.Data.Entity.EntityState.Deleted)
            {
                context.Entry(propValueData).State = System.Data.Entity.EntityState.Modified;
            }
            // Value is assigned last so that it applies to new, revived and existing rows alike.
            propValueData.Value = propValue;
        }

        /// <summary>
        /// Add property value for User from names
        /// </summary>
        /// <param name="company">Root company (root hierarchy parent)</param>
        /// <param name="user">User name</param>
        /// <param name="propModel">Model name of the property</param>
        /// <param name="propName">Name of the property to add the value</param>
        /// <param name="propValue">Property value</param>
        public void SetUserPropertyValue(string company, string user, string propModel, string propName, string propValue)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);

                    // The user check and the property lookup run before anything is staged.
                    CheckUserExists(db, parentCompanyID, user);

                    var propID = GetPropertyID(db, parentCompanyID, propModel, propName);

                    __SetUserPropertyValue(db, parentCompanyID, user, propID, propValue, propName);

                    // The helper only stages; this save commits the add, change or removal.
                    db.SaveChanges();
                } // using cndbaientities
            }
            catch (Exception ex)
            {
                string innerException = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                        innerException, "Property/Set/" + propName);
                }

                throw new FaultException(innerException);
            }
        }

        /// <summary>
        /// Add property value for User from the property id
        /// </summary>
        /// <param name="company">Root company (root hierarchy parent)</param>
        /// <param name="user">User name</param>
        /// <param name="propID">Property ID</param>
        /// <param name="propValue">Property value</param>
        public void SetUserPropertyByIDValue(string company, string user, int propID, string propValue)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);

                    CheckUserExists(db, parentCompanyID, user);

                    // GetPropertyName supplies only the readable name for the LEO event; the value
                    // itself is keyed by propID.
                    __SetUserPropertyValue(db, parentCompanyID, user, propID, propValue, GetPropertyName(db, propID));

                    db.SaveChanges();
                } // using cndbaientities
            }
            catch (Exception ex)
            {
                string innerException = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                        innerException, "Property/Set");
                }

                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Add properties value for User (setup all user properties)
        /// </summary>
        /// <param name="company">Root company (root hierarchy parent)</param>
        /// <param name="user">User name</param>
        /// <param name="properties">Properties with their values</param>
        public void SetUserProperties(string company, string user, Secure.ZalviRoProperty_wcf[] properties)
        {
            Init();

            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var parentCompanyID = GetCompanyID(db, company);

                    CheckUserExists(db, parentCompanyID, user);

                    // Selects this user's values whose property has Model "#". The query is
                    // deferred, so it is evaluated again each time it is enumerated below.
                    var propValueData = from data in db.ModParamUserValue
                                            join data2 in db.ModParam
                                                on data.N_ equals data2.N_
                                            where data.CompanyID == parentCompanyID && data.User_ID.Equals(user, StringComparison.CurrentCultureIgnoreCase) && data2.Model == "#"
                                            select data;

                    if (bTraceLEO)
                    {
                        // The diff between stored and requested names is built before anything is
                        // removed, and ToArray materialises it ahead of RemoveRange.
                        var existingProperties = propValueData.Select(x => x.ModParam.ParamName);
                        var newProperties = properties.Select(x => x.PropertyName);

                        //Properties deleted
                        var deletedPropsNames = existingProperties.Except(newProperties);

                        //Properties added
                        var addedPropsNames = newProperties.Except(existingProperties);

                        //Properties changed
                        var userPropsFullDesc = properties.Select(x => x.PropertyName + "/" + x.PropertyValue);
                        // Names present on both sides count as changed when their "name/value"
                        // string is not among the requested ones. Example: stored A=1 and B=2 with
                        // requested B=3 and C=4 give deleted A, added C and changed B, logged as
                        // "Property/Delete/A;Property/Add/C;Property/Change/B".
                        var updtPropNames = existingProperties.Except(deletedPropsNames).Except(addedPropsNames);
                        var updtPropsNames = propValueData.Where(x => updtPropNames.Contains(x.ModParam.ParamName) && !userPropsFullDesc.Contains(x.ModParam.ParamName + "/" + x.Value)).Select(x => x.ModParam.ParamName);

                        //Log heading
                        var changedInfos = deletedPropsNames.Select(x => "Property/Delete/" + x).Union(addedPropsNames.Select(x => "Property/Add/" + x)).Union(updtPropsNames.Select(x => "Property/Change/" + x));

                        var changedInfosArray = changedInfos.ToArray();
                        if (changedInfosArray.Length != 0)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                                string.Join(";", changedInfosArray));
                        }
                    }

                    if (propValueData != null)
                    {
                        // Every stored "#" value of the user is removed, and each requested
                        // property is then added back as a new row, so the array fully replaces
                        // those values.
                        db.ModParamUserValue.RemoveRange(propValueData);
                    }

                    // A row is created for each entry, resolving the id from the entry's own model
                    // and name, and a null PropertyValue is written as it is. A null properties
                    // array throws and ends in the fault below.
                    foreach (var propValue in properties.ToList())
                    {
                        var propID = GetPropertyID(db, parentCompanyID, propValue.PropertyModel, propValue.PropertyName);

                        var propValueDt = new ModParamUserValue();
                        propValueDt.N_ = propID;
                        propValueDt.CompanyID = parentCompanyID;
                        propValueDt.User_ID = user;
                        propValueDt.Value = propValue.PropertyValue;
                        db.ModParamUserValue.Add(propValueDt);
                    }

                    // Removals and additions are committed together in one SaveChanges.
                    db.SaveChanges();
                } // using cndbaientities
            }
            catch (Exception ex)
            {
                string innerException = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, Secure.SecureLeoXmlEvent.SecureAction.Update, Secure.SecureLeoXmlEvent.SecureItemType.User, user,
                                        innerException, "Property/Set");
                }

                throw new FaultException(innerException);
            }
        }
		#endregion
	}
}
