/*
 * Implements the menu and property operations of the WCF user management service against an Entity
 * Framework model. Each public operation calls Init, opens its own database context, turns the
 * company name into a company id through GetCompanyID, and reports any exception to the caller as
 * a FaultException whose text comes from GetInnerExceptionsMessage. Properties are ModParam rows
 * keyed by N_ within a company and grouped by a model name, with "#" as the root model. Their
 * Description packs the text, a numeric type and, for some types, an extra attribute, separated by
 * U+0001, which GetZalviRoProperty unpacks. MigrateModelPropToSecureProp moves a model property
 * and its per-user and per-group values into the root model. The TRACE symbol keeps the
 * System.Diagnostics.Trace call in this file compiled in.
 */
#define TRACE

using System;
using System.Data.Entity;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;

using ZalviRo.Core.Collections.Generic;
using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Driver.WCF.OAuth2;
using ZalviRo.Driver.WCF.MenuBuilder;


namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager, ILastExports,
                                         IOAuth2Module, 
                                         IFileManager, 
                                         IMenuBuilderManager,
                                         IHomePage, 
                                         IRSSFeeds, ISecure, IRights, IDDIs, IMenus, IProperties, ICompanies, IGroups, IUsers, IUsersGroups
    {
        /// <summary>
        /// Sets the menu description.
        /// </summary>
        /// <param name="company">The company name.</param>
        /// <param name="menuID">The menu N_ id.</param>
        /// <param name="menuAlias">The menu alias.</param>
        public void SetMenuDescription(string company, int menuID, string menuAlias)
        {
            // Init runs before any database work, as in every public operation here.
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // GetCompanyID yields 0 for an unknown company name, because FirstOrDefault
                    // over an int projection returns the default. The menu lookup below then finds
                    // no row and the method ends in the MenuNotFound fault.
                    int companyID = GetCompanyID(context, company);

                    if (bTraceLEO == true)
                    {
                        // The update event is sent before the lookup, so an attempt is reported
                        // even when the menu turns out to be missing. The last argument names the
                        // field being changed, "MenuAlias" here and "MenuPath" in SetMenuPath.
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Menu, menuID.ToString(), "MenuAlias");
                    }

                    // MENU
                    Menus findData = (from data in context.Menus
                                      where data.CompanyID == companyID
                                         && data.MenuID == menuID
                                      select data).FirstOrDefault();

                    // A menu is identified by the pair of company id and MenuID. Only its
                    // Description column changes, and it is saved through the same context that
                    // loaded it.
                    if (findData != null)
                    {
                        findData.Description = menuAlias;

                        // SAVE CHANGES
                        context.SaveChanges();
                    }
                    else
                    {
                        // This fault is thrown inside the try, so the catch below receives it and
                        // throws a new FaultException built from its message. The caller therefore
                        // gets that rebuilt fault rather than this one with its code.
                        throw new FaultException("Menu not found!", new FaultCode("MenuNotFound"));
                    }
                }
            }
            catch (Exception ex)
            {
                // The current method and declaring type names are passed in so that the message
                // built by GetInnerExceptionsMessage carries where the failure happened.
                string message = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO == true)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Menu, menuID.ToString(), message, "MenuAlias");
                }
                // Every failure, including database errors, leaves the service as a plain
                // FaultException carrying the combined message.
                throw new FaultException(message);
            }
        }

        /// <summary>
        /// Sets the menu path.
        /// </summary>
        /// <param name="company">The company name.</param>
        /// <param name="menuID">The menu N_ id.</param>
        /// <param name="menuPath">The menu path.</param>
        public void SetMenuPath(string company, int menuID, string menuPath)
        {
            // Mirrors SetMenuDescription step for step but writes the MenuPath column and reports
            // "MenuPath" as the changed field.
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    if (bTraceLEO == true)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Menu, menuID.ToString(), "MenuPath");
                    }

                    // MENU
                    Menus findData = (from data in context.Menus
                        where data.CompanyID == companyID
                              && data.MenuID == menuID
                        select data).FirstOrDefault();

                    if (findData != null)
                    {
                        findData.MenuPath = menuPath;

                        // SAVE CHANGES
                        context.SaveChanges();
                    }
                    else
                    {
                        throw new FaultException("Menu not found!", new FaultCode("MenuNotFound"));
                    }
                }
            }
            catch (Exception ex)
            {
                string message = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO == true)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.Menu, menuID.ToString(), message, "MenuPath");
                }
                throw new FaultException(message);
            }
        }


        /// <summary>
        /// Resolves a company name to its id by an exact CompanyName match in CompanyIIs and
        /// returns 0 when no company matches. The public operations here pass it the context they
        /// just opened.
        /// </summary>
        private int GetCompanyID(CnDBAIEntitiesInsertIdentity context, string company)
        {
            return (from data in context.CompanyIIs where data.CompanyName == company select data.CompanyID).FirstOrDefault();
        }

        /// <summary>
        /// Re-creates a menu row with a caller-chosen MenuID instead of a store-generated one,
        /// inside a database transaction. Unlike the setters above it sends no trace events.
        /// </summary>
        public void RestoreMenu(string company,
                                int menuID,
                                string menuAlias,
                                string menuPath,
                                int menuType)
        {
            Init();

            // The identity-insert context type is used because it exposes MenuIIs, the entity set
            // written below.
            using (CnDBAIEntitiesInsertIdentity context = new CnDBAIEntitiesInsertIdentity())
            {
                // The transaction keeps one connection open for the whole block, so the
                // session-level IDENTITY_INSERT switch below is still in force when SaveChanges
                // runs its INSERT.
                using (DbContextTransaction dbContextTransaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        var companyID = GetCompanyID(context, company);

                        // Allows an explicit value in the identity column of dbo.Menus. It must be
                        // on before SaveChanges, or SQL Server rejects the supplied MenuID.
                        context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[Menus] ON");
                        // The new row copies the caller's id, alias, path and type, and takes the
                        // company id resolved above, which is 0 for an unknown company.
                        MenuII newRec = new MenuII();
                        newRec.MenuID = menuID;
                        newRec.CompanyID = companyID;
                        newRec.Description = menuAlias;
                        newRec.MenuPath = menuPath;
                        newRec.Type = menuType;
                        // The two reserved columns are always written as zero.
                        newRec.dwReserved1 = 0;
                        newRec.dwReserved2 = 0;

                        // add to context and save changes
                        context.MenuIIs.Add(newRec);
                        // A MenuID that already exists, or any other insert error, throws here.
                        // Control then goes to the catch, which rolls the whole transaction back.
                        context.SaveChanges();

                        // Switches identity insert off again before the commit, so later inserts
                        // on this connection go back to generated ids.
                        context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[Menus] OFF");
                        
                        dbContextTransaction.Commit();
                    }
                    catch (Exception ex)
                    {

                        // Rolls back before turning the exception into a fault, so a partial
                        // insert is never committed.
                        dbContextTransaction.Rollback();
                        throw new FaultException(GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one property row by its N_ id within a company. It returns null when there is
        /// none; callers decide whether that is an error.
        /// </summary>
        private ModParam GetPropertyData(CnDBAIEntities context,
                                        int companyID,
                                        int propID)
        {
            return (from data in context.ModParam
                             where data.CompanyID == companyID
                                && data.N_ == propID
                             select data).FirstOrDefault();
        }

        /// <summary>
        /// Looks up one property row by model and name within a company. The model must match
        /// exactly, while the name comparison is requested case-insensitive. It returns null when
        /// no row matches.
        /// </summary>
        private ModParam GetPropertyData(CnDBAIEntities context,
                                        int companyID,
                                        string propModel,
                                        string propName)
        {
            return (from data in context.ModParam
                    where data.CompanyID == companyID
                       && data.Model == propModel
                       && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)
                    select data).FirstOrDefault();
        }

        /// <summary>
        /// Returns a ZalviRoProperty_wcf using the context and a ModParam data
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf GetZalviRoProperty(CnDBAIEntities context, ModParam propData)
        {
            // Builds the service view of a property. The company name is looked up again from the
            // row's CompanyID, which costs one query per property.
            ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf dp = new ZalviRoProperty_wcf();
            dp.PropertyID = propData.N_;
            dp.PropertyCompany = GetCompanyName(context, propData.CompanyID);
            dp.PropertyName = propData.ParamName;

            // The stored description has the layout text + U+0001 + type [+ U+0001 + extra]. For
            // example, "Main color" + U+0001 + "1" gives PropertyDesc "Main color" and
            // PropertyType 1.
            string[] strType = propData.Description.Split('\x0001');      // CHR(1)
            dp.PropertyDesc = strType[0];


            // int
            int iType = 0;
            // A description with no separator has only one segment, so the type stays 0.
            if (strType.Length > 1)
            {
                // TryParse sets iType to 0 when the segment is not a number, so a malformed type
                // also reads as 0.
                int.TryParse(strType[1], out iType);
            }
            dp.PropertyType = iType;

            // extra
            if (iType == 6 || iType == 7)
            {
                // Types 6 and 7 are the only ones that carry a third segment, copied as the AD
                // attribute. Other types leave PropertyADAttr unset.
                dp.PropertyADAttr = strType[2];
            }

            dp.PropertyModel = propData.Model;

            return dp;
        }

        /// <summary>
        /// Returns a ZalviRoProperty_wcf using the context and a propertyID
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf GetZalviRoProperty(CnDBAIEntities context, int companyID, int propID)
        {
            // Loads the row by id and maps it with the overload above. A missing id ends in a
            // PropertyNotFound fault rather than a null result.
            ModParam propData = GetPropertyData(context, companyID, propID);
            if (propData == null)
                throw new FaultException("Property not found! (id=" + propID + ")", new FaultCode("PropertyNotFound"));
            
            return  GetZalviRoProperty(context, propData);
        }


        /// <summary>
        /// Returns a ZalviRoPropertyValue_wcf using the context and a user value
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.ZalviRoPropertyValue_wcf GetZalviRoPropUserValue(CnDBAIEntities context, ModParamUserValue propData)
        {
            // Maps a per-user value row. ItemID takes the user id and the company name is resolved
            // from the row's CompanyID.
            return new ZalviRoPropertyValue_wcf
            {
                PropertyID = propData.N_,
                Company = GetCompanyName(context, propData.CompanyID),
                ItemID = propData.User_ID,
                PropertyValue = propData.Value
            };
        }

        /// <summary>
        /// Returns a ZalviRoPropertyValue_wcf using the context and a group value
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.ZalviRoPropertyValue_wcf GetZalviRoPropGroupValue(CnDBAIEntities context, ModParamValue propData)
        {
            // Maps a per-group value row the same way, except that ItemID takes User_Domain
            // instead of a user id.
            return new ZalviRoPropertyValue_wcf
            {
                PropertyID = propData.N_,
                Company = GetCompanyName(context, propData.CompanyID),
                ItemID = propData.User_Domain,
                PropertyValue = propData.Value
            };
        }

        /// <summary>
        /// Create an new property or return the PropID if property exists
        /// </summary>
        private int GetCreateProperty(CnDBAIEntities context, int companyID, string propModel, string propName, string propDesc, int propType)
        {
            // Uses the same lookup as the model-and-name GetPropertyData overload: the name
            // comparison is requested case-insensitive and the model must match exactly. An
            // existing row wins, and its stored description and type are left as they are.
            ModParam iMPT = (from data in context.ModParam
                             where data.CompanyID == companyID
                                && data.Model == propModel
                                && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)
                             select data).FirstOrDefault();

            // check if exists!
            if (iMPT != null)
                return iMPT.N_;

            // create if not found
            ModParam newMPT = new ModParam
            {
                CompanyID = companyID,
                Model = propModel,
                ParamName = propName,
                Description = propDesc + '\x0001' + propType.ToString()
            };


            // The description above uses the text + U+0001 + type layout that GetZalviRoProperty
            // splits. N_ is generated by the store and is filled in on the entity only by
            // SaveChanges, so it is read after the save.
            newMPT = context.ModParam.Add(newMPT);
            context.SaveChanges();         

            return newMPT.N_;
        }

        /// <summary>
        /// Get property id (N_) by property name
        /// </summary>
        private int GetPropertyID(CnDBAIEntities context, int companyID, string propModel, string propName)
        {
            // Selecting N_ with FirstOrDefault gives 0 when no property matches, so callers
            // receive 0 instead of an exception for an unknown name.
            var retorno = (from data in context.ModParam
                                  where data.CompanyID == companyID
                                     && data.Model == propModel
                                     && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)
                                  select data.N_).FirstOrDefault();

            if (propName == null)
                throw new FaultException("Property Name not found! (" + propName + ")");

            return retorno; 
        }

        /// <summary>
        /// Get the propertyName by property ID
        /// </summary>
        private string GetPropertyName(CnDBAIEntities context, int propID)
        {
            // Looks the name up by N_ alone, without a company filter.
            var retorno = (from data in context.ModParam
                           where data.N_ == propID
                           select data.ParamName).FirstOrDefault();
            // A missing id is reported as a fault rather than returned as null.
            if (retorno == null)
                throw new FaultException("Property ID not found! (id=" + propID + ")");

            return retorno;
        }


        /// <summary>
        /// Returns the properties of a company
        /// </summary>
        /// <param name="bModel">if true return all records</param>
        public ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf[] GetAllProperties(string company, bool bModel)
        {
            // Lists property definitions only. Per-user and per-group values are not read here.
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var companyID = GetCompanyID(context, company);

                    // When bModel is false only root-model rows ("#") are returned; when it is
                    // true every model of the company is included. Rows are sorted by ParamName.
                    var query = (from data in context.ModParam
                                       where data.CompanyID == companyID
                                          && ((bModel == true) || (data.Model == "#"))
                                       orderby data.ParamName
                                       select data);

                    List<ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf> countryList = new List<ZalviRoProperty_wcf>();   
                    foreach (var item in query)
                    {
                        // GET ZalviRoProperty
                        ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf cnVw = GetZalviRoProperty(context, item);

                        // PropertyValue is cleared to null, so these results describe definitions
                        // and carry no value.
                        cnVw.PropertyValue = null;
                        countryList.Add(cnVw);
                    }
                    return countryList.ToArray();
                }
            }
            catch (Exception ex)
            {
                string msg = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(msg);
            }
        }

        /// <summary>
        /// Returns properties details from core PropertyBag
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf[] GetPropertiesInfos(string company, string propModel)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    // An unknown company gives id 0, which normally yields an empty array rather
                    // than a fault.
                    var companyID = GetCompanyID(context, company);

                    // Property Informations
                    var query = (from data in context.ModParam
                                       where data.CompanyID == companyID
                                       && data.Model.Equals(propModel, StringComparison.CurrentCultureIgnoreCase)
                                       orderby data.ParamName
                                       select data);
                        

                    List<ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf> countryList = new List<ZalviRoProperty_wcf>();
                    foreach (var item in query)
                    {
                        // Each row goes through the same description decoding as the
                        // single-property lookups. PropertyValue is cleared to null below, as in
                        // GetAllProperties.
                        ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf cnVw = GetZalviRoProperty(context, item);
                        cnVw.PropertyValue = null;
                        countryList.Add(cnVw);
                    }                   

                    return countryList.ToArray();                    
                }
            }
            catch (Exception ex)
            {
                string msg = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(msg);
            }
        }

        /// <summary>
        /// Returns an array with property names (without propID and type informations)
        /// </summary>
        public string[] GetPropertiesNames(string company, string propModel)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var companyID = GetCompanyID(context, company);

                    // Returns the raw ParamName values with no ordering applied, so their order is
                    // whatever the database returns.
                    var query = (from data in context.ModParam
                                 where data.CompanyID == companyID
                                 && data.Model.Equals(propModel, StringComparison.CurrentCultureIgnoreCase)
                                 select data.ParamName).ToArray();
                    return query;
                }
            }
            catch (Exception ex)
            {
                string msg = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(msg);
            }
        }


        // Utilities
        private ZalviRo.Driver.WCF.Secure.ZalviRoPropertyType ResolveParameterType(List<ModParamUserValue> propModelUserValues,
                                              List<ModParamValue> propModelGroupValues)
        {
            // Infers one type shared by all given value strings. The tests run in a fixed order
            // and the first pattern that every user and every group value matches wins. Because
            // All is true on empty lists, a property with no values resolves to String.
            var maskStrType = @"^'.*'$";
            // String values are single-quoted text such as "'red'". The quotes must open and close
            // the whole value.
            if (propModelUserValues.All(x => Regex.IsMatch(x.Value, maskStrType)) &&
                propModelGroupValues.All(x => Regex.IsMatch(x.Value, maskStrType)))
                return ZalviRoPropertyType.String;

            // Numeric means digits with an optional fractional part, e.g. "12" or "12.5". Signs,
            // exponents and a leading "." do not match.
            var maskNumType = @"^[0-9]+(\.[0-9]+)?$";
            if (propModelUserValues.All(x => Regex.IsMatch(x.Value, maskNumType)) &&
                propModelGroupValues.All(x => Regex.IsMatch(x.Value, maskNumType)))
                return ZalviRoPropertyType.Numeric;

            // Timestamp, date and time values use the escaped forms {ts '...'}, {d '...'} and {t
            // '...'}, with fixed digit counts and optional spaces after the letter.
            var maskTSType = @"^\{ts\s*'\d{4}-\d{2}-\d{2}\s+\d{2}:\d{2}:\d{2}'\}$";
            if (propModelUserValues.All(x => Regex.IsMatch(x.Value, maskTSType)) &&
                propModelGroupValues.All(x => Regex.IsMatch(x.Value, maskTSType)))
                return ZalviRoPropertyType.Timestamp;

            var maskDateType = @"^\{d\s*'\d{4}-\d{2}-\d{2}'\}$";
            if (propModelUserValues.All(x => Regex.IsMatch(x.Value, maskDateType)) &&
                propModelGroupValues.All(x => Regex.IsMatch(x.Value, maskDateType)))
                return ZalviRoPropertyType.Date;

            var maskTimeType = @"^\{t\s*'\d{2}:\d{2}:\d{2}'\}$";
            if (propModelUserValues.All(x => Regex.IsMatch(x.Value, maskTimeType)) &&
                propModelGroupValues.All(x => Regex.IsMatch(x.Value, maskTimeType)))
                return ZalviRoPropertyType.Time;

            // A mix of forms, for example one value "'a'" and another "5", matches no single
            // pattern and falls through to Unknown.
            return ZalviRoPropertyType.Unknown;
        }


        /// <summary>
        /// Migrates values from a model to the #(root) model and returns the new parameter's name.
        /// </summary>
        public string MigrateModelPropToSecureProp(string company, string propName, string propModel)
        {
            // The values are copied by calling the per-user and per-group setters with the company
            // name, after the root property row has been found or created in this method's own
            // context.
            Init();
            try
            {

                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var companyID = GetCompanyID(context, company);

                    var propType = ZalviRoPropertyType.Unknown;
                    List<ModParamUserValue> iPMDUV = null;
                    List<ModParamValue> iPMDV = null;

                    // iMPT is the source property in the given model; both name and model are
                    // matched case-insensitively.
                    var iMPT = (from data in context.ModParam
                                where data.CompanyID == companyID
                                   && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)
                                   && data.Model.Equals(propModel, StringComparison.CurrentCultureIgnoreCase)
                                select data).FirstOrDefault();

                    // iNMPT is a root-model property that already has the same name. It decides
                    // between reusing that row, creating a new one, or creating one under a
                    // different name.
                    var iNMPT = (from data in context.ModParam
                                 where data.CompanyID == companyID
                                    && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)
                                    && data.Model == "#"
                                 select data).FirstOrDefault();

                    // Defaults: a new root property is created under propName. The checks below
                    // switch to reusing iNMPT when it holds no conflicting values, or to a new
                    // name when it does.
                    var migrateValues = true;
                    var createNewName = false;

                    if (iMPT != null)
                    {
                        iPMDUV = (from data in context.ModParamUserValue
                                  where data.CompanyID == companyID
                                     && data.N_ == iMPT.N_
                                  select data).ToList();

                        iPMDV = (from data in context.ModParamValue
                                 where data.CompanyID == companyID
                                    && data.N_ == iMPT.N_
                                 select data).ToList();

                        // The type is inferred only from the source property's own values, never
                        // from the values already held by the root property.
                        propType = ResolveParameterType(iPMDUV, iPMDV);

                        if (iNMPT != null)
                        {
                            var iPMDUVN = (from data in context.ModParamUserValue
                                           where data.CompanyID == companyID
                                              && data.N_ == iNMPT.N_
                                           select data);

                            // A conflict exists when any user has a value in both properties and
                            // the two values differ. For example, "'red'" in the model against
                            // "'blue'" in the root counts as a clash; equal values or users
                            // present on one side only do not.
                            var iPMDUVMatch = iPMDUV.Any(x => iPMDUVN.Any(y => x.User_ID == y.User_ID &&
                                                                              x.Value != y.Value));

                            if (iPMDUVMatch == false)
                            {
                                var iPMDVN = (from data in context.ModParamValue
                                              where data.CompanyID == companyID
                                                 && data.N_ == iNMPT.N_
                                              select data);

                                // Group values are compared the same way, keyed by User_Domain.
                                // This is checked only when the user values showed no clash.
                                var iPMDVMatch = iPMDV.Any(x => iPMDVN.Any(y => x.User_Domain == y.User_Domain &&
                                                                               x.Value != y.Value));

                                if (iPMDVMatch == false)
                                {
                                    // No differing values on either side, so the existing root
                                    // property is reused and no new row is created.
                                    migrateValues = false;
                                }
                                else
                                {
                                    // have values and they are different (but have a name parameter clash)
                                    createNewName = true;
                                }
                            }
                            else
                            {
                                // have values and they are different (but have a name parameter clash)
                                createNewName = true;
                            }
                        }
                    }
                    else
                    {
                        // not found
                        string log = string.Format("Migrating the model {0} - the {1} parameter was not found.", propModel, propName);
                        // With no source property there are no values to copy. migrateValues stays
                        // true, so a root property is still created with type Unknown.
                        System.Diagnostics.Trace.WriteLine("*** ZalviRo.Driver.WFFC - MigrateModelPropToSecureProp() - " + log);
                    }

                    // The type is stored as its numeric enum value. GetZalviRoProperty later
                    // parses this number from the second segment.
                    var strPropType = ((short)propType).ToString();

                    // check if has created a new name (done when req name already exists with dif values)
                    if (createNewName == true)
                    {
                        // The new name is the property name, an underscore and the model's file
                        // name without extension. For example, "Color" from model "models\car.xml"
                        // becomes "Color_car".
                        var newParamName = string.Format("{0}_{1}", propName, Path.GetFileNameWithoutExtension(propModel));
                        propName = newParamName;

                        int seqName = 1;
                        // If that name is also taken in the root model, numbers are appended:
                        // "Color_car1", then "Color_car2", and so on until PropertyExists finds it
                        // free. Each probe opens its own context.
                        while (PropertyExists(company, propName, "#") == true)
                        {
                            propName = string.Format("{0}{1}", newParamName, seqName.ToString());
                            seqName++;
                        }
                    }

                    // new on nameProp or not and update iNMPT
                    if (migrateValues == true)
                    {
                        // iNMPT is replaced by the new row, so any earlier root row under the
                        // clashing name is left untouched.
                        iNMPT = new ModParam();
                        iNMPT.CompanyID = companyID;
                        iNMPT.Model = "#";
                        iNMPT.ParamName = propName;
                        var propDesc = string.Format("Created when migrating the model {0} - property: {1}", propModel, propName);
                        // The source description, when present, is appended after the migration
                        // note. It still contains its own U+0001 segments, which therefore follow
                        // the note text.
                        if (iMPT?.Description != null && !iMPT.Description.IsNullOrEmpty())
                            propDesc = string.Format("{0} - {1}", propDesc, iMPT.Description);

                        // The inferred type follows the final separator.
                        iNMPT.Description = propDesc + '\x0001' + strPropType;

                        // SaveChanges fills in the generated N_, which is read below as the id the
                        // values are copied to.
                        iNMPT = context.ModParam.Add(iNMPT);
                        context.SaveChanges();            
                    }                    


                    // insert new from iNMPT
                    int newN_ = iNMPT.N_;

                    // Each source user value is copied to the root property by its new id through
                    // the public setter, with the company name rather than this context.
                    if (iPMDUV != null)
                    {
                        foreach (var itemMPDUV in iPMDUV)
                        {
                            SetUserPropertyByIDValue(company, itemMPDUV.User_ID, newN_, itemMPDUV.Value);
                        }
                    }

                    if (iPMDUV != null)
                    {
                        // Group values are copied the same way, keyed by User_Domain.
                        foreach (var itemMPDV in iPMDV)
                        {
                            SetGroupPropertyByIDValue(company, itemMPDV.User_Domain, newN_, itemMPDV.Value);
                        }
                    }

                    // Returns the name actually stored on the root row: the possibly renamed
                    // propName for a new row, or the existing row's own name when it was reused.
                    return iNMPT.ParamName;
                }
            }
            catch (Exception ex)
            {
                string msg = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(msg);
            }
        }


        /// <summary>
        /// Returns a single ZalviRo property given the property name and the model name
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoProperty_wcf GetPropertyInfos(string company, string propName, string propModel)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var companyID = GetCompanyID(context, company);

                    // Property Informations
                    ModParam propData = (from data in context.ModParam
                                      where data.CompanyID == companyID
                                         && data.Model == propModel
                                         && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)
                                      select data).FirstOrDefault();

                    // The model must match exactly here, while the name comparison is requested
                    // case-insensitive.
                    if (propData != null)
                        return GetZalviRoProperty(context, propData);

                    // This fault is caught by the handler below and thrown again as a new
                    // FaultException built from its message.
                    throw new FaultException("Property not found! (" + propName + ")", new FaultCode("PropNotFound"));                                        
                }
            }
            catch (Exception ex)
            {
                string msg = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(msg);
            }
        }

        /// <summary>
        /// Returns true if a ZalviRo property exists given the property name and the model name
        /// </summary>
        public bool PropertyExists(string company, string propName, string model)
        {
            Init();
            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var companyID = GetCompanyID(context, company);

                    // Property Informations
                    ModParam propData = (from data in context.ModParam
                                         where data.CompanyID == companyID
                                            && data.Model == model
                                            && data.ParamName.Equals(propName, StringComparison.CurrentCultureIgnoreCase)
                                         select data).FirstOrDefault();

                    // Only existence is reported. MigrateModelPropToSecureProp relies on this with
                    // model "#" to find a free root name.
                    return (propData != null);
                }
            }
            catch (Exception ex)
            {
                string msg = GetInnerExceptionsMessage(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                throw new FaultException(msg);
            }
        }
    }
}
