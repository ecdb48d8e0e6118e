/*
 * Config loads the driver's INI section and a nested ProviderConfiguration for the same section.
 * DdiX is the COM-creatable driver that exposes IDdi. DdiX copies its secure user ID, password and
 * external identity into the provider's user/password credentials, both when they change and again
 * before every FirstData query. It clears the cached entities list after a table listing succeeds
 * and forces a full garbage collection after abort and disconnect. It builds its provider from the
 * Config it loads lazily.
 */
using System;

using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Ddi.IDdi;
using ZalviRo.Data.Ddi.Common;
using System.Runtime.InteropServices;
using DDIXLib;
using ZalviRo.Data.Ddi;
using ZalviRo.TabularData.Credentials;
using ZalviRo.Core.Win32;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider;
using ZalviRo.TabularData.Provider;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi
{
	/// <summary>
	/// Holds the driver settings read from ddiRENRINOBuilder.ini, together with the nested
	/// provider configuration for the same section.
	/// </summary>
	public class Config : ZalviRo.TabularData.Ddi.IDdi.Config, ICloneable
	{
		/// <summary>
		/// The same file holds the driver settings and the provider configuration, and GetINI,
		/// getIniFileName, ReadConfig and WriteConfig all use it.
		/// </summary>
		public const string INI = "ddiRENRINOBuilder.ini";

		#region Public properties

		/// <summary>
		/// This stays null until ReadConfig assigns it, and WriteConfig calls Save on it, so a
		/// Config must be read before it is written.
		/// </summary>
		public ProviderConfiguration ProviderConfiguration { get; set; }

		/// <summary>
		/// ReadConfig reads this as an integer where any nonzero value means true, so a missing key
		/// (default 0) gives false. DdiX passes it on to the ProviderProvider it builds.
		/// </summary>
		public bool DisableAutomaticImpersonationAccordingToCurrentUser
		{
			get;
			set;
		}

		#endregion

		#region Protected methods

		protected override void AddProviderReadOnlyParameters(ZalviRo.TabularData.Config.IConfiguration providerConfiguration)
		{
			base.AddProviderReadOnlyParameters(providerConfiguration);
		}

		#endregion


		#region Constructors and destrructors

		public Config()
		{
		}

		public Config(string configurationName)
			: base(configurationName)
		{
		}

		#endregion

		#region Protected methods
		protected override string GetINI()
		{
			return INI;
		}
		#endregion

		#region DDI methods
		/// <summary>
		/// The order is fixed: the base settings are read first, then the provider configuration is
		/// created for the ConfigurationName section, its read-only parameters are added, and only
		/// then is it loaded.
		/// </summary>
		public override void ReadConfig(string configurationName)
		{
			base.ReadConfig(configurationName);
			this.ProviderConfiguration = new ProviderConfiguration(INI, ConfigurationName);
			AddProviderReadOnlyParameters(this.ProviderConfiguration);
			this.ProviderConfiguration.Load();

			// For example, DisableAutomaticImpersonationAccordingToCurrentUser=1 in the section
			// sets the flag to true, and 0 or no key sets it to false.
			IReadWriteConfigWithEncryption IniReadWriteConfig = new ReadWriteConfigWithIni(INI);
			//---- Start Toolkit Extensible  Parameters -----
			DisableAutomaticImpersonationAccordingToCurrentUser =
				IniReadWriteConfig.GetProfileInt(configurationName, "DisableAutomaticImpersonationAccordingToCurrentUser", 0) != 0;
			//---- End Toolkit Extensible  Parameters -----

		}

		/// <summary>
		/// Base settings are written first, then the nested provider configuration saves itself to
		/// the same INI file.
		/// </summary>
		public override void WriteConfig(string configurationName)
		{
			base.WriteConfig(configurationName);
			this.ProviderConfiguration.Save();

			IReadWriteConfig IniReadWriteConfig = new ReadWriteConfigWithIni(INI);
		}

		protected override string getIniFileName()
		{
			return INI;
		}
		#endregion
		#region public methods
		/// <summary>
		/// CopyTo fills the new instance from this one. ProviderConfiguration is then replaced with
		/// its own Clone result rather than the same reference.
		/// </summary>
		public object Clone()
		{
			var clone = new Config(ConfigurationName);
			this.CopyTo(clone);
			clone.ProviderConfiguration = this.ProviderConfiguration.Clone<ProviderConfiguration>();

			return clone;
		}
		#endregion
	}


	/// <summary>
	/// The fixed CLSID and default interface make IDdi what COM callers see. The generic base is
	/// typed on the Config above, which supplies _config.
	/// </summary>
	[Guid("3C152758-E33B-4CB8-AA65-086B06017690"),
	ComVisible(true),
	ComDefaultInterface(typeof(DDIXLib.IDdi))]
	public class DdiX : ZalviRo.TabularData.Ddi.IDdi.DdiX<Config>, DDIXLib.IDdi 
	{


		#region ctor
		/// <summary>
		/// These subscriptions carry later changes of user ID, password and external identity
		/// straight into the provider's credentials.
		/// </summary>
		public DdiX()
		{
			OnSecureUserIDChanged += new SecureUserIDChangedHandler(DdiX_OnSecureUserIDChanged);
			OnSecurePasswordChanged += new SecurePasswordChangedHandler(DdiX_OnSecurePasswordChanged);
			OnExternallyAuthenticatedUserStringChanged += 
				new ExternallyAuthenticatedUserStringChangedHandler(DdiX_OnExternallyAuthenticatedUserStringChanged);
		}

		#endregion

		#region event handlers
		/// <summary>
		/// The string becomes empty when the user is blank or whitespace, or when the protocol is
		/// unknown. Otherwise NTAuth.BuildParameter builds it from both values.
		/// </summary>
		void DdiX_OnExternallyAuthenticatedUserStringChanged(object sender, ExternallyAuthenticatedUserStringChangedEventArgs e)
		{
			var userPasswordCredentials = GetIUserPasswordCredentials();
			if (userPasswordCredentials != null)
			{
				if (string.IsNullOrWhiteSpace(ExternallyIdentifiedUser) ||
						AuthenticationProtocol == NTAuth.protocol.unknown)
					userPasswordCredentials.ExternallyIdentifiedUserString = string.Empty;
				else
					userPasswordCredentials.ExternallyIdentifiedUserString =
						NTAuth.BuildParameter(AuthenticationProtocol, ExternallyIdentifiedUser);
			}
		}

		/// <summary>
		/// A whitespace-only user ID such as "  " is stored as an empty string.
		/// </summary>
		void DdiX_OnSecureUserIDChanged(object sender, SecureUserIDChangedEventArgs e)
		{
			var userPasswordCredentials = GetIUserPasswordCredentials();
			if (userPasswordCredentials != null)
			{
				if (string.IsNullOrWhiteSpace(SecureUserID))
					userPasswordCredentials.UserID = string.Empty;
				else
					userPasswordCredentials.UserID = SecureUserID;
			}
		}

		/// <summary>
		/// The password comes from the event arguments, not from the SecurePassword property.
		/// </summary>
		void DdiX_OnSecurePasswordChanged(object sender, SecurePasswordChangedEventArgs e)
		{
			var userPasswordCredentials = GetIUserPasswordCredentials();
			if (userPasswordCredentials != null)
				userPasswordCredentials.Password = e.SecurePassword;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// This returns null when there is no credentials provider or the credentials are not
		/// user/password credentials, and every caller then does nothing.
		/// </summary>
		private ZalviRo.TabularData.Credentials.IUserPasswordCredentials GetIUserPasswordCredentials()
		{
			IUserPasswordCredentials userPasswordCredentials = null;
			ICredentialsProvider credentialsProvider = this._tabularDataProvider.CredentialsProvider;
			if (credentialsProvider != null)
			{
				ICredentials credentials = credentialsProvider.GetCredentials();
				if (credentials is IUserPasswordCredentials)
					userPasswordCredentials = credentials as IUserPasswordCredentials;
			}

			return userPasswordCredentials;
		}

		/// <summary>
		/// This applies the same user ID rule as the change handler but also copies SecurePassword,
		/// taking both values from the current properties.
		/// </summary>
		private void UpdateCredentials()
		{
			var userPasswordCredentials = GetIUserPasswordCredentials();
			if (userPasswordCredentials != null)
			{
				if (string.IsNullOrWhiteSpace(SecureUserID))
					userPasswordCredentials.UserID = string.Empty;
				else
					userPasswordCredentials.UserID = SecureUserID;
				userPasswordCredentials.Password = SecurePassword;
			}
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Credentials are refreshed before each query so the provider uses the current user ID and
		/// password.
		/// </summary>
		protected override bool firstData(string SQL)
		{
			UpdateCredentials();
			return base.firstData(SQL);
		}

		protected override System.Data.DataTable getTables(string path)
		{
			string MapEntityWindowsIdentity = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			int processID = System.Diagnostics.Process.GetCurrentProcess().Id;
			// This is the native OS thread ID, not the managed thread ID.
			string threadID = AppDomain.GetCurrentThreadId().ToString();

			// The process identity, process ID and thread ID go to the debugger output for each
			// table listing.
			Kernel.OutputDebugString("getTables(" + path + "): ME=" + MapEntityWindowsIdentity + ", pid=" + processID.ToString()
				+ ", tid=" + threadID.ToString());

			int errorCode;
			System.Data.DataTable tables = getTables(path, out errorCode);
			// The entities cache is cleared only when the listing returns error code 0 and the
			// entities provider supports caching. On any other code, the tables are returned and
			// the cache is left as it is.
			if (errorCode == 0)
			{
				// Remove entities list from the local cache
				if (this._tabularDataProvider.EntitiesProvider is ZalviRo.TabularData.Caching.Metadata.ICachingEntitiesProvider)
				{
					ZalviRo.TabularData.Caching.Metadata.ICachingEntitiesProvider cachingEntitiesProvider =
						(ZalviRo.TabularData.Caching.Metadata.ICachingEntitiesProvider)this._tabularDataProvider.EntitiesProvider;
					cachingEntitiesProvider.RemoveEntitiesListFromCache(string.Empty);
				}
			}

			return tables;
		}

		/// <summary>
		/// After the base abort, a blocking collection of every generation runs and waits for
		/// pending finalizers before control returns to the caller.
		/// </summary>
		protected override void abortIntegration()
		{
			base.abortIntegration();
			System.GC.Collect(System.GC.MaxGeneration);
			System.GC.WaitForPendingFinalizers();
		}

		protected override void disconnect()
		{
			base.disconnect();
			// This is the same forced collection and finalizer wait as in abortIntegration, done
			// after the base disconnect.
			System.GC.Collect(System.GC.MaxGeneration);
			System.GC.WaitForPendingFinalizers();
		}
		#endregion

		#region Protected methods


		/// <summary>
		/// A new ProviderProvider is built on each call from _config, so the configuration must
		/// already be loaded.
		/// </summary>
		protected override IProviderProvider GetProviderProvider()
		{
			return new ZalviRo.RENRINO.Builder.Client.TabularData.Provider.ProviderProvider()
			{
				CachingFeatures = this._config.CachingFeatures,
				OrmCacheConfig = GetOrmCacheConfig(),
				ClientProcessId = this._clientProcessID,
				ClientThreadId = this._clientThreadID,
				DisableAutomaticImpersonationAccordingToCurrentUser = this._config.DisableAutomaticImpersonationAccordingToCurrentUser
			};
		}

		/// <summary>
		/// _config is loaded only on the first call. Later calls return the same provider
		/// configuration even if a different name is passed.
		/// </summary>
		protected override IConfiguration GetTabularDataProviderConfiguration(string configurationName)
		{
			// Read the configuration information
			if (_config == null)
			{
				_config = GetConfiguration(configurationName);
			} // if

			return this._config.ProviderConfiguration;
		}

		protected override  DdiConnectionInfos.DdiIds GetDdiID()
		{
			return DdiConnectionInfos.DdiIds.DDIDB_DRIVER_RENRINO;
		}

		protected override string getSourceFunctionsBaseFileName()
		{
			return "FctRENRINO";
		}

		protected override string GetConfigProgID()
		{
			return "ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.DdiConfigurationX";
		}

		#endregion

	} // class

}
