/*
 * Configuration element describing how to reach the cache database: server, catalog and SQL login,
 * a Windows account, and the Entity Framework connection string built from them. A clear-text
 * password in the configuration is turned into cipher text the first time Password or
 * WindowsPassword is read: the getter encrypts it, writes the result back, blanks the clear field
 * and raises ClearTextPasswordWasEncrypted. GetPassword and GetWindowsPassword read through those
 * getters, so any pending conversion happens before decryption, and they return read-only
 * SecureString values. SetPassword and SetWindowsPassword encrypt a SecureString into the stored
 * field.
 */
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using System.Configuration;
using System.IO;
using System.Security;

namespace ZalviRo.TabularData.OrmCache.Config
{
    public class ConnectionSettings : ConfigurationElement
    {
        public ConnectionSettings() : base()
        {
        }

        /// <summary>
        /// Raised by either password getter after converting clear text; nothing in this class
        /// resets it, so one conversion keeps it true for the element's lifetime.
        /// </summary>
        internal bool ClearTextPasswordWasEncrypted { get; private set; }

        #region  --------------------  SQL connection string  --------------------
        [ConfigurationProperty("ServerName")]
        public string ServerName
        {
            get 
            {
                return (((string)(this["ServerName"]))).DefaultIfIsNullOrWhiteSpace(".\\SQLExpress");
            }
            set 
            {
                this["ServerName"] = value.DefaultIfIsNullOrWhiteSpace(".\\SQLExpress");
            }
        }

        [ConfigurationProperty("Catalog")]
        public string Catalog
        {
            get
            {
                return (((string)(this["Catalog"]))).DefaultIfIsNullOrWhiteSpace("ZalviRoWebServices");
            }
            set
            {
                this["Catalog"] = value.DefaultIfIsNullOrWhiteSpace("ZalviRoWebServices");
            }
        }

        [ConfigurationProperty("UserID")]
        public string UserID
        {
            get { return (string)this["UserID"]; }
            set { this["UserID"] = value; }
        }

        #region --------------------  Password & ClearPassword  --------------------
        [ConfigurationProperty("Password")]
        public string Password
        {
            // Any non-empty ClearPassword takes priority over the stored Password: it is
            // encrypted, saved into Password, and the cipher text is returned. Otherwise the
            // stored value comes back unchanged, which may be null or empty.
            get
            {
                string password;


                string clearPassword = ClearPassword;

                if (!string.IsNullOrEmpty(clearPassword))
                {
                    clearPassword = string.Copy(clearPassword); // Make a copy first as the instance usually comes from the configuration file

                    try
                    {
                        SecureString secureConnectionUserPassword = clearPassword.ToSecureString(false);

                        secureConnectionUserPassword.MakeReadOnly();

                        // The SecureString now holds the characters, so the local copy is wiped
                        // and dropped before encryption starts.
                        clearPassword.Wipe();
                        clearPassword = string.Empty;

                        EncryptDecryptPassword encryptUserPassword = new EncryptDecryptPassword();
                        // The same cipher text is saved into Password just below and returned to
                        // the caller.
                        password = encryptUserPassword.Encrypt(secureConnectionUserPassword);

                        // Save the encrypted password
                        this.Password = password;
                        // Wiping and emptying ClearPassword makes the next read take the else
                        // branch, so the conversion runs once per clear-text value.
                        this.ClearPassword.Wipe();
                        this.ClearPassword = string.Empty;

                        this.ClearTextPasswordWasEncrypted = true;
                    }
                    finally
                    {
                        // Covers an exception thrown before the wipe above; on success
                        // clearPassword already refers to string.Empty.
                        clearPassword.Wipe();
                    }
                }
                else
                {
                    password = ((string)(this["Password"]));
                }

                return password;
            }
            set { this["Password"] = value; }
        }

        /// <summary>
        /// Saving the Clear Text password in the config is unsafe, so we expect it to happen rarely
        /// </summary>
        [ConfigurationProperty("ClearPassword")]
        public string ClearPassword
        {
            get
            {
                return ((string)(this["ClearPassword"]));
            }
            set { this["ClearPassword"] = value; }
        }

        /// <summary>
        /// Null when Password is null, empty or whitespace; otherwise the decrypted, read-only
        /// value. Reading this.Password first converts any pending ClearPassword.
        /// </summary>
        public SecureString GetPassword()
        {
            SecureString secureString;

            string encryptedString = this.Password;

            if (string.IsNullOrWhiteSpace(encryptedString))
                secureString = null;
            else    
                secureString = DecryptPassword(encryptedString);

            return secureString;
        }

        /// <summary>
        /// Null stores a null Password. A non-empty ClearPassword still wins: the next Password
        /// read encrypts it over the value set here.
        /// </summary>
        public void SetPassword(SecureString ss)
        {
            if (ss == null)
            {
                this.Password = null;
            }
            else
            {
                EncryptDecryptPassword encryptUserPassword = new EncryptDecryptPassword();
                string encryptedUserPassword = encryptUserPassword.Encrypt(ss);
                this.Password = encryptedUserPassword;
            }
        }
        #endregion --------------------  Password & ClearPassword  --------------------

        #endregion  --------------------  SQL connection string  --------------------

        #region  --------------------  OS connection string  --------------------
        [ConfigurationProperty("WindowsDomain")]
        public string WindowsDomain
        {
            get { return ((string)(this["WindowsDomain"])); }
            set { this["WindowsDomain"] = value; }
        }

        [ConfigurationProperty("WindowsUserID")]
        public string WindowsUserID
        {
            get { return ((string)(this["WindowsUserID"])); }
            set { this["WindowsUserID"] = value; }
        }

        #region --------------------  WindowsPassword & WindowsClearPassword  --------------------
        [ConfigurationProperty("WindowsPassword")]
        public string WindowsPassword
        {
            // Same conversion as Password, but from WindowsClearPassword into WindowsPassword; it
            // raises the same flag, so the flag does not tell which password was converted.
            get
            {
                string password;

                string clearPassword = WindowsClearPassword;

                if (!string.IsNullOrEmpty(clearPassword))
                {
                    clearPassword = string.Copy(clearPassword); // Make a copy first as the instance usually comes from the configuration file

                    try
                    {
                        SecureString secureConnectionUserPassword = clearPassword.ToSecureString(false);

                        secureConnectionUserPassword.MakeReadOnly();

                        clearPassword.Wipe();
                        clearPassword = string.Empty;

                        EncryptDecryptPassword encryptUserPassword = new EncryptDecryptPassword();
                        password = encryptUserPassword.Encrypt(secureConnectionUserPassword);

                        // Save the encrypted password
                        this.WindowsPassword = password;
                        this.WindowsClearPassword.Wipe();
                        this.WindowsClearPassword = string.Empty;

                        this.ClearTextPasswordWasEncrypted = true;
                    }
                    finally
                    {
                        clearPassword.Wipe();
                    }
                }
                else
                {
                    password = ((string)(this["WindowsPassword"]));
                }

                return password;
            }
            set { this["WindowsPassword"] = value; }
        }

        /// <summary>
        /// Saving the Clear Text password in the config is unsafe, so we expect it to happen rarely
        /// </summary>
        [ConfigurationProperty("WindowsClearPassword")]
        public string WindowsClearPassword
        {
            get
            {
                return ((string)(this["WindowsClearPassword"]));
            }
            set { this["WindowsClearPassword"] = value; }
        }

        /// <summary>
        /// Windows counterpart of GetPassword: null for a blank WindowsPassword, else its decrypted
        /// read-only value.
        /// </summary>
        public SecureString GetWindowsPassword()
        {
            SecureString secureString;

            string encryptedString = this.WindowsPassword;

            if (string.IsNullOrWhiteSpace(encryptedString))
                secureString = null;
            else    
                secureString = DecryptPassword(encryptedString);

            return secureString;
        }

        /// <summary>
        /// Windows counterpart of SetPassword; a non-empty WindowsClearPassword overrides the
        /// stored value on its next read.
        /// </summary>
        public void SetWindowsPassword(SecureString ss)
        {
            if (ss == null)
            {
                this.WindowsPassword = null;
            }
            else
            {
                EncryptDecryptPassword encryptUserPassword = new EncryptDecryptPassword();
                string encryptedUserPassword = encryptUserPassword.Encrypt(ss);
                this.WindowsPassword = encryptedUserPassword;
            }
        }
        #endregion --------------------  WindowsPassword & WindowsClearPassword  --------------------

        #endregion  --------------------  OS connection string  --------------------
        /// <summary>
        /// Shared by both Get methods; the result is made read-only so callers cannot alter the
        /// decrypted characters.
        /// </summary>
        private static SecureString DecryptPassword(string pwd)
        {
            EncryptDecryptPassword encryptUserPassword = new EncryptDecryptPassword();
            SecureString ss = encryptUserPassword.Decrypt(pwd);
            ss.MakeReadOnly();
            return ss;
        }

        /// <summary>
        /// Only a null or empty UserID means Windows authentication; a whitespace UserID counts as
        /// a SQL login.
        /// </summary>
        public bool ConnectionIsUsingNTAuthentication
        {
            get { return string.IsNullOrEmpty(this.UserID); }
        }

        #region EFConnectionString
        public string EFConnectionString
        {
            get
            {
                // A connectionStrings entry named ZalviRoWebServicesEntities names its own provider
                // (e.g. SQLite, where SQL Server can't be had); the context then maps its tables in code.
                ConnectionStringSettings configured = ConfigurationManager.ConnectionStrings["ZalviRoWebServicesEntities"];
                // A ZalviRoWebServicesEntities connection string with a provider name wins and is
                // referenced by name; without one, or with a blank provider, the string is built
                // from the template below.
                if (configured != null && !string.IsNullOrEmpty(configured.ProviderName))
                    return "name=ZalviRoWebServicesEntities";

                // The template's server and catalog are swapped for ServerName and Catalog: with
                // ServerName db01 and Catalog Cache it reads data source=db01;initial
                // catalog=Cache.
                string efConnectionString = "metadata=res://*/TabularData.csdl|res://*/TabularData.ssdl|res://*/TabularData.msl;provider=System.Data.SqlClient;provider connection string=\"data source=.\\SQLExpress;initial catalog=ZalviRoWebServices;integrated security=True;MultipleActiveResultSets=True;App=EntityFramework\""
                    .Replace("data source=.\\SQLExpress", "data source=" + ServerName)
                    .Replace("catalog=ZalviRoWebServices", "catalog=" + Catalog);

                if (!ConnectionIsUsingNTAuthentication)
                {
                    // With a SQL login, integrated security=True becomes User=...;Password=...
                    // holding the decrypted password as plain text in the returned string.
                    efConnectionString = efConnectionString.Replace("integrated security=True", "User=" + UserID + ";Password=" + GetPassword().ToNonSecureString());
                }

                // The App value names the running executable: for Worker.exe it becomes Worker
                // (EntityFramework), passed to AddDelimiter with a single-quote delimiter before
                // replacing App=EntityFramework.
                string appName = ZalviRo.Core.Diagnostics.Process.GetCurrentProcessExecutableFileName();
                appName = Path.GetFileNameWithoutExtension(appName) + " (EntityFramework)";
                appName = "App=" + ZalviRo.Data.Helper.AddDelimiter(appName, '\'');

                efConnectionString = efConnectionString.Replace("App=EntityFramework", appName);

                return efConnectionString;
            }
        }
        #endregion
    }
}
