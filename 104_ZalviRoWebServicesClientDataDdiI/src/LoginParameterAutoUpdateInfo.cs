/*
 * Turns a login's user and password into one equality criterion on a parameter path. The four
 * settings are read from and written to one config section, under keys formed from the prefix plus
 * the property name. GetCriterias searches a path-to-node map with the chosen string match and
 * takes the first hit. It formats ParameterValue with user as {0} and password as {1}. It returns
 * a list holding at most one criterion, set on that node's full path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix.Misc;

using ZalviRo.Web.Services.Client;
using ZalviRo.Web.Services.Client.Invoke;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	public class LoginParameterAutoUpdateInfo : ICloneable
	{
		/// <summary>
		/// Selects how Parameter is matched against the map's path keys; Default behaves as
		/// Contains.
		/// </summary>
		public enum LinqStringSearchModeEnum
		{
			Default = 0,
			Contains = 1,
			EndsWith = 2,
			StartsWith = 3,
			Equals = 4,
		}

		/// <summary>
		/// Both values lead to the same string.Format call in GetCriterias.
		/// </summary>
		public enum ValueUpdateModeEnum
		{
			Default=0,
			Format =1
		}

		public LoginParameterAutoUpdateInfo()
		{
		}

		#region data

		public string Parameter
		{
			get;
			set;
		}

		public LinqStringSearchModeEnum ParameterSearchMode
		{
			get;
			set;
		}

		public ValueUpdateModeEnum ParameterValueMode
		{
			get;
			set;
		}

		public string ParameterValue
		{
			get;
			set;
		}

		#endregion

		public void UpdateFromIni(IReadWriteConfig ini, string configurationName, string prefix)
		{
			Parameter = ini.GetProfileString(configurationName, prefix + "Parameter", "");
			ParameterSearchMode = (LinqStringSearchModeEnum)Converter.ChangeObjectType(typeof(LinqStringSearchModeEnum), ini.GetProfileString(configurationName, prefix + "ParameterSearchMode", LinqStringSearchModeEnum.Default.ToString()));
			// The fallback text is the name Default taken from the search-mode enum, which is also
			// a name in ValueUpdateModeEnum.
			ParameterValueMode = (ValueUpdateModeEnum)Converter.ChangeObjectType(typeof(ValueUpdateModeEnum), ini.GetProfileString(configurationName, prefix + "ParameterValueMode", LinqStringSearchModeEnum.Default.ToString()));
			ParameterValue = ini.GetProfileString(configurationName, prefix + "ParameterValue", "");
		}

		public void WriteToIni(IReadWriteConfig ini, string configurationName, string prefix)
		{
			ini.WriteProfileString(configurationName, prefix + "Parameter", this.Parameter);
			ini.WriteProfileString(configurationName, prefix + "ParameterSearchMode", this.ParameterSearchMode.ToString());
			ini.WriteProfileString(configurationName, prefix + "ParameterValueMode", this.ParameterValueMode.ToString());
			ini.WriteProfileString(configurationName, prefix + "ParameterValue", this.ParameterValue);
		}

		public List<OneEqualCriteria> GetCriterias(MapPath2Node mapPath2Node, string user, string password)
		{
			List<OneEqualCriteria> loec = new List<OneEqualCriteria>();
			// An empty Parameter disables the rule and yields an empty list.
			if (Parameter == "")
				return loec;

			IEnumerable<KeyValuePair<string, PropertyNodeXO>> query = getQuery(mapPath2Node, ParameterSearchMode, Parameter);
			// Count and ElementAt each enumerate the query. The criterion uses the first match in
			// the map's enumeration order, and no match yields an empty list.
			if (query.Count() > 0)
			{
				KeyValuePair<string, PropertyNodeXO> kvp = query.ElementAt(0);
				PropertyNodeXO pnxo = kvp.Value;
				string value;

				switch (ParameterValueMode)
				{
					case ValueUpdateModeEnum.Default:
					case ValueUpdateModeEnum.Format:
						// Example: ParameterValue "{0}:{1}" with user u1 and password pw gives
						// u1:pw.
						value = string.Format(ParameterValue, user, password);
						break;
					default:
						// Reached only by a value cast from an integer outside the enum.
						throw new ApplicationException("unexpected ValueUpdateMode");
				}

				loec.Add(new OneEqualCriteria()
				{
					Path = pnxo.FullPath,
					Value = value
				});
			}

			return loec;
		}

		/// <summary>
		/// Builds an instance whose four settings all come from the config, so absent keys give the
		/// defaults used in UpdateFromIni.
		/// </summary>
		public static LoginParameterAutoUpdateInfo CreateFromIni(IReadWriteConfig ini, string configurationName, string prefix)
		{
			LoginParameterAutoUpdateInfo lpaui = new LoginParameterAutoUpdateInfo();
			lpaui.UpdateFromIni(ini, configurationName, prefix);
			return lpaui;
		}

		#region private

		private IEnumerable<KeyValuePair<string, PropertyNodeXO>> getQuery(MapPath2Node mapPath2Node, LinqStringSearchModeEnum mode, string searched)
		{
			switch(mode)
			{
				case LinqStringSearchModeEnum.Default:
				case LinqStringSearchModeEnum.Contains:
					return from a in mapPath2Node where a.Key.Contains(searched) select a;
				case LinqStringSearchModeEnum.EndsWith:
					return from a in mapPath2Node where a.Key.EndsWith(searched) select a;
				case LinqStringSearchModeEnum.StartsWith:
					return from a in mapPath2Node where a.Key.StartsWith(searched) select a;
				case LinqStringSearchModeEnum.Equals:
					return from a in mapPath2Node where a.Key == searched select a;
				default:
					throw new ApplicationException();
			}
		}

		#endregion

		#region ICloneable Membres

		/// <summary>
		/// Strings are immutable, so copying the four properties gives an independent copy.
		/// </summary>
		public object Clone()
		{
			return new LoginParameterAutoUpdateInfo()
			{
				Parameter = this.Parameter,
				ParameterSearchMode = this.ParameterSearchMode,
				ParameterValueMode = this.ParameterValueMode,
				ParameterValue = this.ParameterValue
			};
		}

		#endregion
	}
}
