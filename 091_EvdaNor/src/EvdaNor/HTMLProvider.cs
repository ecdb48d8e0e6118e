/*
 * Named URL bases keyed by provider name. Page and icon addresses use them to fill in %name%
 * placeholders.
 */
using System.Collections.Generic;

namespace EvdaNor
{
	public class HTMLProvider
	{
		public string Value;
		public string Name;
		public string Key;

		public HTMLProvider(string V, string N, string K)
		{
			Value = V;
			Name = N;
			Key = K;
		}
		public HTMLProvider()
		{
		}
	}		

	public class HTMLProviders : Dictionary<string, HTMLProvider>
	{
		/// <summary>
		/// The first entry for a key is kept: adding a repeated key changes nothing and returns
		/// null instead of a provider.
		/// </summary>
		public HTMLProvider Add(string Value, string Name, string sKey)
		{
			if (!base.ContainsKey(sKey))
			{
				HTMLProvider aProvider = new HTMLProvider();
				aProvider.Value = Value;
				aProvider.Name = Name;
				aProvider.Key = sKey;
				base.Add(sKey,aProvider);
				return aProvider;
			}
			return null;
		}
	};

}
