/*
 * Builds ODBC connection strings for Access files and for SQL Server, and exposes them to COM
 * through IBuildConnectionString. An OdbcConnectionStringBuilder produces everything except the
 * password. For Login authentication the password is appended afterwards to the SecureString in
 * braced form, so it never enters the builder. For SQL Server the driver comes from
 * OdbcDriverVersion when that is one of the listed years. Otherwise it comes from the ODBC drivers
 * installed on the machine, read through SQLGetInstalledDriversW.
 */
using ZalviRo.Core.Strings;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace ZalviRo.Configuration.Repositories
{
    [ComVisible(true)]
    [Guid("26DCDC92-AF69-422E-AAAC-16E0B9B2E407")]
    [ComDefaultInterface(typeof(IBuildConnectionString))]
    public class BuildODBCConnectionString : BuildConnectStringWithBuilder, IBuildConnectionString
    {
        #region Private declarations

        /// <summary>
        /// Native entry point in the ODBC installer library. It fills the buffer with the installed
        /// driver names, separated by null characters, and reports how many characters it wrote.
        /// </summary>
        [DllImport("odbccp32.dll", EntryPoint = "SQLGetInstalledDriversW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SQLGetInstalledDriversW(Char[] lpszBuf, ushort cbufMax, out ushort pcbBufOut);

        // Actually estimated version number for standard driver names, definitively undocumented
        private const string sqlNativeClient2005Name = "SQL Native Client";
        private const string sqlNativeClient2008Name = "SQL Server Native Client 10.0";
        private const string sqlNativeClient2012Name = "SQL Server Native Client 11.0";
        private const string sqlNativeClient2022Name = "ODBC Driver 18 for SQL Server";
        private const string sqlNativeClient2019Name = "ODBC Driver 17 for SQL Server";
        /// <summary>
        /// The 2017 and 2019 constants hold the same name, so either year selects ODBC Driver 17.
        /// </summary>
        private const string sqlNativeClient2017Name = "ODBC Driver 17 for SQL Server";
        private const string sqlNativeClient2016Name = "ODBC Driver 13 for SQL Server";
        private const string sqlNativeClient2014Name = "ODBC Driver 11 for SQL Server";
        #endregion

        #region Public Constructors

        public BuildODBCConnectionString()
        {
            // The build casts this builder to OdbcConnectionStringBuilder to set Driver, so it
            // must be of that type.
            builder = new OdbcConnectionStringBuilder();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Both BuildConnectionString overloads return the full connection string, password
        /// included, as an ordinary string.
        /// </summary>
        public string BuildConnectionString(IRepositoryParameters parameters)
        {
            return BuildConnectionSecureString(parameters).ToNonSecureString();
        }

        public void BuildConnectionString(IRepositoryParameters parameters, ref string ret)
        {
            ret = BuildConnectionSecureString(parameters).ToNonSecureString();
        }

        /// <summary>
        /// Builds the non-secret text first. For Login the result is that text followed by ";
        /// PWD={secret};", and other modes get no PWD.
        /// </summary>
        public SecureString BuildConnectionSecureString(IRepositoryParameters parameters)
        {
            SecureString s = internalBuildConnectionString(parameters).ToSecureString();
            if (parameters.AuthenticationMode == AuthenticationMode.Login)
            {
                AddPWD(ref s, parameters, true);
            }
            return s;
        }
        #endregion

        #region Internal Private Methods

        private string internalBuildConnectionString(IRepositoryParameters parameters)
        {
            string connect;
            string driverName;
            // Cleared first so that keys from an earlier call on the same instance do not carry
            // into this one.
            builder.Clear();
            switch (parameters.DatabaseType)
            {
                case DatabaseType.Access:
                    ((OdbcConnectionStringBuilder)builder).Driver = "Microsoft Access Driver (*.mdb, *.accdb)";
                    // For Access, the Server parameter carries the database file path and is
                    // passed as Dbq.
                    builder.Add("Dbq", parameters.Server);
                    builder.Add("ExtendedAnsiSQL", 1);
                    if (parameters.AuthenticationMode == AuthenticationMode.Login)
                    {
                        AddUID(parameters);
                    }
                    connect = builder.ToString();
                    break;
                case DatabaseType.SQLServer:
                    String driverVersion = parameters.OdbcDriverVersion.EmptyIfNullOrWhiteSpaces();
                    // Only the exact year strings listed pick a fixed driver. Any other value
                    // falls through to detection of the installed drivers.
                    switch (driverVersion)
                    {
                        case "2022":
                            driverName = "{" + sqlNativeClient2022Name + "}";
                            break;
                        case "2019":
                            driverName = "{" + sqlNativeClient2019Name + "}";
                            break;
                        case "2017":
                            driverName = "{" + sqlNativeClient2017Name + "}";
                            break;
                        case "2016":
                            driverName = "{" + sqlNativeClient2016Name + "}";
                            break;
                        case "2014":
                            driverName = "{" + sqlNativeClient2014Name + "}";
                            break;
                        case "2012":
                            driverName = "{" + sqlNativeClient2012Name + "}";
                            break;
                        case "2008":
                            driverName = "{" + sqlNativeClient2008Name + "}";
                            break;
                        case "2005":
                            driverName = "{" + sqlNativeClient2005Name + "}";
                            break;
                        default:
                            string sqlNativeClientName = GetAvailableSqlServerDriverName();
                            if (String.IsNullOrWhiteSpace(sqlNativeClientName))
                            {
                                throw new RepositoryException("Can't find a known installed SQL Server Native Client (2008, 2012 or 2005)",
                                    RepositoryExceptionExceptionEnum.NoSqlServerNativeClientFound);
                            }
                            driverName = "{" + sqlNativeClientName + "}";
                            break;
                    }

                    string serverString;
                    // The server is trimmed, and a blank one becomes the local machine ".". The
                    // instance is added after a backslash and a non-zero port after a comma. For
                    // example, server " db1 ", instance "A" and port 1433 give "db1\A,1433", and
                    // port 0 adds nothing.
                    if (!String.IsNullOrWhiteSpace(parameters.Server))
                    {
                        var serverConnectionString = parameters.Server.Trim();
                        serverString = serverConnectionString;
                    }
                    else
                    {
                        serverString = ".";
                    }

                    if (!String.IsNullOrWhiteSpace(parameters.Instance))
                    {
                        serverString += "\\" + parameters.Instance;
                    }
                    if (parameters.TCPPort != 0)
                    {
                        serverString += "," + parameters.TCPPort.ToString();
                    }

                    ((OdbcConnectionStringBuilder)builder).Driver = driverName;
                    builder.Add("Server", serverString);
                    // Sets the network library to dbmssocn for every SQL Server connection.
                    builder.Add("Network Library", "dbmssocn");
                    // With IgnoreDatase set, no Database key is added even when
                    // parameters.Database is given.
                    if ((Options & GetConnectionStringExOptions.IgnoreDatase) == 0)
                    {
                        if (!String.IsNullOrWhiteSpace(parameters.Database))
                        {
                            builder.Add("Database", parameters.Database.Trim());
                        }
                    }

                    int driverVersionInt;
                    // The leading "0" lets an empty version parse as 0. "2022" parses to 2022 and
                    // adds Encrypt=No, while a non-numeric value such as "abc" fails to parse,
                    // leaves 0 and adds nothing.
                    int.TryParse("0" + parameters.OdbcDriverVersion.EmptyIfNullOrWhiteSpaces(), out driverVersionInt);
                    if (driverVersionInt >= 2022)
                    {
                        builder.Add("Encrypt", "No");
                    }

                    // Login adds only UID here, because the password is appended later. Both SSPI
                    // modes add trusted_connection=yes, and any other mode adds no credentials.
                    switch (parameters.AuthenticationMode)
                    {
                        case AuthenticationMode.Login:
                            AddUID(parameters);
                            break;
                        case AuthenticationMode.SSPI_Negotiate:
                        case AuthenticationMode.SSPI_Kerberos:
                            builder.Add("trusted_connection", "yes");
                            break;
                    }
                    connect = builder.ToString();
                    break;
                default:
                    throw new ArgumentException("Unsupported Database Type");
            }

            return connect;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns null when the native call fails. On success it copies all but the last reported
        /// character, which drops the closing terminator, then splits on null characters to give
        /// one entry per driver name.
        /// </summary>
        public static string[] GetOdbcDriverNames()
        {
            string[] odbcDriverNameArray = null;
            Char[] buffer = new Char[65535];
            ushort pcbBufOut;
            if (SQLGetInstalledDriversW(buffer, 65535, out pcbBufOut))
            {
                Char[] bufferDriversTmp = new Char[pcbBufOut - 1];
                Array.Copy(buffer, bufferDriversTmp, pcbBufOut - 1);
                odbcDriverNameArray = new String(bufferDriversTmp).Split('\0');
            }

            return odbcDriverNameArray;
        }
        #endregion

        #region internal private methods

        /// <summary>
        /// Trims and de-duplicates the installed names, then returns the first match in a fixed
        /// order: Native Client 10.0, 11.0, ODBC Driver 11, 13, 17, 18, then the 2005 name. For
        /// example, if both Native Client 11.0 and ODBC Driver 18 are installed, Native Client 11.0
        /// is chosen. When none of the listed names is installed, the 2005 name is still returned.
        /// </summary>
        private static string GetAvailableSqlServerDriverName(string defaultDriverName = null)
        {
            string[] odbcDriverNames = GetOdbcDriverNames();

            var cleanDriverNameList = from data in odbcDriverNames select data.Trim();
            var sqlServerDriverNamesList = cleanDriverNameList.Distinct();

            var sqlServerDriverNames = new HashSet<string>();

            foreach (var driverName in sqlServerDriverNamesList)
            {
                sqlServerDriverNames.Add(driverName);
            }

            if (sqlServerDriverNames.Contains(sqlNativeClient2008Name))
            {
                return sqlNativeClient2008Name;
            }
            if (sqlServerDriverNames.Contains(sqlNativeClient2012Name))
            {
                return sqlNativeClient2012Name;
            }
            if (sqlServerDriverNames.Contains(sqlNativeClient2014Name))
            {
                return sqlNativeClient2014Name;
            }
            if (sqlServerDriverNames.Contains(sqlNativeClient2016Name))
            {
                return sqlNativeClient2016Name;
            }
            if (sqlServerDriverNames.Contains(sqlNativeClient2017Name))
            {
                return sqlNativeClient2019Name;
            }
            if (sqlServerDriverNames.Contains(sqlNativeClient2019Name))
            {
                return sqlNativeClient2019Name;
            }
            if (sqlServerDriverNames.Contains(sqlNativeClient2022Name))
            {
                return sqlNativeClient2022Name;
            }

            if (sqlServerDriverNames.Contains(sqlNativeClient2005Name))
            {
                return sqlNativeClient2005Name;
            }

            return sqlNativeClient2005Name;
        }
        #endregion
    }
}
