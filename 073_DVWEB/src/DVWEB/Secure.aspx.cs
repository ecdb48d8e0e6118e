/*
 * Static helpers behind the secure-property page. They load a company's properties through
 * DVBLL.DVSecure on behalf of DWState.DVUser and wrap them in SecureProperty objects. Values move
 * between two forms. The stored form uses quoted strings, invariant numbers and brace-wrapped
 * date/time patterns; the display form uses current-culture text. The
 * GetPropertyValueFromCtrlValue and GetPropertyCtrlValue dispatchers convert in each direction.
 * Saving and deleting both end with ApplySecurity.
 */
using ZalviRo.Driver.Interop.Secure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;

namespace DVWEB
{
	public static class DWSecureProperty
	{
		public static List<SecureProperty> GetAllProperties(string company)
		{
			IZalviRoProperty[] arrProps = DVBLL.DVSecure.GetSecureAllProperties(DWState.DVUser, company);

			bool isWindowsMode = (DVBLL.DVSecurity.AuthMode.Windows == DWState.DVUser.AuthMode);

			List<SecureProperty> lstProps = new List<SecureProperty>();

			foreach (IZalviRoProperty icnDProp in arrProps)
			{
				// Properties of type 6 or 7 are kept only when the current user signed in with
				// Windows authentication; every other type passes in either mode.
				if (isWindowsMode || (icnDProp.PropertyType != 6 && icnDProp.PropertyType != 7))
				{
					lstProps.Add(new SecureProperty(icnDProp));
				}
			}

			return lstProps;
		}

		/// <summary>
		/// Same type filter as GetAllProperties, applied to one user's properties.
		/// </summary>
		public static List<SecureProperty> GetUserProperties(string company, string user)
		{
			IZalviRoProperty[] arrProps = DVBLL.DVSecure.GetSecureUserProperties(DWState.DVUser, company, user);

			bool isWindowsMode = (DVBLL.DVSecurity.AuthMode.Windows == DWState.DVUser.AuthMode);

			List<SecureProperty> lstProps = new List<SecureProperty>();

			foreach (IZalviRoProperty icnDProp in arrProps)
			{
				if (isWindowsMode || (icnDProp.PropertyType != 6 && icnDProp.PropertyType != 7))
				{
					lstProps.Add(new SecureProperty(icnDProp));
				}
			}

			return lstProps;
		}

		/// <summary>
		/// Same type filter as GetAllProperties, applied to one group's properties.
		/// </summary>
		public static List<SecureProperty> GetGroupProperties(string company, string group)
		{
			IZalviRoProperty[] arrProps = DVBLL.DVSecure.GetSecureGroupProperties(DWState.DVUser, company, group);

			bool isWindowsMode = (DVBLL.DVSecurity.AuthMode.Windows == DWState.DVUser.AuthMode);

			List<SecureProperty> lstProps = new List<SecureProperty>();

			foreach (IZalviRoProperty icnDProp in arrProps)
			{
				if (isWindowsMode || (icnDProp.PropertyType != 6 && icnDProp.PropertyType != 7))
				{
					lstProps.Add(new SecureProperty(icnDProp));
				}
			}

			return lstProps;
		}

		public static string GetLabelPropertyType(DWPropertyType type)
		{
			// Any value not listed keeps the TypeUnknown label, while DWPropertyType.Unknown
			// itself maps to the multivalue label.
			string retVal = DVWEB.Resources.Secure.TypeUnknown;
			switch (type)
			{
				case DWPropertyType.String:
					retVal = DVWEB.Resources.Secure.TypeString;
					break;
				case DWPropertyType.Numeric:
					retVal = DVWEB.Resources.Secure.TypeNumeric;
					break;
				case DWPropertyType.Date:
					retVal = DVWEB.Resources.Secure.TypeDate;
					break;
				case DWPropertyType.Time:
					retVal = DVWEB.Resources.Secure.TypeTime;
					break;
				case DWPropertyType.Timestamp:
					retVal = DVWEB.Resources.Secure.TypeTimestamp;
					break;
				case DWPropertyType.Unknown:
					retVal = DVWEB.Resources.Secure.TypeMultivalues;
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Return the string value from the one used in the Edit ctrl
		/// </summary>
		public static string GetStringValueFromCtrlValue(string str)
		{
			if (String.IsNullOrEmpty(str))
				return str;
			else
			{
				int strCnt = str.Length;
				// Quotes are stripped only when the text is at least two characters long and both
				// starts and ends with a single quote. Doubled quotes inside then collapse, so
				// 'it''s' becomes it's. A lone quote or unquoted text comes back unchanged.
				if (strCnt > 1)
				{
					if (str[0] == '\'' && str[strCnt - 1] == '\'')
					{ // remove (single) quotes
						str = str.Substring(1, strCnt - 2).Replace("''", "'");
					}
				}
				return str;
			}
		}

		/// <summary>
		/// GetNumericValueFromCtrlValue
		/// Return the display numeric value in the Edit ctrl
		/// </summary>
		public static string GetNumericValueFromCtrlValue(string str)
		{
			decimal val;
			// Parses invariantly (dot decimal) but formats in the current culture, so stored 1.5
			// shows as 1,5 under a comma-decimal culture; unparsable text gives null.
			if (decimal.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				return val.ToString();
			return null;
		}

		/// <summary>
		/// Return the display date value in the Edit ctrl
		/// </summary>
		public static string GetDateValueFromCtrlValue(string str)
		{
			// The input must match one pattern exactly; the second differs only in placing the
			// closing quote after the brace. Anything else returns null.
			string[] formats = { @"{\d \'yyyy-MM-dd\'}", @"{\d \'yyyy-MM-dd}\'" };
			DateTime date;
			if (DateTime.TryParseExact(str, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date.ToShortDateString();
			return null;
		}

		/// <summary>
		/// Return the display time value in the Edit ctrl
		/// </summary>
		public static string GetTimeValueFromCtrlValue(string str)
		{
			DateTime date;
			// Exact match on the brace-wrapped time pattern; the result is the current culture's
			// long time, or null on mismatch.
			if (DateTime.TryParseExact(str, @"{\t \'HH:mm:ss\'}", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date.ToLongTimeString();
			return null;
		}

		/// <summary>
		/// Return the display timestamp value in the Edit ctrl
		/// </summary>
		public static string GetTimestampValueFromCtrlValue(string str)
		{
			DateTime date;
			// Exact match on the brace-wrapped date-time pattern; the result joins the short date
			// and long time with a space, or null on mismatch.
			if (DateTime.TryParseExact(str, @"{\t\s \'yyyy-MM-dd HH:mm:ss\'}", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date.ToShortDateString() + " " + date.ToLongTimeString();
			return null;
		}

		/// <summary>
		/// Return the display value in the Edit ctrl from the one used in the Edit ctrl
		/// </summary>
		public static string GetPropertyValueFromCtrlValue(string ctrlVal, DWPropertyType type)
		{
			// Types without a case, including Unknown, return the input unchanged. A parse failure
			// in a helper yields null, not the input. If a helper throws, retVal has not yet been
			// reassigned, so the original value is returned.
			string retVal = ctrlVal;
			try
			{
				switch (type)
				{
					case DWPropertyType.String:
						retVal = GetStringValueFromCtrlValue(ctrlVal);
						break;
					case DWPropertyType.Numeric:
						retVal = GetNumericValueFromCtrlValue(ctrlVal);
						break;
					case DWPropertyType.Date:
						retVal = GetDateValueFromCtrlValue(ctrlVal);
						break;
					case DWPropertyType.Time:
						retVal = GetTimeValueFromCtrlValue(ctrlVal);
						break;
					case DWPropertyType.Timestamp:
						retVal = GetTimestampValueFromCtrlValue(ctrlVal);
						break;
				}
			}
			catch (Exception)
			{ }
			return retVal;
		}

		public static string GetStringCtrlValue(string str)
		{
			// Null or empty passes through with no quotes added. Otherwise this is the inverse of
			// GetStringValueFromCtrlValue: it's becomes 'it''s'.
			if (String.IsNullOrEmpty(str))
				return str;
			else
				return "'" + str.Replace("'", "''") + "'";
		}

		public static string GetNumericCtrlValue(string str)
		{
			if (String.IsNullOrEmpty(str))
			{
				return str;
			}
			else
			{
				decimal val;
				// Reads the entry in the current culture and writes it invariantly, reversing
				// GetNumericValueFromCtrlValue: 1,5 under a comma-decimal culture becomes 1.5.
				// Unparsable text gives null.
				if (decimal.TryParse(str, NumberStyles.Any, CultureInfo.CurrentCulture, out val))
				{
					return val.ToString(CultureInfo.InvariantCulture);
				}
			}
			return null;
		}

		public static string GetDateCtrlValue(string str)
		{
			if (String.IsNullOrEmpty(str))
			{
				return str;
			}
			else
			{
				DateTime date;
				// Current-culture parse. Only the date part is written, in the first pattern
				// GetDateValueFromCtrlValue accepts, so the round trip holds.
				if (DateTime.TryParse(str, out date))
				{
					return date.ToString(@"{\d \'yyyy-MM-dd\'}");
				}
			}
			return null;
		}

		public static string GetTimeCtrlValue(string str)
		{
			if (String.IsNullOrEmpty(str))
			{
				return str;
			}
			else
			{
				DateTime date;
				if (DateTime.TryParse(str, out date))
				{
					// The date part of the parsed value is discarded; only hours, minutes and
					// seconds are stored.
					return date.ToString(@"{\t \'HH:mm:ss\'}");
				}
			}
			return null;
		}

		public static string GetTimestampCtrlValue(string str)
		{
			if (String.IsNullOrEmpty(str))
			{
				return str;
			}
			else
			{
				DateTime date;
				if (DateTime.TryParse(str, out date))
				{
					// Writes date and time in the pattern GetTimestampValueFromCtrlValue expects
					// back.
					return date.ToString(@"{\t\s \'yyyy-MM-dd HH:mm:ss\'}");
				}
			}
			return null;
		}

		public static string GetPropertyCtrlValue(string val, DWPropertyType type)
		{
			// Mirror of GetPropertyValueFromCtrlValue with the same fallbacks: unlisted types keep
			// the input, parse failures give null, and exceptions keep the original value.
			string retVal = val;
			try
			{
				switch (type)
				{
					case DWPropertyType.String:
						retVal = GetStringCtrlValue(val);
						break;
					case DWPropertyType.Numeric:
						retVal = GetNumericCtrlValue(val);
						break;
					case DWPropertyType.Date:
						retVal = GetDateCtrlValue(val);
						break;
					case DWPropertyType.Time:
						retVal = GetTimeCtrlValue(val);
						break;
					case DWPropertyType.Timestamp:
						retVal = GetTimestampCtrlValue(val);
						break;
				}
			}
			catch (Exception)
			{ }
			return retVal;
		}

		public static string GetDisplayValue(string str, DWPropertyType type)
		{
			DateTime date;
			// Unlike the FromCtrlValue helpers, this reads current-culture text. String, unlisted
			// types and unparsable input all give an empty string, never null.
			switch (type)
			{
				case DWPropertyType.Numeric:
					decimal val;
					if (decimal.TryParse(str, NumberStyles.Any, CultureInfo.CurrentCulture, out val))
					{
						return val.ToString();
					}
					break;
				case DWPropertyType.Date:
					if (DateTime.TryParse(str, out date))
					{
						return (date.ToShortDateString());
					}
					break;
				case DWPropertyType.Time:
					if (DateTime.TryParse(str, out date))
					{
						return (date.ToLongTimeString());
					}
					break;
				case DWPropertyType.Timestamp:
					if (DateTime.TryParse(str, out date))
					{
						return (date.ToShortDateString() + " " + date.ToLongTimeString());
					}
					break;
			}
			return "";
		}

		public static string GetDateISO(string str)
		{
			DateTime date;
			// Null or any text TryParse rejects falls back to the current local time, so a
			// round-trip "o" string is always returned.
			if (!DateTime.TryParse(str, out date))
				date = DateTime.Now;
			return date.ToString("o");
		}

		public static SecureProperty GetPropertyInfos(string company, string propName)
		{
			// Loads the property, then fetches one value per user and per group of the company.
			// Each value is converted from stored to display form using the property's own type.
			IZalviRoProperty zalviroProp = DVBLL.DVSecure.GetSecurePropInfos(DWState.DVUser, company, propName);
			SecureProperty propInfos = new SecureProperty(zalviroProp);

			IZalviRoUser[] users = DVBLL.DVSecure.GetSecureUsers(DWState.DVUser, company);
			List<SecurePropValue> listVals = new List<SecurePropValue>();
			string sVal;
			foreach (IZalviRoUser user in users)
			{
				// Every entry is cast to the concrete type, so any other IZalviRoUser implementation
				// throws InvalidCastException.
				ZalviRoUser zalviroUser = (ZalviRoUser)user;
				sVal = DVBLL.DVSecure.GetSecureUserPropValue(DWState.DVUser, company, zalviroUser.UserID, zalviroProp.PropertyID);
				listVals.Add(new SecurePropValue(zalviroUser.UserID, GetPropertyValueFromCtrlValue(sVal, (DWPropertyType)propInfos.PropType)));
			}
			propInfos.UsersPropValue = listVals.ToArray();

			IZalviRoGroup[] groups = DVBLL.DVSecure.GetSecureGroups(DWState.DVUser, company);
			// ToArray has already copied the user values, so clearing lets the same list collect
			// group values from empty.
			listVals.Clear();
			foreach (IZalviRoGroup group in groups)
			{
				ZalviRoGroup zalviroGroup = (ZalviRoGroup)group;
				sVal = DVBLL.DVSecure.GetSecureGroupPropValue(DWState.DVUser, company, zalviroGroup.GroupID, zalviroProp.PropertyID);
				listVals.Add(new SecurePropValue(zalviroGroup.GroupID, GetPropertyValueFromCtrlValue(sVal, (DWPropertyType)propInfos.PropType)));
			}
			propInfos.GroupsPropValue = listVals.ToArray();

			return propInfos;
		}

		public static bool DeleteProperty(string company, string propName)
		{
			bool retVal;
			retVal = DVBLL.DVSecure.DeleteProperty(DWState.DVUser, company, propName);

			// Security is reapplied after the delete whatever it returned, and the delete's result
			// is passed back afterwards.
			DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
			return retVal;
		}

		public static void UpdatePropertyInfos(string company, string propName, SecureProperty propInfos, bool bNewProp)
		{
			// Every user and group value is converted from display to stored form with the
			// property's type before saving. A value that fails to parse is sent as null.
			List<ZalviRoPropertyValue> lValuesUsers = new List<ZalviRoPropertyValue>();
			foreach (SecurePropValue spv in propInfos.UsersPropValue)
			{
				ZalviRoPropertyValue pv = new ZalviRoPropertyValue();
				pv.ItemID = spv.ItemID;
				pv.PropertyValue = GetPropertyCtrlValue(spv.Value, (DWPropertyType)propInfos.PropType);
				lValuesUsers.Add(pv);
			}
			List<ZalviRoPropertyValue> lValuesGroups = new List<ZalviRoPropertyValue>();
			foreach (SecurePropValue spv in propInfos.GroupsPropValue)
			{
				ZalviRoPropertyValue pv = new ZalviRoPropertyValue();
				pv.ItemID = spv.ItemID;
				pv.PropertyValue = GetPropertyCtrlValue(spv.Value, (DWPropertyType)propInfos.PropType);
				lValuesGroups.Add(pv);
			}
			// A new property is created under propInfos.PropName, and PropModel is not passed on
			// this path. An update targets the propName argument, separately from the name carried
			// in zalviroProp.
			if (bNewProp)
			{
				try
				{
					DVBLL.DVSecure.AddNewProperty(DWState.DVUser, company, propInfos.PropName, propInfos.PropDesc, propInfos.PropType, propInfos.PropADAttr, lValuesUsers.ToArray(), lValuesGroups.ToArray());
				}
				catch (global::System.ServiceModel.FaultException ex)
				{
					// Only the PropertyAlreadyExists fault becomes the localized message; any
					// other fault is rethrown.
					if (ex.Code.Name == "PropertyAlreadyExists")
						throw new Exception(DVWEB.Resources.Secure.ErrPropExists);
					throw ex;
				}
			}
			else
			{
				ZalviRoProperty zalviroProp = new ZalviRoProperty();
				zalviroProp.PropertyName = propInfos.PropName;
				zalviroProp.PropertyDesc = propInfos.PropDesc;
				zalviroProp.PropertyType = propInfos.PropType;
				zalviroProp.PropertyModel = propInfos.PropModel;
				zalviroProp.PropertyADAttr = propInfos.PropADAttr;
				DVBLL.DVSecure.UpdatePropInfos(DWState.DVUser, company, propName, zalviroProp, lValuesUsers.ToArray(), lValuesGroups.ToArray());
			}
			// Runs after either path, but is not reached if the add or update throws.
			DVBLL.DVSecure.ApplySecurity(DWState.DVUser);
		}

		public static SecureProperty GetPropertyDisplayInfos(string company, string propName)
		{
			// Metadata only: unlike GetPropertyInfos, no per-user or per-group values are fetched.
			IZalviRoProperty zalviroProp = DVBLL.DVSecure.GetSecurePropInfos(DWState.DVUser, company, propName);
			SecureProperty propInfos = new SecureProperty(zalviroProp);
			return propInfos;
		}

		public static SecureProperty GetNewPropInfos(string company, string propName)
		{
			// Template for a new property: type 0, model "#", and one null value slot for each
			// existing user and group, so the form can list them all before any value is set.
			SecureProperty propInfos = new SecureProperty();
			propInfos.PropName = propName;
			propInfos.PropCompany = company;
			propInfos.PropDesc = string.Empty;
			propInfos.PropType = 0;
			propInfos.PropModel = "#";
			propInfos.UsersPropValue = new List<SecurePropValue>().ToArray();

			IZalviRoUser[] users = DVBLL.DVSecure.GetSecureUsers(DWState.DVUser, company);
			List<SecurePropValue> listVals = new List<SecurePropValue>();
			foreach (IZalviRoUser user in users)
			{
				ZalviRoUser zalviroUser = (ZalviRoUser)user;
				listVals.Add(new SecurePropValue(zalviroUser.UserID, null));
			}
			propInfos.UsersPropValue = listVals.ToArray();

			listVals.Clear();
			IZalviRoGroup[] groups = DVBLL.DVSecure.GetSecureGroups(DWState.DVUser, company);
			foreach (IZalviRoGroup group in groups)
			{
				ZalviRoGroup zalviroGroup = (ZalviRoGroup)group;
				listVals.Add(new SecurePropValue(zalviroGroup.GroupID, null));
			}
			propInfos.GroupsPropValue = listVals.ToArray();

			return propInfos;
		}
	}
}
