using System.Configuration;

namespace ZalviRo.OData.Server.Configuration
{
	/// <summary>
	/// Flags read from the "GeneralSettings" element of the server config section. None of the
	/// attributes declares a default, so an absent attribute reads as false.
	/// </summary>
	public class GeneralSettings : ConfigurationElement
	{
		/// <summary>
		/// Private so that instances come only from the configuration system when it loads the
		/// section.
		/// </summary>
		private GeneralSettings() { }

		/// <summary>
		/// Disables the LEO.
		/// </summary>
		/// <value><c>true</c> if [disable leo]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("DisableLEO")]
		public bool DisableLEO
		{
			// The unboxing cast works because the declared property type is bool, so an absent
			// attribute comes back as false rather than null.
			get { return (bool)this["DisableLEO"]; }
			set { this["DisableLEO"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to exclude the stack trace in error messages from the <see cref="ZalviRo.OData.Server.ODataService"/> when an unhandled exception is encountered.
		/// </summary>
		/// <value><c>true</c> if [exclude stack trace in errors]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("ExcludeStackTraceInErrors")]
		public bool ExcludeStackTraceInErrors
		{
			// Stored as the negative so that an absent attribute (false) still includes stack
			// traces.
			get { return (bool)this["ExcludeStackTraceInErrors"]; }
			set { this["ExcludeStackTraceInErrors"] = value; }
		}

		/// <summary>
		/// Gets a value indicating whether to include the stack trace in error messages from the <see cref="ZalviRo.OData.Server.ODataService"/> when an unhandled exception is encountered.
		/// </summary>
		/// <value><c>true</c> if [include stack trace in errors]; otherwise, <c>false</c>.</value>
		public bool IncludeStackTraceInErrors { get { return !ExcludeStackTraceInErrors; } }

		/// <summary>
		/// Gets or sets a value indicating whether HTMl encode any "&lt;" characters.
		/// </summary>
		/// <value><c>true</c> if [send HTML encoded error message]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("SendHtmlEncodedErrorMessage")]
		public bool SendHtmlEncodedErrorMessage
		{
			get { return (bool)this["SendHtmlEncodedErrorMessage"]; }
			set { this["SendHtmlEncodedErrorMessage"] = value; }
		}

		/// <summary>
		/// Disable Json
		/// </summary>
		/// <value><c>true</c> if [disable json]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("DisableJson")]
		public bool DisableJson
		{
			// Absent attribute means false, so JSON stays enabled unless set.
			get { return (bool)this["DisableJson"]; }
			set { this["DisableJson"] = value; }
		}

		/// <summary>
		/// Gets / sets that the DdfBaseService initializes a new namespace on the server if missing
		/// </summary>
		/// <value><c>true</c> if [auto create NS]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("AutoCreateNS")]
		public bool AutoCreateNS
		{
			// Absent attribute means false, so a missing namespace is not created unless this is
			// turned on.
			get { return (bool)this["AutoCreateNS"]; }
			set { this["AutoCreateNS"] = value; }
		}

		/// <summary>
		/// When LinqPad is compiled, it does NOT contain everything that it needs
		/// and this setting needs to be enabled for it in the config
		/// </summary>
		/// <value><c>true</c> if [linq pad V4 compatible]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("LinqPadV4Compatible")]
		public bool LinqPadV4Compatible
		{
			get { return (bool)this["LinqPadV4Compatible"]; }
			set { this["LinqPadV4Compatible"] = value; }
		}

		/// <summary>
		/// defaults to <c>false</c> and uses dynamically built DynamicTypes (vs. pre-compiled ones in the DDF)
		/// </summary>
		/// <value><c>true</c> if [disable dynamic type cache]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("DisableDynamicTypeCache")]
		public bool DisableDynamicTypeCache
		{
			// Absent attribute means false, so the dynamic type cache stays in use.
			get { return (bool)this["DisableDynamicTypeCache"]; }
			set { this["DisableDynamicTypeCache"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether associations are enabled or not.
		/// </summary>
		/// <value><c>true</c> if [enable associations]; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("EnableAssociations")]
		public bool EnableAssociations
		{
			// Absent attribute means false, so associations are off unless turned on in the
			// config.
			get { return (bool)this["EnableAssociations"]; }
			set { this["EnableAssociations"] = value; }
		}
	}
}
