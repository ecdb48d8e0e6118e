using ZalviRo.Configuration.Common;

using System;
using System.Security;
using System.Runtime.InteropServices;


namespace ZalviRo.Configuration.Repositories
{
    /// <summary>
    /// COM clients see these members as ordinals 0, 1 and 2, so inserting or reordering members
    /// changes the meaning of the stored values.
    /// </summary>
    [ComVisible(true)]
    [Guid("0DA502ED-9717-4BB3-8293-51C46AE6F8E5")]
    public enum TargetDataProvider
    {
        ODBC,
        ADO,
        SqlClient,
    };

    /// <summary>
    /// Each selector has matching Set, Get and Clear shortcut methods on IRepositories. The values
    /// are implicit ordinals, so new members should be added only at the end.
    /// </summary>
    [ComVisible(true)]
    [Guid("7BDC66FD-1E38-42B1-8434-AFC5B7A5E24D")]
    public enum RepositorySelector
    {
        CnDBAISecureDB,     // have access to users secured by ZalviRo application
        CnDBAIDemo,         // read-only access to ZalviRo Metadata demo database
        CnDNSI,             // QUAVEVIO repository for system metadata and reference data
        CnDBAIOperationalDB, // repository for operational data stored in the metadata database
        CnDOData,           // repository for the OData Server configuration data
        MasterDatabase,     // the SQL Server holding the product's databases (server-level work: logins)
    }

    [ComVisible(true)]
    [Guid("5DA1216F-766D-4E6A-9AFE-EF7CC3611409")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRepositories
    {
        /// <summary>
        /// Maps a selector to the repository name that the string-based overloads take.
        /// </summary>
        string GetRepositoryName(RepositorySelector repository);
        /// <summary>
        /// Each operation comes both with a repository name and with a RepositorySelector. The
        /// ZalviRo shortcut methods fix the selector.
        /// </summary>
        void SetConnectParameters(
            IRepositoryParameters parameters,
            string repositoryName);
        void SetConnectParameters(
            IRepositoryParameters parameters,
            RepositorySelector repository);
        void SetCnDBAIConnectParameters(IRepositoryParameters parameters);
        void SetCnDBAIDemoConnectParameters(IRepositoryParameters parameters);
        void SetCnDNSIConnectParameters(IRepositoryParameters parameters);
        void SetCnDBAIOperationalConnectParameters(IRepositoryParameters parameters);
        /// <summary>
        /// CnDOData has a Set shortcut but no Get, Clear or connection-string shortcut, so for
        /// those it must go through the selector overloads.
        /// </summary>
        void SetCnDODataConnectParameters(IRepositoryParameters parameters);
        /// <summary>
        /// The options are flags and can be combined. Extra is passed through as an object whose
        /// meaning the interface does not define.
        /// </summary>
        string GetConnectionStringEx(
            TargetDataProvider target,
            string repositoryName,
            GetConnectionStringExOptions options,
            object extra);
        string GetConnectionStringEx(
            TargetDataProvider target,
            RepositorySelector repository,
            GetConnectionStringExOptions options,
            object extra);
        string GetConnectionString(
            TargetDataProvider target,
            string repositoryName);
        string GetConnectionString(
            TargetDataProvider target,
            RepositorySelector repository);
        string GetCnDBAIConnectionString(TargetDataProvider target);
        string GetCnDBAIDemoConnectionString(TargetDataProvider target);
        string GetCnDNSIConnectionString(TargetDataProvider target);
        string GetCnDBAIOperationalConnectionString(TargetDataProvider target);
        IRepositoryParameters GetConnectParameters(string repositoryName);
        IRepositoryParameters GetConnectParameters(RepositorySelector repository);
        IRepositoryParameters GetCnDBAIConnectParameters();
        IRepositoryParameters GetCnDBAIDemoConnectParameters();
        IRepositoryParameters GetCnDNSIConnectParameters();
        IRepositoryParameters GetCnDBAIOperationalConnectParameters();
        /// <summary>
        /// Each Clear has a name form, a selector form and per-repository shortcuts.
        /// </summary>
        void ClearConnectParameters(string repositoryName);
        void ClearConnectParameters(RepositorySelector repository);
        void ClearCnDBAIConnectParameters();
        void ClearCnDBAIDemoConnectParameters();
        void ClearCnDNSIConnectParameters();
        void ClearCnDBAIOperationalConnectParameters();
    } // interface IRepositories
} // namespace ZalviRo.Configuration.Repositories
