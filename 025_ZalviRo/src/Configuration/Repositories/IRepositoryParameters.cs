using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.Configuration.Repositories
{
    /// <summary>
    /// These values are set explicitly, so they can be stored or sent over COM as integers.
    /// </summary>
    [ComVisible(true)]
    [Guid("E6CE5395-4EC1-450F-8DB1-4D19576BC533")]
    public enum AuthenticationMode
    {
        Anonymous = 0,
        Login = 1,
        SSPI_Negotiate = 2,
        SSPI_Kerberos = 3
    } // enum AuthenticationMode

    /// <summary>
    /// Database access mode
    /// </summary>
    [ComVisible(true)]
    [Guid("5AF3A535-FA3B-40C7-8ADE-6F0C03782887")]
    public enum DatabaseAccess
    {
        /// <summary>
        /// ReadWrite is 0, so it is the default value of an uninitialized field.
        /// </summary>
        ReadWrite = 0,
        Read = 1,
        Write = 2,
    } // enum DatabaseAccess

    /// <summary>
    /// Database engines
    /// </summary>
    [ComVisible(true)]
    [Guid("05E45009-C0FD-4EC7-B479-FD3C9091F068")]
    public enum DatabaseType
    {
        /// <summary>
        /// Access is 0, so it is the default value of an uninitialized field.
        /// </summary>
        Access = 0,
        SQLServer = 1,
    }

    [ComVisible(true)]
    [Guid("444A8170-9FB6-4331-901A-6256379B7F4E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRepositoryParameters
    {
        /// <summary>
        /// The password can only be set as a property. Reading it back goes through GetPassword or
        /// SecurePassword.
        /// </summary>
        DatabaseType DatabaseType { get; set; }
        string OdbcDriverVersion { get; set; }

        // The server string contains only the server name
        // The server instance (for SqlServer) should be stored separately
        string Server { get; set; }

        // SQL Server server instance name
        // e.g. MyServer\BigGamble
        string Instance { get; set; }

        // The database catalog
        string Database { get; set; }

        // Authentication mode
        AuthenticationMode AuthenticationMode { get; set; }

        /// <summary>
        /// ServerSPN, if  AuthenticationMode is set to SSPI_Kerberos.  This property will be checked for a 
        /// value on connection and will be appended to the connection string.
        /// </summary>
        string ServerSPN { get; set; }

        /// <summary>
        /// The UID (user id)
        /// </summary>
        string UserID { get; set; }

        /// <summary>
        /// The PWD (password).
        /// We make it write-only because we do not want to push password around in the open
        /// </summary>
        string Password { set; }

        /// <summary>
        /// Alternate getter and setter, to avoid problems with MarshalAs
        /// </summary>
        /// <param name="s">The string</param>
        string GetPassword();
        /// <summary>
        /// The ref overload returns the password through a parameter for COM clients.
        /// </summary>
        void GetPassword(ref string s);

        /// <summary>
        /// The password. Securely stored password that can be transported without showing it
        /// as clear text
        /// </summary>
        System.Security.SecureString SecurePassword { get; set; }

        /// <summary>
        /// Database is read-only?
        /// Include ReadOnly=1 or no
        /// </summary>
        DatabaseAccess DatabaseAccess { get; set; }

        /// <summary>
        /// TCP Port to use instead of default
        /// </summary>
        UInt16 TCPPort { get; set; }

        /// <summary>
        /// Optional server version to use.
        /// With SQL Server ANY may be specified
        /// </summary>
        string ServerVersion { get; set; }

        /// <summary>
        /// An untyped slot with no meaning defined here.
        /// </summary>
        object Extra { get; set; }

        /// <summary>
        /// Declared again so that COM clients can call it through the interface.
        /// </summary>
        string ToString();
        /// <summary>
        /// Returns a SecureString, unlike the string overloads on IRepositories.
        /// </summary>
        SecureString GetConnectionString(TargetDataProvider targetDataProvider);
        SecureString GetConnectionStringEx(
            TargetDataProvider targetDataProvider,
            GetConnectionStringExOptions options,
            object extra);

    } // interface IRepositoryParameters
} // namespace ZalviRo.Configuration.Repositories
