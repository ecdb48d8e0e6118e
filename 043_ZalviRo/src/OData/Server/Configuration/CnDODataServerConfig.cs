/*
 * Declares a configuration section holding connection, general and cache settings plus a Prop1
 * flag, and makes ShouldSave return true when loading found clear-text passwords.
 */
using System.Configuration;
using ZalviRo.Core.Configuration;
using ZalviRo.MS.OData.Server.Configuration;

namespace ZalviRo.OData.Server.Configuration
{
	public class CnDODataServerConfig : CustomConfigSection<CnDODataServerConfig>
	{
		public CnDODataServerConfig() { }

		protected override bool ShouldSave()
		{
			// Both getters are called only for their side effect: reading a password encrypts any
			// clear-text value present and sets ClearTextPasswordWasEncrypted, so they must run
			// before the flag is checked.
			Connection.GetWindowsPassword();
			Connection.GetPassword();
			if (Connection.ClearTextPasswordWasEncrypted)
			{
				return true;
			}
			return false;
		}

		[ConfigurationProperty("Prop1")]
		public bool Prop1
		{
			get { return (bool)this["Prop1"]; }
			set { this["Prop1"] = value; }
		}

		[ConfigurationProperty("Connection")]
		public ConnectionSettings Connection
		{
			get { return (ConnectionSettings)this["Connection"]; }
			set { this["Connection"] = value; }
		}

		[ConfigurationProperty("GeneralSettings")]
		public GeneralSettings GeneralSettings
		{
			get { return (GeneralSettings)this["GeneralSettings"]; }
			set { this["GeneralSettings"] = value; }
		}

		[ConfigurationProperty("CacheSettings")]
		public CacheSettings CacheSettings
		{
			get { return (CacheSettings)this["CacheSettings"]; }
			set { this["CacheSettings"] = value; }
		}
	}
}
