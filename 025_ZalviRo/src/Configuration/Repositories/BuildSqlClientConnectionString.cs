/*
 * Builds a SqlClient connection string for SQL Server through SqlConnectionStringBuilder, and
 * exposes it to COM through IBuildConnectionString. Server, database and authentication come from
 * the repository parameters. For Login, the password is appended to the SecureString afterwards as
 * "; PWD=secret;". Any other database type throws ArgumentException.
 */
using ZalviRo.Core.Strings;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace ZalviRo.Configuration.Repositories
{
    [ComVisible(true)]
    [Guid("78171652-23F9-4A36-9EF5-4BFEAF4A0E79")]
    [ComDefaultInterface(typeof(IBuildConnectionString))]
    public class BuildSqlClientConnectionString : BuildConnectStringWithBuilder, IBuildConnectionString
    {
        #region Public Constructors

        public BuildSqlClientConnectionString()
        {
            // SqlConnectionStringBuilder accepts only keywords it recognises and writes them back
            // under its own canonical names. So "Server", for example, appears as Data Source in
            // the built text.
            builder = new SqlConnectionStringBuilder();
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

                // A port of zero means none; otherwise the port comes after a comma and after the
                // instance.
                if (!String.IsNullOrWhiteSpace(parameters.Instance))
                {
                    serverString += "\\" + parameters.Instance;
                }

                if (parameters.TCPPort != 0)
                {
                    serverString += "," + parameters.TCPPort.ToString();
                }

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

                // Login adds only UID, because the password follows later. Both SSPI modes set
                // Integrated Security=true, and any other mode adds no credentials.
                switch (parameters.AuthenticationMode)
                {
                    case AuthenticationMode.Login:
                        AddUID(parameters);
                        break;
                    case AuthenticationMode.SSPI_Negotiate:
                    case AuthenticationMode.SSPI_Kerberos:
                        builder.Add("Integrated Security", "true");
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
