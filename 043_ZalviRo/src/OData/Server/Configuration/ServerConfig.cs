/*
 * Defines the OData server's configuration section on top of System.Configuration, with child
 * elements for general switches, connection details and cache switches under CnDODataServerConfig.
 * Each property maps one attribute of the same name through the base indexer. Connection settings
 * encrypt clear-text passwords the first time they are read and record this in a flag. The
 * section's ShouldSave reads both passwords and returns that flag, so the encrypted values get
 * written back. Connection strings are built by text substitution on fixed templates, with SQL
 * credentials added only when UserID is set.
 */
namespace ZalviRo.OData.Server.Configuration
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Security;

	using ZalviRo.Configuration.Common;
	using ZalviRo.Core.Configuration;
	using ZalviRo.Core.Diagnostics;
	using ZalviRo.Core.Security.Principal;
	using ZalviRo.Core.Strings;
	using ZalviRo.Core.Win32;
	using System.Configuration;

	/// <summary>
	/// Boolean switches read from the GeneralSettings child element of the section.
	/// </summary>
	public class GeneralSettings : ConfigurationElement
	{
		private GeneralSettings() { }

		[ConfigurationProperty("DisableLEO")]
		public bool DisableLEO
		{
			get { return (bool)this["DisableLEO"]; }
			set { this["DisableLEO"] = value; }
		}

		[ConfigurationProperty("ExcludeStackTraceInErrors")]
		public bool ExcludeStackTraceInErrors
		{
			get { return (bool)this["ExcludeStackTraceInErrors"]; }
			set { this["ExcludeStackTraceInErrors"] = value; }
		}

		/// <summary>
		/// This value is derived and not stored: it has no ConfigurationProperty attribute and only
		/// inverts ExcludeStackTraceInErrors, so setting that attribute to false makes this true.
		/// </summary>
		public bool IncludeStackTraceInErrors
		{
			get { return !this.ExcludeStackTraceInErrors; }
		}

		[ConfigurationProperty("SendHtmlEncodedErrorMessage")]
		public bool SendHtmlEncodedErrorMessage
		{
			get { return (bool)this["SendHtmlEncodedErrorMessage"]; }
			set { this["SendHtmlEncodedErrorMessage"] = value; }
		}

		[ConfigurationProperty("DisableJson")]
		public bool DisableJson
		{
			get { return (bool)this["DisableJson"]; }
			set { this["DisableJson"] = value; }
		}

		[ConfigurationProperty("AutoCreateNS")]
		public bool AutoCreateNS
		{
			get { return (bool)this["AutoCreateNS"]; }
			set { this["AutoCreateNS"] = value; }
		}

		[ConfigurationProperty("LinqPadV4Compatible")]
		public bool LinqPadV4Compatible
		{
			get { return (bool)this["LinqPadV4Compatible"]; }
			set { this["LinqPadV4Compatible"] = value; }
		}

		[ConfigurationProperty("DisableDynamicTypeCache")]
		public bool DisableDynamicTypeCache
		{
			get { return (bool)this["DisableDynamicTypeCache"]; }
			set { this["DisableDynamicTypeCache"] = value; }
		}

		[ConfigurationProperty("EnableAssociations")]
		public bool EnableAssociations
		{
			get { return (bool)this["EnableAssociations"]; }
			set { this["EnableAssociations"] = value; }
		}
	}

	/// <summary>
	/// Connection details for the section: the DDI data source name, the catalog, SQL and Windows
	/// credentials, and builders for connection strings.
	/// </summary>
	public class ConnectionSettings : ConfigurationElement
	{
		private ConnectionSettings() { }

		/// <summary>
		/// Set to true by the Password and WindowsPassword getters when they encrypt a clear-text
		/// value; CnDODataServerConfig.ShouldSave returns it. Nothing in this class sets it back to
		/// false.
		/// </summary>
		internal bool ClearTextPasswordWasEncrypted { get; private set; }

		#region Properties

		[ConfigurationProperty("DdiDsn")]
		public string DdiDsn
		{
			// The getter and the setter both pass the value through DefaultIfIsNullOrWhiteSpace
			// with the same fallback, so reads and writes apply one rule.
			get { return ((string)this["DdiDsn"]).DefaultIfIsNullOrWhiteSpace("Local SQL Server"); }
			set { this["DdiDsn"] = value.DefaultIfIsNullOrWhiteSpace("Local SQL Server"); }
		}

		[ConfigurationProperty("Catalog")]
		public string Catalog
		{
			get { return ((string)this["Catalog"]).DefaultIfIsNullOrWhiteSpace("CnDOData"); }
			set { this["Catalog"] = value.DefaultIfIsNullOrWhiteSpace("CnDOData"); }
		}

		[ConfigurationProperty("UserID")]
		public string UserID
		{
			get { return (string)this["UserID"]; }
			set { this["UserID"] = value; }
		}

		[ConfigurationProperty("Password")]
		public string Password
		{
			get
			{
				// Reading this property has a side effect. For example, if ClearPassword is "abc",
				// the first get encrypts it into the Password attribute, empties ClearPassword and
				// raises the flag. Later gets skip this block and just return the stored text.
				var pwd = ClearPassword; // Grab the clear text password (may be null or empty)
				if (!string.IsNullOrEmpty(pwd))
				{
					// Encrypt, write, clear
					pwd = string.Copy(pwd);
					try
					{
						// The encryptor takes a SecureString, so the copy is converted first and
						// the plain copy is wiped straight after.
						var ssString = pwd.ToSecureString(false); // Convert to secure string
						ssString.MakeReadOnly(); // Because we'll pass it around, make it read-only
						pwd.Wipe(); // Zero-fill the string (best we can do for clear text in memory)
						pwd = string.Empty;
						var ep = new EncryptDecryptPassword();
						var encodedValue = ep.Encrypt(ssString);
						// This goes through the setter, which writes the attribute directly, so it
						// does not call back into this getter.
						this.Password = encodedValue;
						ClearPassword.Wipe();
						ClearPassword = string.Empty;
						ClearTextPasswordWasEncrypted = true;
					}
					finally
					{
						pwd.Wipe(); // One more belt and suspenders Zero-fill to ensure nothing has changed.
					}
				}

				// Returns the encrypted form; callers that need the usable value call GetPassword.
				return (string)this["Password"];
			}
			set
			{
				this["Password"] = value;
			}
		}

		[ConfigurationProperty("ClearPassword")]
		public string ClearPassword
		{
			get { return (string)this["ClearPassword"]; }
			set { this["ClearPassword"] = value; }
		}

		public SecureString GetPassword()
		{
			// Reading Password first encrypts any pending ClearPassword. A null or whitespace
			// result yields null instead of an attempt to decrypt.
			var encryptedPwd = Password;

			return string.IsNullOrWhiteSpace(encryptedPwd) ? null : DecryptPassword(encryptedPwd);
		}

		/// <summary>
		/// 	Encrypt the password and store it in the settings.
		/// </summary>
		/// <param name="ss"> </param>
		public void SetPassword(SecureString ss)
		{
			var ep = new EncryptDecryptPassword();
			var pwdTxt = ep.Encrypt(ss);
			// ClearPassword is not touched here, so if it is still non-empty, the next Password
			// read replaces this value with the encrypted clear text.
			Password = pwdTxt;
		}

		[ConfigurationProperty("WindowsDomain")]
		public string WindowsDomain
		{
			get { return (string)this["WindowsDomain"]; }
			set { this["WindowsDomain"] = value; }
		}

		[ConfigurationProperty("WindowsUserID")]
		public string WindowsUserID
		{
			get { return (string)this["WindowsUserID"]; }
			set { this["WindowsUserID"] = value; }
		}

		[ConfigurationProperty("WindowsPassword")]
		public string WindowsPassword
		{
			get
			{
				// Works like the Password getter, using the Windows clear and encrypted
				// attributes, and raises the same shared flag.
				var pwd = WindowsClearPassword; // Grab the clear text password (may be null or empty)
				if (!string.IsNullOrEmpty(pwd))
				{
					// Encrypt, write, clear
					pwd = string.Copy(pwd);
					try
					{
						var ssString = pwd.ToSecureString(false); // Convert to secure string
						ssString.MakeReadOnly(); // Because we'll pass it around, make it read-only
						pwd.Wipe(); // Zero-fill the string (best we can do for clear text in memory)
						pwd = string.Empty;
						var ep = new EncryptDecryptPassword();
						var encodedValue = ep.Encrypt(ssString);
						this.WindowsPassword = encodedValue;
						WindowsClearPassword.Wipe();
						WindowsClearPassword = string.Empty;
						ClearTextPasswordWasEncrypted = true;
					}
					finally
					{
						pwd.Wipe(); // One more belt and suspenders Zero-fill to ensure nothing has changed.
					}
				}

				return (string)this["WindowsPassword"];
			}
			set
			{
				this["WindowsPassword"] = value;
			}
		}

		[ConfigurationProperty("WindowsClearPassword")]
		public string WindowsClearPassword
		{
			get { return (string)this["WindowsClearPassword"]; }
			set { this["WindowsClearPassword"] = value; }
		}

		public SecureString GetWindowsPassword()
		{
			var encryptedPwd = WindowsPassword;

			return string.IsNullOrWhiteSpace(encryptedPwd) ? null : DecryptPassword(encryptedPwd);
		}

		/// <summary>
		/// 	Encrypt the Windows password and store it in the settings.
		/// </summary>
		/// <param name="ss"> </param>
		public void SetWindowsPassword(SecureString ss)
		{
			var ep = new EncryptDecryptPassword();
			var pwdTxt = ep.Encrypt(ss);
			WindowsPassword = pwdTxt;
		}

		#endregion

		/// <summary>
		/// Used by both password getters; the decrypted value is made read-only before it is
		/// returned.
		/// </summary>
		private static SecureString DecryptPassword(string pwd)
		{
			var ep = new EncryptDecryptPassword();
			var ss = ep.Decrypt(pwd);
			ss.MakeReadOnly();
			return ss;
		}

		/// <summary>
		/// Connection uses NT native authentication
		/// </summary>
		public bool ConnectionIsUsingNTAuthentication { get { return string.IsNullOrEmpty(UserID); } }

		/// <summary>
		/// Builds an Entity Framework connection string by replacing fragments of a fixed template,
		/// so each searched fragment must match the template text exactly. For example, serverName
		/// "db01" and Catalog "Sales" give data source=db01;initial catalog=Sales.
		/// </summary>
		public string BuildEFConnectionStringFromServerName(string serverName)
		{
			var efConnection = "metadata=res://*/CnDOData.csdl|res://*/CnDOData.ssdl|res://*/CnDOData.msl;provider=System.Data.SqlClient;provider connection string=\"data source=.\\SQLExpress;initial catalog=CnDOData;integrated security=True;MultipleActiveResultSets=True;App=EntityFramework\""
				.Replace("data source=.\\SQLExpress", "data source=" + serverName)
				.Replace("catalog=CnDOData", "catalog=" + Catalog);

			// A SQL login is used only when UserID is set; otherwise integrated security=True
			// stays in the string.
			if (!ConnectionIsUsingNTAuthentication)
			{
				// Integrated security means use NT credentials
				var pwd = GetPassword();
				var pwdTxt = pwd.ToNonSecureString();
				// QuoteConnectionStringValue single-quotes each value. The pair then has its
				// double quotes doubled because the provider connection string sits inside double
				// quotes.
				var credentials = "User=" + QuoteConnectionStringValue(UserID) + ";Password=" + QuoteConnectionStringValue(pwdTxt);
				efConnection = efConnection
					.Replace("integrated security=True", credentials.Replace("\"", "\"\""));
			}

			var processName = Core.Diagnostics.Process.GetCurrentProcessExecutableFileName();
			// For example, an executable Portal.exe gives App='Portal (EntityFramework)', with any
			// single quote in the name doubled.
			processName = Path.GetFileNameWithoutExtension(processName) + " (EntityFramework)";
			var appName = "App='" + processName.Replace("'", "''") + "'";
			efConnection = efConnection.Replace("App=EntityFramework", appName);
			return efConnection;
		}

		/// <summary>
		/// The plain SQL Server form of the same template logic, without the Entity Framework
		/// metadata.
		/// </summary>
		public string GetSqlServerConnectionStringFromServerName(string serverName, string appName = null)
		{
			var sqlConnection = "data source=.\\SQLExpress;initial catalog=CnDOData;integrated security=True;MultipleActiveResultSets=True;"
				.Replace("data source=.\\SQLExpress", "data source=" + serverName)
				.Replace("catalog=CnDOData", "catalog=" + Catalog);

			if (!ConnectionIsUsingNTAuthentication)
			{
				// Integrated security means use NT credentials
				var pwd = GetPassword();
				var pwdTxt = pwd.ToNonSecureString();
				sqlConnection = sqlConnection
					.Replace("integrated security=True", "User=" + QuoteConnectionStringValue(UserID) + ";Password=" + QuoteConnectionStringValue(pwdTxt));
			}
			// The template ends in a semicolon, so the key can be appended directly: appName
			// "Sync" adds app='Sync'. A null appName adds no app key.
			if (appName != null)
				sqlConnection += "app=" + QuoteConnectionStringValue(appName);

			return sqlConnection;
		}

		/// <summary>
		/// Compute the connection string from the actual connection information.
		/// </summary>
		/// <returns>
		/// A connection string
		/// </returns>
		public string GetSqlServerConnectionString(string appName = null)
		{
			// The server name is looked up in the section named by DdiDsn, which is "Local SQL
			// Server" when unset.
			var serverName = GetSqlServerServerFromDdiConfig(DdiDsn);
			return GetSqlServerConnectionStringFromServerName(serverName, appName);

		}
		
		private static string GetSqlServerServerFromDdiConfig(string sqlServerConfigName)
		{
			// See if there's info in the DDI SQL Server settings for the database to connect to.
			var configFile = new Settings().GetProperty("zalviro.data.ddi.sqlserver.filepath");
			// Reads the SERVERNAME key from that section of the config file, with null as the
			// default, and trims the result unless it is null.
			var serverName = new Ini().GetProfileString(sqlServerConfigName, "SERVERNAME", null, configFile);
			return serverName.TrimIgnoreNull();
		}

		private static string QuoteConnectionStringValue(string value)
		{
			// Single-quotes a value for a connection string. For example, O'Brien becomes
			// 'O''Brien' and null becomes ''.
			return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
		}

	}

	/// <summary>
	/// Cache switches read from the CacheSettings child element, one attribute per property.
	/// </summary>
	public class CacheSettings : ConfigurationElement
	{
		private CacheSettings() { }

		/// <summary>
		/// Disable caching of schemas for SELECT * FROM queries.
		/// </summary>
		[ConfigurationProperty("DisableSchemaCache")]
		public bool DisableSchemaCache
		{
			get { return (bool)this["DisableSchemaCache"]; }
			set { this["DisableSchemaCache"] = value; }
		}

		[ConfigurationProperty("DisableDataCache")]
		public bool DisableDataCache
		{
			get { return (bool)this["DisableDataCache"]; }
			set { this["DisableDataCache"] = value; }
		}

		[ConfigurationProperty("DisableDataCompression")]
		public bool DisableDataCompression
		{
			get { return (bool)this["DisableDataCompression"]; }
			set { this["DisableDataCompression"] = value; }
		}
	}

	/// <summary>
	/// The root section type; its child elements are reached through Connection, GeneralSettings
	/// and CacheSettings.
	/// </summary>
	public class CnDODataServerConfig : CustomConfigSection<CnDODataServerConfig>
	{
		public CnDODataServerConfig() { }

		protected override bool ShouldSave()
		{
			// Do a GET on each property that will be encrypted when we save
			Connection.GetWindowsPassword();
			Connection.GetPassword();

			// If a password was encrypted, then save, else do the normal thing.
			return Connection.ClearTextPasswordWasEncrypted;
		}

		#region Properties

		[ConfigurationProperty("Prop1")]
		public bool Prop1
		{
			get { return (bool)this["Prop1"]; }
			set { this["Prop1"] = value; }
		}

		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
		[ConfigurationProperty("Connection")]
		public ConnectionSettings Connection
		{
			get { return (ConnectionSettings)this["Connection"]; }
			set { this["Connection"] = value; }
		}

		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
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
		#endregion
	}
}
