/*
 * Keeps a per-method table of default array sizes and syncs it with one config section whose keys
 * look like arraysize/<method>. Loading replaces the whole table. Saving deletes every matching
 * key before writing the current entries. Lookups fall back to a caller-supplied default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.dordelix.Collections;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	public class DefaultArraySizeByMethod : Dictionary<string,int>, ICloneable
	{
		public DefaultArraySizeByMethod()
		{
		}

		public void UpdateFromIni(IReadWriteConfig ini, string configurationName)
		{
			updateArraySizes(ini, configurationName);
		}

		public void WriteToIni(IReadWriteConfig ini, string configurationName)
		{
			writeArraySizes(ini, configurationName);
		}

		/// <summary>
		/// An unknown method name returns def unchanged.
		/// </summary>
		public int GetDefaultArraySize(string methodName, int def)
		{
			if (this.ContainsKey(methodName))
				return this[methodName];
			else
				return def;
		}

		private void updateArraySizes(IReadWriteConfig ini, string configurationName)
		{
			this.Clear();

			string[] sections = ini.ReadSection(configurationName);
			// The prefix test ignores case, and Split('/')[1] keeps the text between the first and
			// second slash, so ArraySize/GetOrders gives GetOrders.
			IEnumerable<string> arraysizes = sections.Where((e) => e.ToLower().StartsWith("arraysize/")).Select((e) => e.Split('/')[1]);
			foreach (string a in arraysizes)
			{
				// A value missing from the file reads as 0 and is kept.
				int arraySize = ini.GetProfileInt(configurationName, "arraysize/" + a, 0);
				// si on met -1 c'est pas bon -> on ajoute pas
				if (arraySize >= 0)
					this[a] = arraySize;
			}
		}

		private void writeArraySizes(IReadWriteConfig ini, string configurationName)
		{
			string[] sections = ini.ReadSection(configurationName);
			// Stale keys are removed first, so methods deleted from the table don't survive in the
			// file.
			IEnumerable<string> arraysizes = sections.Where((e) => e.ToLower().StartsWith("arraysize/")).Select((e) => e.Split('/')[1]);
			foreach (string a in arraysizes) 
				ini.RemoveEntry(configurationName, "arraysize/" + a);

			foreach (KeyValuePair<string, int> pair in this)
				ini.WriteProfileString(configurationName, "arraysize/" + pair.Key, pair.Value.ToString());
		}

		#region ICloneable Membres

		public object Clone()
		{
			DefaultArraySizeByMethod dasbm = new DefaultArraySizeByMethod();
			// The new instance is filled from this one, so later edits to either table leave the
			// other's entries unchanged.
			MergeDictionaries.Merge(dasbm, this);
			return dasbm;
		}

		#endregion

	}
}
