using System.Configuration;

namespace ZalviRo.OData.Server.Configuration
{
	/// <summary>
	/// Cache switches; an absent attribute reads as false, so each cache and compression stays
	/// enabled unless disabled.
	/// </summary>
	public class CacheSettings : ConfigurationElement
	{
		/// <summary>
		/// Instances come only from the configuration system.
		/// </summary>
		private CacheSettings() { }

		/// <summary>
		/// Gets or sets a value indicating whether to disable or enable the in memory schema cache.
		/// default is false.
		/// </summary>
		/// <value><c>true</c> if [disable schema cache]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("DisableSchemaCache")]
		public bool DisableSchemaCache
		{
			get { return (bool)this["DisableSchemaCache"]; }
			set { this["DisableSchemaCache"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to disable or enable the in memory data cache.
		/// default is false.
		/// </summary>
		/// <value><c>true</c> if [disable data cache]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("DisableDataCache")]
		public bool DisableDataCache
		{
			get { return (bool)this["DisableDataCache"]; }
			set { this["DisableDataCache"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to disable or enable the in memory data compression.
		/// default is false.
		/// </summary>
		/// <value><c>true</c> if [disable data compression]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("DisableDataCompression")]
		public bool DisableDataCompression
		{
			get { return (bool)this["DisableDataCompression"]; }
			set { this["DisableDataCompression"] = value; }
		}
	}
}
