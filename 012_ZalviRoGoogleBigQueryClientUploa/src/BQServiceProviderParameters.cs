/*
 * Builds the runtime connection parameters from a BQServiceConfiguration section. FromAppSettings
 * normalizes the files path and the intervals. When a Ddi config name is set, it takes the
 * project, account, certificate, password and client credentials from that Ddi config instead of
 * the section. The credential getters consult the Ddi config again on every read, so a set Ddi
 * config name overrides any value assigned through the setters.
 */
using ZalviRo.dordelix.Strings;
using ZalviRo.Google.BigQuery.Client.Data.Ddi;
using ZalviRo.Google.BigQuery.Client.Upload;
using System;
using System.Security;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
    public class BQServiceProviderParameters
    {
		private string projectId;
		private string serviceAccountEmail;
		private string certificate;
		private SecureString password;
		private string clientId;
		private SecureString clientSecret;
		private bool disableRefreshToken;
		private Data.Ddi.IDdi.Config ddiConfig;

		public static BQServiceProviderParameters FromAppSettings(BQServiceConfiguration section) {
			// Environment variables in the path are expanded first; a blank result becomes the
			// empty string.
			string filesPath = Environment.ExpandEnvironmentVariables(section.FilesPath);
			if (string.IsNullOrWhiteSpace(filesPath))
				filesPath = string.Empty;

			int scanInterval = section.ScanIntervalInSeconds;
			// With no files path there is nothing to scan, so scanning is switched off whatever
			// interval was configured.
			if (string.IsNullOrWhiteSpace(filesPath))
				scanInterval = 0;
			// Example: 0 or -5 gives 0 (off), 3 is raised to 10, and 180 stays 180.
			if (scanInterval <= 0)
				scanInterval = 0;
			else if (scanInterval < 10)
				scanInterval = 10;

			int uploadInterval = section.UploadIntervalInMinutes;
			// The upload interval is at least one minute; 0 or a negative value becomes 1.
			if (uploadInterval < 1)
				uploadInterval = 1;

			string projectId = section.ProjectId;
			string serviceAccountEmail = section.ServiceAccountEmail;
			string certificate = section.Certificate;
			SecureString password = section.Password.ToSecureString(true);

			string clientId = null;
			SecureString clientSecret = null;
			bool disableRefreshToken = false;

			// A Ddi config name replaces the section's project id and credentials, and it is the
			// only source of the client id, client secret and refresh-token flag; without it these
			// stay null, null and false.
			if (!string.IsNullOrEmpty(section.DdiConfig))
			{
				Data.Ddi.IDdi.Config ddiConfig = new Data.Ddi.IDdi.Config(section.DdiConfig);
				projectId = ddiConfig.ProjectId;
				serviceAccountEmail = ddiConfig.DefaultEmail;
				certificate = ddiConfig.CertificateFilePath;
				password = ddiConfig.DefaultPass;
				clientId = ddiConfig.ClientId;
				clientSecret = ddiConfig.ClientSecret;
				disableRefreshToken = ddiConfig.DisableRefreshToken;
			}

			BQServiceProviderParameters result = new BQServiceProviderParameters()
			{
				PipeString = section.PipeString,
				ProjectId = projectId,
				ServiceAccountEmail = serviceAccountEmail,
				Certificate = certificate,
				Password = password,
				ScanIntervalInSeconds = scanInterval,
				UploadIntervalInMinutes = uploadInterval,
				FilesPath = filesPath,
				DdiConfigurationName = section.DdiConfig,
				Use32BitDdiConfig = section.Use32BitDdiConfig,
				ClientId = clientId,
				ClientSecret = clientSecret,
				DisableRefreshToken = disableRefreshToken
			};
			return result;
        }

        public string PipeString { get; set; }

        /// <summary>
        /// This property and the other credential properties return the Ddi config value whenever
        /// DdiConfigurationName is non-empty, ignoring whatever the setter stored.
        /// </summary>
        public string ProjectId
        {
            get
            {
				Data.Ddi.IDdi.Config cfg = this.getDdiConfig();
				if (cfg != null)
					return cfg.ProjectId;
                return this.projectId;
            }
            set { this.projectId = value; }
        }

        public string ServiceAccountEmail
        {
            get
            {
				Data.Ddi.IDdi.Config cfg = this.getDdiConfig();
				if (cfg != null)
					return cfg.DefaultEmail;
				return this.serviceAccountEmail;
            }
            set { this.serviceAccountEmail = value; }
        }

        public string Certificate
        {
            get
            {
				Data.Ddi.IDdi.Config cfg = this.getDdiConfig();
				if (cfg != null)
					return cfg.CertificateFilePath;
				return this.certificate;
            }
            set { this.certificate = value; }
        }

		public SecureString Password
		{
			get
			{
				Data.Ddi.IDdi.Config cfg = this.getDdiConfig();
				if (cfg != null)
					return cfg.DefaultPass;
				return this.password;
			}
			set { this.password = value; }
		}

		/// <summary>
		/// Zero means directory scanning is off; after FromAppSettings any other value is at least
		/// 10.
		/// </summary>
		public int ScanIntervalInSeconds { get; set; }

        public int UploadIntervalInMinutes { get; set; }

        public string FilesPath { get; set; }

		public string ClientId
		{
			get
			{
				Data.Ddi.IDdi.Config cfg = this.getDdiConfig();
				if (cfg != null)
					return cfg.ClientId;
				return this.clientId;
			}
			set { this.clientId = value; }
		}

		public SecureString ClientSecret
		{
			get
			{
				Data.Ddi.IDdi.Config cfg = this.getDdiConfig();
				if (cfg != null)
					return cfg.ClientSecret;
				return this.clientSecret;
			}
			set { this.clientSecret = value; }
		}

		/// <summary>
		/// Unlike the credential properties, this one does not consult the Ddi config on read; it
		/// holds only what FromAppSettings or a caller assigned.
		/// </summary>
		public bool DisableRefreshToken
		{
			get {
				return disableRefreshToken;
			}
			set {
				disableRefreshToken = value;
			}
		}

		/// <summary>
		/// Drives every Ddi lookup in the getters; a null or empty value means the stored field
		/// values are returned.
		/// </summary>
		public string DdiConfigurationName { get; set; }
		/// <summary>
		/// Copied from the section, whose getter falls back to a value based on build bitness when
		/// the attribute is unset.
		/// </summary>
		internal bool Use32BitDdiConfig { get; set; }

		/// <summary>
		/// Returns the cached ddiConfig if there is one. Otherwise it returns null when no name is
		/// set, or else a new Config built from the name on each call.
		/// </summary>
		private Data.Ddi.IDdi.Config getDdiConfig()
		{
			if (this.ddiConfig != null)
				return this.ddiConfig;

			if (string.IsNullOrEmpty(this.DdiConfigurationName))
				return null;
			return new Data.Ddi.IDdi.Config(this.DdiConfigurationName);
		}
    }
}
