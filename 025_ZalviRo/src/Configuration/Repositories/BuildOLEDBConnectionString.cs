/*
 * Builds an OLE DB connection string for SQL Server with the SQLOLEDB.1 provider, and exposes it
 * to COM through IBuildConnectionString. The builder produces everything except the password. For
 * Login authentication, BuildConnectionSecureString appends the password to the SecureString
 * afterwards. Any other database type throws ArgumentException.
 */
using ZalviRo.Core.Strings;
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace ZalviRo.Configuration.Repositories
{
    [ComVisible(true)]
    [Guid("5C41BAD6-3220-470C-9A7F-BD9677F3BCB6")]
    [ComDefaultInterface(typeof(IBuildConnectionString))]
    public class BuildOLEDBConnectionString : BuildConnectStringWithBuilder, IBuildConnectionString
    {
        #region Public Constructors

        public BuildOLEDBConnectionString()
        {
            // The build casts this builder back to OleDbConnectionStringBuilder to set Provider,
            // so it must be of that type.
            builder = new OleDbConnectionStringBuilder();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Both BuildConnectionString overloads return the full text, password included, as an
        /// ordinary string.
        /// </summary>
        public string BuildConnectionString(IRepositoryParameters parameters)
        {
            return BuildConnectionSecureString(parameters).ToNonSecureString();
        }

        public void BuildConnectionString(IRepositoryParameters parameters, ref string ret)
        {
            ret = BuildConnectionSecureString(parameters).ToNonSecureString();
        }

        public SecureString BuildConnectionSecureString(IRepositoryParameters parameters)
        {
            SecureString s = internalBuildConnectionString(parameters).ToSecureString();
            if (parameters.AuthenticationMode == AuthenticationMode.Login)
            {
                // No braces are requested, so the text appended is "; PWD=secret;" with the
                // password written as given.
                AddPWD(ref s, parameters, false);
            }
            return s;
        }
        #endregion

        #region Internal Private methods

        private string internalBuildConnectionString(IRepositoryParameters parameters)
        {
            string connect;
            // Cleared first so that keys from an earlier build on this instance do not carry over.
            builder.Clear();
            if (parameters.DatabaseType == DatabaseType.SQLServer)
            {
                string serverString;
                // A blank server becomes the local machine ".", and a non-blank one is trimmed.
                if (!String.IsNullOrWhiteSpace(parameters.Server))
                {
                    var serverConnectionString = parameters.Server.Trim();
                    serverString = serverConnectionString;
                }
                else
                {
                    serverString = ".";
                }

                // A port of zero means none. For example, host "db1", port 1433 and instance "A"
                // give "db1\A,1433".
                if (!String.IsNullOrWhiteSpace(parameters.Instance))
                {
                    serverString += "\\" + parameters.Instance;
                }

                if (parameters.TCPPort != 0)
                {
                    serverString += "," + parameters.TCPPort.ToString();
                }

                ((OleDbConnectionStringBuilder)builder).Provider = "SQLOLEDB.1";
                builder.Add("Server", serverString);
                // With IgnoreDatase set, no Database key is added even when parameters.Database is
                // given.
                if ((Options & GetConnectionStringExOptions.IgnoreDatase) == 0)
                {
                    if (!String.IsNullOrWhiteSpace(parameters.Database))
                    {
                        builder.Add("Database", parameters.Database.Trim());
                    }
                }

                // Login contributes only UID here, because the password is appended later. Both
                // SSPI modes set Integrated Security=SSPI, and any other mode adds no credentials.
                switch (parameters.AuthenticationMode)
                {
                    case AuthenticationMode.Login:
                        AddUID(parameters);
                        break;
                    case AuthenticationMode.SSPI_Negotiate:
                    case AuthenticationMode.SSPI_Kerberos:
                        builder.Add("Integrated Security", "SSPI");
                        break;
                }
                connect = builder.ToString();
            }
            else
            {
                throw new ArgumentException("Unsupported Database Type");
            }

            return connect;
        }
        #endregion
    }
}
