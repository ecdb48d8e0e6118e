using System.Configuration;
using System.Security;
using ZalviRo.Core.Configuration;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Win32;
using Process = ZalviRo.Core.Diagnostics.Process;
using System.IO;

namespace ZalviRo.OData.Server.Configuration
{
	/// <summary>
	/// SQL Server and Windows credentials for the service. Clear-text passwords are swapped for
	/// their encrypted form the first time Password or WindowsPassword is read.
	/// </summary>
	public class ConnectionSettings : ConfigurationElement
	{
		/// <summary>
		/// Template whose literal fragments are rewritten with Replace by the builders below, so
		/// each fragment must stay exactly as written here.
		/// </summary>
		private const string OriginalEFConnString = "metadata=res://*/CnDOData.csdl|res://*/CnDOData.ssdl|res://*/CnDOData.msl;provider=System.Data.SqlClient;provider connection string=\"data source=.\\SQLExpress;initial catalog=CnDOData;integrated security=True;MultipleActiveResultSets=True;App=EntityFramework\"";

		private ConnectionSettings() { }

		/// <summary>
		/// Set when either getter encrypts a clear password; the section uses it to decide whether
		/// to save.
		/// </summary>
		internal bool ClearTextPasswordWasEncrypted { get; private set; }

		/// <summary>
		/// Gets or sets the name of the ODBC DSN.
		/// Defaults to "Local SQL Server"
		/// </summary>
		/// <value>The DDI dsn.</value>
		[ConfigurationProperty("DdiDsn")]
		public string DdiDsn
		{
			// Null or whitespace reads as "Local SQL Server", both from the file and on
			// assignment.
			get { return ((string)this["DdiDsn"]).DefaultIfIsNullOrWhiteSpace("Local SQL Server"); }
			set { this["DdiDsn"] = value.DefaultIfIsNullOrWhiteSpace("Local SQL Server"); }
		}

		/// <summary>
		/// Gets or sets the catalog.
		/// </summary>
		/// <value>The catalog.</value>
		[ConfigurationProperty("Catalog")]
		public string Catalog
		{
			get { return ((string)this["Catalog"]).DefaultIfIsNullOrWhiteSpace("CnDOData"); }
			set { this["Catalog"] = value.DefaultIfIsNullOrWhiteSpace("CnDOData"); }
		}

		/// <summary>
		/// The Entity Framework connection string of the cache, when it is not the SQL Server one built from
		/// the server name (e.g. the SQLite database of the OData site).
		/// </summary>
		[ConfigurationProperty("EFConnectionString")]
		public string EFConnectionString
		{
			get { return (string)this["EFConnectionString"]; }
			set { this["EFConnectionString"] = value; }
		}

		/// <summary>
		/// Gets or sets the SQL login ID.
		/// </summary>
		/// <value>The SQL login ID.</value>
		[ConfigurationProperty("UserID")]
		public string UserID
		{
			get { return (string)this["UserID"]; }
			set { this["UserID"] = value; }
		}

		/// <summary>
		/// Gets or sets the password.
		/// If ClearPassword is provided then this is:
		///		Encrypted from the clear Password
		///		The Clear Password is cleared
		///		ClearTextPasswordWasEncrypted is set to true
		/// 
		/// The passwords are encrypted/decrypted via EncryptDecryptPassword class.
		/// </summary>
		/// <value>The password.</value>
		[ConfigurationProperty("Password")]
		public string Password
		{
			get
			{
				// Reading Password has side effects: a non-empty ClearPassword is encrypted,
				// stored into Password and then erased.
				var value = ClearPassword;
				if (!string.IsNullOrEmpty(value))
				{
					// Works on a copy so that wiping the local value cannot alter the string held
					// by the configuration element before it is wiped separately below.
					value = string.Copy(value);
					try
					{
						var ss = value.ToSecureString();
						ss.MakeReadOnly();
						value.Wipe();
						value = string.Empty;

						var encryptUtil = new EncryptDecryptPassword();
						var result = encryptUtil.Encrypt(ss);

						// Stores the encrypted value through the setter; the getter then returns
						// result directly rather than reading the attribute back.
						this.Password = result;

						ClearPassword.Wipe();
						ClearPassword = string.Empty;

						// Never reset to false here, so one encryption marks the element as
						// needing a save.
						this.ClearTextPasswordWasEncrypted = true;
						return result;
					}
					finally
					{
						// value was already set to empty on success, so this wipe matters only
						// when encryption throws.
						value.Wipe();
					}
				}
				return (string)this["Password"];
			}
			set { this["Password"] = value; }
		}

		/// <summary>
		/// Gets or sets the password in clear text format to be encrypted.
		/// </summary>
		/// <value>The password.</value>
		[ConfigurationProperty("ClearPassword")]
		public string ClearPassword
		{
			get
			{
				var result = (string)this["ClearPassword"];
				return result;
			}
			set { this["ClearPassword"] = value; }
		}

		/// <summary>
		/// Gets the decrypted password.
		/// </summary>
		/// <returns>SecureString.</returns>
		public SecureString GetPassword()
		{
			var pwd = this.Password;
			// An empty or whitespace stored password gives null, not an empty SecureString.
			if (string.IsNullOrWhiteSpace(pwd))
				return null;

			return DecryptPassword(pwd);
		}
		/// <summary>
		/// Sets the password to the encrypted SecureString.
		/// </summary>
		/// <param name="ss">The ss.</param>
		public void SetPassword(SecureString ss)
		{
			var encryptUtil = new EncryptDecryptPassword();
			var str = encryptUtil.Encrypt(ss);
			this.Password = str;
		}

		/// <summary>
		/// Gets or sets the windows domain containing the windows user credentials
		/// </summary>
		/// <value>The windows domain.</value>
		[ConfigurationProperty("WindowsDomain")]
		public string WindowsDomain
		{
			get { return (string)this["WindowsDomain"]; }
			set { this["WindowsDomain"] = value; }
		}

		/// <summary>
		/// Gets or sets the windows ID.
		/// </summary>
		/// <value>The windows ID.</value>
		[ConfigurationProperty("WindowsUserID")]
		public string WindowsUserID
		{
			get { return (string)this["WindowsUserID"]; }
			set { this["WindowsUserID"] = value; }
		}

		/// <summary>
		/// Gets or sets the windows password.
		/// </summary>
		/// <value>The password.</value>
		[ConfigurationProperty("WindowsPassword")]
		public string WindowsPassword
		{
			get
			{
				// Same encrypt-on-read flow as Password, for the Windows credentials.
				var value = WindowsClearPassword;
				if (!string.IsNullOrEmpty(value))
				{
					value = string.Copy(value);
					try
					{
						var ss = value.ToSecureString();
						ss.MakeReadOnly();
						value.Wipe();
						value = string.Empty;

						var encryptUtil = new EncryptDecryptPassword();
						var result = encryptUtil.Encrypt(ss);

						this.WindowsPassword = result;

						WindowsClearPassword.Wipe();
						WindowsClearPassword = string.Empty;

						this.ClearTextPasswordWasEncrypted = true;
						return result;
					}
					finally
					{
						value.Wipe();
					}
				}
				return (string)this["WindowsPassword"];
			}
			set { this["WindowsPassword"] = value; }
		}

		/// <summary>
		/// Gets or sets the windows password in clear text format to be encrypted.
		/// </summary>
		/// <value>The password.</value>
		[ConfigurationProperty("WindowsClearPassword")]
		public string WindowsClearPassword
		{
			get
			{
				var result = (string)this["WindowsClearPassword"];
				return result;
			}
			set { this["WindowsClearPassword"] = value; }
		}

		/// <summary>
		/// Gets the decrypted password.
		/// </summary>
		/// <returns>SecureString.</returns>
		public SecureString GetWindowsPassword()
		{
			var pwd = this.WindowsPassword;
			if (string.IsNullOrWhiteSpace(pwd))
				return null;

			return DecryptPassword(pwd);
		}
		/// <summary>
		/// Sets the password to the encrypted SecureString.
		/// </summary>
		/// <param name="ss">The ss.</param>
		public void SetWindowsPassword(SecureString ss)
		{
			var encryptUtil = new EncryptDecryptPassword();
			var str = encryptUtil.Encrypt(ss);
			this.WindowsPassword = str;
		}

		private static SecureString DecryptPassword(string pwd)
		{
			var encryptUtil = new EncryptDecryptPassword();
			var result = encryptUtil.Decrypt(pwd);
			// Read-only, so callers cannot change the decrypted value.
			result.MakeReadOnly();
			return result;
		}

		/// <summary>
		/// Determines whether [connection is using NT authentication].
		/// </summary>
		/// <value><c>true</c> if [connection is using NT authentication]; otherwise, <c>false</c>.</value>
		public bool ConnectionIsUsingNTAuthentication { get { return string.IsNullOrEmpty(UserID); } }

		/// <summary>
		/// Builds the connection string from server name.
		/// </summary>
		/// <param name="serverName">Name of the server.</param>
		/// <returns>System.String.</returns>
		public string BuildEFConnectionStringFromServerName(string serverName)
		{
			//http://www.connectionstrings.com/
			var connStr = (string.IsNullOrWhiteSpace(EFConnectionString) ? OriginalEFConnString : EFConnectionString)
				.Replace("data source=.\\SQLExpress", "data source=" + serverName)
				.Replace("catalog=CnDOData", "catalog=" + Catalog);

			// With a UserID, an empty stored password makes GetPassword return null before
			// ToNonSecureString is called.
			if (!ConnectionIsUsingNTAuthentication)
			{
				connStr = connStr.Replace("integrated security=True", "User=" + UserID + ";Password=" + GetPassword().ToNonSecureString());
			}
			var fileName = Process.GetCurrentProcessExecutableFileName();
			// E.g. "Server.exe" becomes "Server (EntityFramework)".
			fileName = Path.GetFileNameWithoutExtension(fileName) + " (EntityFramework)";
			// Single quotes are doubled because the App value is wrapped in single quotes.
			var app = "App='" + fileName.Replace("'", "''") + "'";

			connStr = connStr.Replace("App=EntityFramework", app);
			return connStr;
		}

		/// <summary>
		/// Gets the connection string from server name.
		/// </summary>
		/// <param name="serverName">Name of the server.</param>
		/// <param name="appName">Name of the application.</param>
		/// <returns>System.String.</returns>
		public string GetSqlServerConnectionStringFromServerName(string serverName, string appName = null)
		{
			//http://www.connectionstrings.com/
			var connStr = "data source=.\\SQLExpress;initial catalog=CnDOData;integrated security=True;MultipleActiveResultSets=True;"
				.Replace("data source=.\\SQLExpress", "data source=" + serverName)
				.Replace("catalog=CnDOData", "catalog=" + Catalog);

			if (!ConnectionIsUsingNTAuthentication)
			{
				connStr = connStr.Replace("integrated security=True", "User=" + UserID + ";Password=" + GetPassword().ToNonSecureString());
			}
			if (appName != null)
			{
				// The base string ends in ';', so appending keeps the pairs separated; appName is
				// added unquoted.
				connStr = connStr + "app=" + appName;
			}
			return connStr;
		}

		public string GetSqlServerConnectionString(string appName = null)
		{
			var svr = GetSqlServerServerFromDdiConfig(this.DdiDsn);
			return GetSqlServerConnectionStringFromServerName(svr, appName);
		}

		/// <summary>
		/// Reads SERVERNAME from the section named by the DSN in the INI file whose path comes from
		/// the shared settings.
		/// </summary>
		internal static string GetSqlServerServerFromDdiConfig(string sqlServerConfigName)
		{
			var path = new ZalviRo.Configuration.Common.Settings().GetProperty("zalviro.data.ddi.sqlserver.filepath");
			var ini=new Ini();
			return ini.GetProfileString(sqlServerConfigName, "SERVERNAME", null, path);
		}
	}
}
