/*
 * Wraps secure properties fetched from the DVSecure service for the web layer and moves their
 * values between two text forms. SecureProperty carries one property's metadata, its own converted
 * value and arrays of per-user and per-group values; DWSecureProperty builds these objects and
 * writes them back. Each service read runs as DWState.DVUser, and stored values pass through
 * GetPropertyValueFromCtrlValue into culture-formatted display text. Saving runs the reverse path,
 * GetPropertyCtrlValue, on each user and group value before AddNewProperty or UpdatePropInfos, and
 * each write or delete that does not throw is followed by ApplySecurity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DVBLL;
using ZalviRo.Driver.Interop.Secure;
using ZalviRo.DataFormat.Converters;
using System.Globalization;

namespace DVWEB
{
    /// <summary>
    /// Class for secure property.
    /// </summary>
    [Serializable]
    public class SecureProperty
    {
        #region Members

        /// <summary>
        /// Holds the numeric type code; it is cast to DWPropertyType to choose how values are
        /// converted, and PropTypeDisplay reads it as a code from 0 to 7.
        /// </summary>
        int _PropType;

        /// <summary>
        /// The property's own value in display form, as produced by GetPropertyValueFromCtrlValue;
        /// stays null when the source value is null.
        /// </summary>
        string _PropValue;

        /// <summary>
        /// One entry per user or group, each pairing an item ID with a display-form value;
        /// UpdatePropertyInfos iterates both arrays, so they must be non-null before saving.
        /// </summary>
        SecurePropValue[] _UsersPropValue;
        SecurePropValue[] _GroupsPropValue;

        #endregion

        /// <summary>
        /// -1 remains for objects built with the parameterless constructor, as GetNewPropInfos
        /// does.
        /// </summary>
        int _PropID = -1;
        string _PropCompany = string.Empty;
        string _PropName = string.Empty;
        string _PropDesc = string.Empty;
        string _PropADAttr;
        /// <summary>
        /// Same "#" default that GetNewPropInfos assigns explicitly.
        /// </summary>
        string _PropModel = "#";


        /// <summary>
        /// Leaves the field defaults: ID -1, model "#", empty name, company and description, type
        /// 0, and null AD attribute, value and arrays.
        /// </summary>
        public SecureProperty()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SecureProperty class.
        /// </summary>
        /// <param name="zalviroProperty"></param>
        public SecureProperty(IZalviRoProperty zalviroProperty)
        {
            // Copies metadata one to one from the service object; a null argument throws here.
            _PropID = zalviroProperty.PropertyID;
            _PropCompany = zalviroProperty.PropertyCompany;
            _PropName = zalviroProperty.PropertyName;
            _PropDesc = zalviroProperty.PropertyDesc;
            _PropType = zalviroProperty.PropertyType;
            _PropModel = zalviroProperty.PropertyModel;
            _PropADAttr = zalviroProperty.PropertyADAttr;

            // Only a non-null value is converted; the conversion uses the type copied just above,
            // so _PropType must be set first.
            if (zalviroProperty.PropertyValue != null)
            {
                _PropValue = DWSecureProperty.GetPropertyValueFromCtrlValue(zalviroProperty.PropertyValue, (DWPropertyType)_PropType);
            }
        }

        #region Properties

        /// <summary>
        /// Get/Set Property ID.
        /// </summary>
        public int PropID
        {
            get
            {
                return _PropID;
            }
            set
            {
                _PropID = value;
            }
        }

        /// <summary>
        /// Get/Set Company identifier.
        /// </summary>
        public string PropCompany
        {
            get
            {
                return _PropCompany;
            }
            set
            {
                _PropCompany = value;
            }
        }

        /// <summary>
        /// Get/Set Property name.
        /// </summary>
        public string PropName
        {
            get
            {
                return _PropName;
            }
            set
            {
                _PropName = value;
            }
        }

        /// <summary>
        /// Get/Set Property Description.
        /// </summary>
        public string PropDesc
        {
            get
            {
                return _PropDesc;
            }
            set
            {
                _PropDesc = value;
            }
        }

        /// <summary>
        /// Get/Set Property
        /// </summary>
        public string PropADAttr
        {
            get
            {
                return _PropADAttr;
            }
            set
            {
                _PropADAttr = value;
            }
        }

        /// <summary>
        /// Get Property Description for Display.
        /// This value is for a better user experience.
        /// Description followed by the operator ' - ' if description exists.
        /// </summary>
        public string PropDescDisplay
        {
            get
            {
                // A null description gives an empty builder, so "Sales" becomes "Sales - " while
                // null or empty gives an empty string.
                StringBuilder strDesc = new StringBuilder(_PropDesc);
                if (strDesc.Length > 0)
                {
                    strDesc.Append(" - ");
                }
                return strDesc.ToString();
            }
        }

        /// <summary>
        /// Get/Set Property type.
        /// </summary>
        public int PropType
        {
            get
            {
                return _PropType;
            }
            set
            {
                _PropType = value;
            }
        }

        /// <summary>
        /// Get/Set Property model.
        /// </summary>
        public string PropModel
        {
            get
            {
                return _PropModel;
            }
            set
            {
                _PropModel = value;
            }
        }

        /// <summary>
        /// Returns the Property Type name.
        /// </summary>
        public string PropTypeDisplay
        {
            get
            {
                string str = Resources.Secure.TypeUnknown;

                // Codes outside 0 to 7 keep the TypeUnknown label.
                switch (_PropType)
                {
                    case 0:
                        str = Resources.Secure.TypeString;
                        break;
                    case 1:
                        str = Resources.Secure.TypeNumeric;
                        break;
                    case 2:
                        str = Resources.Secure.TypeDate;
                        break;
                    case 3:
                        str = Resources.Secure.TypeTime;
                        break;
                    case 4:
                        str = Resources.Secure.TypeTimestamp;
                        break;
                    case 5:
                        str = Resources.Secure.TypeMultivalues;
                        break;
                    case 6:
                        str = Resources.Secure.ADUserAttribute;
                        break;
                    case 7:
                        str = Resources.Secure.ADGroupAttribute;
                        break;
                }

                // Every "%s" in the localized template is replaced by the chosen type label.
                return Resources.Secure.PropTypeDisplay.Replace("%s", str);
            }
        }

        /// <summary>
        /// Get/Set Property Value.
        /// </summary>
          
        public string PropValue
        {
            get
            {
                return _PropValue;
            }
            set
            {
                _PropValue = value;
            }
        }

        /// <summary>
        /// Get/Set Property Values of the groups.
        /// </summary>

        public SecurePropValue[] GroupsPropValue
        {
            get
            {
                return _GroupsPropValue;
            }
            set
            {
                _GroupsPropValue = value;
            }
        }

        /// <summary>
        /// Get/Set Property Values of the users.
        /// </summary>

        public SecurePropValue[] UsersPropValue
        {
            get
            {
                return _UsersPropValue;
            }
            set
            {
                _UsersPropValue = value;
            }
        }
        #endregion
    }

    public static class DWSecureProperty
    {
        /// <summary>
        /// Get all properties with the given company and requested by the user
        /// </summary>
        /// <param name="company"></param>
        /// <returns></returns>
        public static List<SecureProperty> GetAllProperties(string company)
        {
            // The service call runs under the logged-in user; its array is then filtered rather
            // than returned as is.
            IZalviRoProperty[] properties = DVSecure.GetSecureAllProperties(DWState.DVUser, company);

            // AD user and group attribute properties are kept only when the current user signed in
            // with Windows authentication; under any other mode they are skipped.
            bool bIncludeADAttributes = DWState.DVUser.AuthMode == DVSecurity.AuthMode.Windows;

            List<SecureProperty> props = new List<SecureProperty>();

            foreach (IZalviRoProperty property in properties)
            {
                if (!bIncludeADAttributes && (property.PropertyType == (int)DWPropertyType.AD_User || property.PropertyType == (int)DWPropertyType.AD_Group))
                    continue;

                props.Add(new SecureProperty(property));
            }

            return props;
        }

        /// <summary>
        /// Get all properties of the logged user, company and user specified
        /// </summary>
        /// <param name="company"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static List<SecureProperty> GetUserProperties(string company, string user)
        {
            // Same AD filtering as GetAllProperties, applied to the properties of one user.
            IZalviRoProperty[] properties = DVSecure.GetSecureUserProperties(DWState.DVUser, company, user);
            bool bIncludeADAttributes = DWState.DVUser.AuthMode == DVSecurity.AuthMode.Windows;

            List<SecureProperty> props = new List<SecureProperty>();

            foreach (IZalviRoProperty property in properties)
            {
                if (!bIncludeADAttributes && (property.PropertyType == (int)DWPropertyType.AD_User || property.PropertyType == (int)DWPropertyType.AD_Group))
                    continue;

                props.Add(new SecureProperty(property));
            }

            return props;
        }

        /// <summary>
        /// Get all properties of the logged user, company and group specified
        /// </summary>
        /// <param name="company"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        public static List<SecureProperty> GetGroupProperties(string company, string group)
        {
            // Same AD filtering as GetAllProperties, applied to the properties of one group.
            IZalviRoProperty[] properties = DVSecure.GetSecureGroupProperties(DWState.DVUser, company, group);

            bool bIncludeADAttributes = DWState.DVUser.AuthMode == DVSecurity.AuthMode.Windows;

            List<SecureProperty> props = new List<SecureProperty>();

            foreach (IZalviRoProperty property in properties)
            {
                if (!bIncludeADAttributes && (property.PropertyType == (int)DWPropertyType.AD_User || property.PropertyType == (int)DWPropertyType.AD_Group))
                    continue;

                props.Add(new SecureProperty(property));
            }

            return props;
        }

        /// <summary>
        /// The Unknown member gets the multivalue label, and members not listed, including the AD
        /// types, get TypeUnknown.
        /// </summary>
        public static string GetLabelPropertyType(DWPropertyType type)
        {
            string str = Resources.Secure.TypeUnknown;

            switch (type)
            {
                case DWPropertyType.String:
                    str = Resources.Secure.TypeString;
                    break;
                case DWPropertyType.Numeric:
                    str = Resources.Secure.TypeNumeric;
                    break;
                case DWPropertyType.Date:
                    str = Resources.Secure.TypeDate;
                    break;
                case DWPropertyType.Time:
                    str = Resources.Secure.TypeTime;
                    break;
                case DWPropertyType.Timestamp:
                    str = Resources.Secure.TypeTimestamp;
                    break;
                case DWPropertyType.Unknown:
                    str = Resources.Secure.TypeMultivalues;
                    break;
            }

            return str;
        }

        public static string GetStringValueFromCtrlValue(string str)
        {
            // Null and empty pass through unchanged.
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            int len = str.Length;
            // Only a value wrapped in single quotes at both ends is unquoted, with doubled quotes
            // collapsed; for example 'it''s' becomes it's, while a lone quote or an unquoted value
            // is returned as is.
            if (len > 1 && str[0] == '\'' && str[len - 1] == '\'')
            {
                // Removing \' double.
                str = str.Substring(1, len - 2).Replace("''", "'");
            }

            return str;
        }

        public static string GetNumericValueFromCtrlValue(string str)
        {
            decimal val;
            // Parses the stored invariant form, where the decimal separator is a dot, and formats
            // it in the current culture; for example 1234.5 comes back as 1234,5 under a
            // comma-decimal culture. Unparsable or null input gives null.
            if (Decimal.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
            {
                return val.ToString();
            }

            return null;
        }

        public static string GetDateValueFromCtrlValue(string str)
        {
            // Accepts the stored pattern {d 'yyyy-MM-dd'} and also a variant with the closing
            // brace before the final quote; the backslashes make d and the quotes literal.
            string[] formats = { @"{\d \'yyyy-MM-dd\'}", @"{\d \'yyyy-MM-dd}\'" };

            DateTime val;
            if (DateTime.TryParseExact(str, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out val))
            {
                // Output follows the current culture's short date pattern; input matching neither
                // pattern yields null.
                return val.ToShortDateString();
            }

            return null;
        }

        public static string GetTimeValueFromCtrlValue(string str)
        {
            DateTime val;
            // The stored time form is {t 'HH:mm:ss'}, read with the invariant culture and shown as
            // the culture's long time; other input gives null.
            if (DateTime.TryParseExact(str, @"{\t \'HH:mm:ss\'}", CultureInfo.InvariantCulture, DateTimeStyles.None, out val))
            {
                return val.ToLongTimeString();
            }

            return null;
        }

        public static string GetTimestampValueFromCtrlValue(string str)
        {
            DateTime val;
            // The stored timestamp form is {ts 'yyyy-MM-dd HH:mm:ss'}; the result joins the short
            // date and long time with a space, and other input gives null.
            if (DateTime.TryParseExact(str, @"{\t\s \'yyyy-MM-dd HH:mm:ss\'}", CultureInfo.InvariantCulture, DateTimeStyles.None, out val))
            {
                return val.ToShortDateString() + " " + val.ToLongTimeString();
            }

            return null;
        }

        public static string GetPropertyValueFromCtrlValue(string ctrlVal, DWPropertyType type)
        {
            // Starts as the input so that types without a case, and any exception from a
            // converter, leave the value unchanged.
            string ret = ctrlVal;

            try
            {
                switch (type)
                {
                    case DWPropertyType.String:
                        ret = GetStringValueFromCtrlValue(ctrlVal);
                        break;

                    case DWPropertyType.Numeric:
                        ret = GetNumericValueFromCtrlValue(ctrlVal);
                        break;

                    case DWPropertyType.Date:
                        ret = GetDateValueFromCtrlValue(ctrlVal);
                        break;

                    case DWPropertyType.Time:
                        ret = GetTimeValueFromCtrlValue(ctrlVal);
                        break;

                    case DWPropertyType.Timestamp:
                        ret = GetTimestampValueFromCtrlValue(ctrlVal);
                        break;
                    // Types other than the five listed above are returned exactly as stored.
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Get the property value between quote characters, doubling the quotes contained in it.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetStringCtrlValue(string str)
        {
            // Null and empty stay as they are instead of becoming a pair of quotes.
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            // Inverse of GetStringValueFromCtrlValue: it's becomes 'it''s'.
            return "'" + str.Replace("'", "''") + "'";
        }

        public static string GetNumericCtrlValue(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            decimal val;
            // Reads the user's entry in the current culture and writes it in invariant form, the
            // form GetNumericValueFromCtrlValue expects back; unparsable text gives null.
            if (decimal.TryParse(str, NumberStyles.Any, CultureInfo.CurrentCulture, out val))
            {
                return val.ToString(CultureInfo.InvariantCulture);
            }

            return null;
        }

        public static string GetDateCtrlValue(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            DateTime val;
            // Parsed with the current culture; any time part is dropped by the yyyy-MM-dd output.
            if (DateTime.TryParse(str, out val))
            {
                return val.ToString(@"{\d \'yyyy-MM-dd\'}", CultureInfo.InvariantCulture);
            }

            return null;
        }

        public static string GetTimeCtrlValue(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            DateTime val;
            if (DateTime.TryParse(str, out val))
            {
                // Only the time of day is kept, in 24-hour {t '...'} form.
                return val.ToString(@"{\t \'HH:mm:ss\'}");
            }

            return null;
        }

        public static string GetTimestampCtrlValue(string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            DateTime val;
            if (DateTime.TryParse(str, out val))
            {
                // Writes {ts 'yyyy-MM-dd HH:mm:ss'} with the invariant culture, matching the
                // pattern GetTimestampValueFromCtrlValue parses.
                return val.ToString(@"{\t\s \'yyyy-MM-dd HH:mm:ss\'}", CultureInfo.InvariantCulture);
            }

            return null;
        }

        public static string GetPropertyCtrlValue(string val, DWPropertyType type)
        {
            // As in GetPropertyValueFromCtrlValue, the input is the fallback for unlisted types
            // and for any exception.
            string ret = val;
            try
            {
                switch (type)
                {
                    case DWPropertyType.String:
                        ret = GetStringCtrlValue(val);
                        break;

                    case DWPropertyType.Numeric:
                        ret = GetNumericCtrlValue(val);
                        break;

                    case DWPropertyType.Date:
                        ret = GetDateCtrlValue(val);
                        break;

                    case DWPropertyType.Time:
                        ret = GetTimeCtrlValue(val);
                        break;

                    case DWPropertyType.Timestamp:
                        ret = GetTimestampCtrlValue(val);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        public static string GetDisplayValue(string str, DWPropertyType type)
        {
            // String and any other unlisted type, as well as text that fails to parse, yield an
            // empty string rather than the input.
            switch (type)
            {
                case DWPropertyType.Numeric:
                    decimal nVal;
                    // Parsed and formatted in the current culture; since NumberStyles.Any allows
                    // parentheses, "(5)" is shown as -5.
                    if (decimal.TryParse(str, NumberStyles.Any, CultureInfo.CurrentCulture, out nVal))
                    {
                        return nVal.ToString();
                    }
                    break;
                case DWPropertyType.Date:
                    DateTime dtVal;
                    if (DateTime.TryParse(str, out dtVal))
                    {
                        return dtVal.ToShortDateString();
                    }
                    break;

                case DWPropertyType.Time:
                    DateTime tVal;
                    if (DateTime.TryParse(str, out tVal))
                    {
                        return tVal.ToLongTimeString();
                    }
                    break;

                case DWPropertyType.Timestamp:
                    DateTime tsVal;
                    if (DateTime.TryParse(str, out tsVal))
                    {
                        return tsVal.ToShortDateString() + " " + tsVal.ToLongTimeString();
                    }
                    break;
            }

            return "";
        }

        public static string GetDateISO(string str)
        {
            DateTime val;
            // Null or unparsable input falls back to the current local time instead of failing.
            if (!DateTime.TryParse(str, out val))
            {
                val = DateTime.Now;
            }

            // "o" is the round-trip pattern, yyyy-MM-ddTHH:mm:ss.fffffff followed by Z or an
            // offset when the value's Kind is UTC or local.
            return val.ToString("o");
        }

        /// <summary>
        /// Get property informations.
        /// </summary>
        /// <param name="company">Company identifier</param>
        /// <param name="propName">Property name</param>
        /// <returns></returns>
        public static SecureProperty GetPropertyInfos(string company, string propName)
        {
            // Metadata comes first; its type then drives the conversion of every user and group
            // value below.
            IZalviRoProperty propInfos = DVSecure.GetSecurePropInfos(DWState.DVUser, company, propName);

            SecureProperty secProperty = new SecureProperty(propInfos);

            string userZalviRoPropValue;
            // One value request is made per user and per group, so the number of service calls
            // grows with users plus groups.
            IZalviRoUser[] userInfos = DVSecure.GetSecureUsers(DWState.DVUser, company);

            List<SecurePropValue> lSecurePropVal = new List<SecurePropValue>();

            // The cast to the concrete ZalviRoUser throws if the service returns another IZalviRoUser
            // implementation.
            foreach (ZalviRoUser userInfo in userInfos)
            {
                userZalviRoPropValue = DVSecure.GetSecureUserPropValue(DWState.DVUser, company, userInfo.UserID, propInfos.PropertyID);
                // Each entry is stored in display form, converted with the property's own type.
                lSecurePropVal.Add(new SecurePropValue(userInfo.UserID, GetPropertyValueFromCtrlValue(userZalviRoPropValue, (DWPropertyType)secProperty.PropType)));
            }

            // ToArray copies the list, so clearing it afterwards for the groups leaves this array
            // intact.
            secProperty.UsersPropValue = lSecurePropVal.ToArray();

            IZalviRoGroup[] groupInfos = DVSecure.GetSecureGroups(DWState.DVUser, company);
            lSecurePropVal.Clear();
            foreach (ZalviRoGroup groupInfo in groupInfos)
            {
                string groupZalviRoPropValue = DVSecure.GetSecureGroupPropValue(DWState.DVUser, company, groupInfo.GroupID, propInfos.PropertyID);
                lSecurePropVal.Add(new SecurePropValue(groupInfo.GroupID, GetPropertyValueFromCtrlValue(groupZalviRoPropValue, (DWPropertyType)secProperty.PropType)));
            }

            secProperty.GroupsPropValue = lSecurePropVal.ToArray();
            return secProperty;
        }

        public static bool DeleteProperty(string company, string propName)
        {
            // ApplySecurity runs whether or not the delete reported success; only the delete
            // result is returned.
            bool ret = DVSecure.DeleteProperty(DWState.DVUser, company, propName);

            DVSecure.ApplySecurity(DWState.DVUser);

            return ret;
        }

        /// <summary>
        /// Update secure property informations.
        /// </summary>
        /// <param name="company"></param>
        /// <param name="propName"></param>
        /// <param name="propInfos"></param>
        public static void UpdatePropertyInfos(string company, string propName, SecureProperty propInfos, bool bNewProp)
        {
            List<ZalviRoPropertyValue> usersPropInfos = new List<ZalviRoPropertyValue>();
            // Each entry is converted to stored form using the edited PropType, so a changed type
            // reformats every user and group value.
            foreach (SecurePropValue inf in propInfos.UsersPropValue)
            {
                ZalviRoPropertyValue prop = new ZalviRoPropertyValue();
                prop.ItemID = inf.ItemID;
                prop.PropertyValue = GetPropertyCtrlValue(inf.Value, (DWPropertyType)propInfos.PropType);
                usersPropInfos.Add(prop);
            }

            List<ZalviRoPropertyValue> groupsPropInfos = new List<ZalviRoPropertyValue>();
            foreach (SecurePropValue inf in propInfos.GroupsPropValue)
            {
                ZalviRoPropertyValue prop = new ZalviRoPropertyValue();
                prop.ItemID = inf.ItemID;
                prop.PropertyValue = GetPropertyCtrlValue(inf.Value, (DWPropertyType)propInfos.PropType);
                groupsPropInfos.Add(prop);
            }

            // A new property is created from name, description, type, AD attribute and the
            // converted values; PropModel is not sent on this path.
            if (bNewProp)
            {
                try
                {
                    DVSecure.AddNewProperty(DWState.DVUser, company, propInfos.PropName, propInfos.PropDesc, propInfos.PropType, propInfos.PropADAttr, usersPropInfos.ToArray(), groupsPropInfos.ToArray());
                }
                catch (System.ServiceModel.FaultException e)
                {
                    // Only the PropertyAlreadyExists fault code is turned into a localized
                    // message; other faults are rethrown.
                    if (e.Code.Name == "PropertyAlreadyExists")
                    {
                        throw new Exception(Resources.Secure.ErrPropExists);
                    }

                    throw e;
                }
            }
            else
            {
                // propName names the stored property to change, while this record carries the
                // edited values, including PropName.
                ZalviRoProperty propDescription = new ZalviRoProperty();
                propDescription.PropertyName = propInfos.PropName;
                propDescription.PropertyDesc = propInfos.PropDesc;
                propDescription.PropertyType = propInfos.PropType;
                propDescription.PropertyModel = propInfos.PropModel;
                propDescription.PropertyADAttr = propInfos.PropADAttr;
                DVSecure.UpdatePropInfos(DWState.DVUser, company, propName, propDescription, usersPropInfos.ToArray(), groupsPropInfos.ToArray());
            }

            // Reached only when the add or update did not throw.
            DVSecure.ApplySecurity(DWState.DVUser);
        }

        /// <summary>
        /// Get property infos.
        /// </summary>
        /// <param name="company">Company identifier</param>
        /// <param name="propName">Property name</param>
        /// <returns></returns>
        public static SecureProperty GetPropertyDisplayInfos(string company, string propName)
        {
            // Metadata only: the user and group value arrays stay null, so this result cannot be
            // passed to UpdatePropertyInfos as is.
            IZalviRoProperty propInfos = DVSecure.GetSecurePropInfos(DWState.DVUser, company, propName);

            return new SecureProperty(propInfos);
        }

        /// <summary>
        /// Get new property infos.
        /// </summary>
        /// <param name="company">Company identifier</param>
        /// <param name="propName">Property name</param>
        /// <returns></returns>
        public static SecureProperty GetNewPropInfos(string company, string propName)
        {
            // Builds an unsaved property with ID -1, String type and a null value for each user
            // and group, ready for UpdatePropertyInfos with bNewProp true.
            SecureProperty secProperty = new SecureProperty();
            secProperty.PropName = propName;
            secProperty.PropCompany = company;
            secProperty.PropDesc = string.Empty;
            secProperty.PropType = (int)DWPropertyType.String;
            secProperty.PropModel = "#";
            secProperty.UsersPropValue = new List<SecurePropValue>().ToArray();

            IZalviRoUser[] userInfos = DVSecure.GetSecureUsers(DWState.DVUser, company);

            List<SecurePropValue> lSecurePropVal = new List<SecurePropValue>();
            // Same concrete-type casts as in GetPropertyInfos; the null values pass through
            // GetPropertyCtrlValue unchanged when saved.
            foreach (ZalviRoUser userInfo in userInfos)
            {
                lSecurePropVal.Add(new SecurePropValue(userInfo.UserID, null));
            }
            secProperty.UsersPropValue = lSecurePropVal.ToArray();

            IZalviRoGroup[] groupInfos = DVSecure.GetSecureGroups(DWState.DVUser, company);
            lSecurePropVal.Clear();
            foreach (ZalviRoGroup groupInfo in groupInfos)
            {
                lSecurePropVal.Add(new SecurePropValue(groupInfo.GroupID, null));
            }
            secProperty.GroupsPropValue = lSecurePropVal.ToArray();

            return secProperty;
        }
    }

}
