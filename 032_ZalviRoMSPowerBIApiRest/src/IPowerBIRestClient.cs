/*
 * Declares the COM-visible client surface: connection settings, credentials, and operations on
 * datasets, tables, groups and rows, each taking an optional groupId that defaults to null.
 * IPowerBIRestClient2 extends it with an authorization object, a tenant id, the current user,
 * reports, PBIX upload and dataset refresh.
 */
using System;
using System.Data;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    [ComVisible(true)]
    [Guid("226EAC74-8B33-4B72-9D84-31BF113902F0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPowerBIRestClient : IDisposable
    {
        string Proxy { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        string RedirectUri { get; set; }
        /// <summary>
        /// Supplies the user name and SecureString password; it is disposable, so ownership matters
        /// when the client is disposed.
        /// </summary>
        ICredentialsProvider CredentialsProvider { get; set; }

        IPBIDataset[] GetDatasets(string groupId = null);
        IPBITable[] GetTables(string datasetId, string groupId = null);
        IPBIGroup[] GetGroups();
        /// <summary>
        /// Two overloads create a dataset, one from an XML schema string and one from an ADO.NET
        /// DataSet, and both report the outcome as a bool.
        /// </summary>
        bool CreateDataset(string xmlSchema, string groupId = null);
        bool CreateDataset(DataSet ds, string groupId = null);
        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/mt203561.aspx
        /// </summary>
        void AddRows(string datasetId, string tableName, IDataReader reader, string groupId = null);
        void AddRows(string datasetId, DataTable dt, string groupId = null);
        /// <summary>
        /// The out parameter hands back the HttpWebRequest built for the upload, as its name says,
        /// for the caller to use with GetResponseAsync.
        /// </summary>
        Task AddRowsAsync(out HttpWebRequest requestForGetResponseAsync, 
            string datasetId, string tableName, IDataReader reader, string groupId = null);
        Task AddRowsAsync(out HttpWebRequest requestForGetResponseAsync, 
            string datasetId, DataTable dt, string groupId = null);





        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/mt243843.aspx
        /// https://msdn.microsoft.com/en-us/library/mt203562.aspx
        /// </summary>
        void DeleteRows(string datasetId, string tableName, string groupId = null);

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/mt203565.aspx
        /// </summary>
        void UpdateTableSchema(string datasetId, DataTable dt, string groupId = null);
    }

    /// <summary>
    /// Inherits every member of IPowerBIRestClient; IDisposable is listed again without adding
    /// anything.
    /// </summary>
    [ComVisible(true)]
    [Guid("9EDE659D-800D-45E1-9BFB-B42627E3C925")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPowerBIRestClient2 : IPowerBIRestClient, IDisposable
    {
        /// <summary>
        /// Typed as object, so any value can be assigned through COM.
        /// </summary>
        object Authorization { get; set; }
        string TenantId { get; set; }

        string Me();

        IPBIReport[] GetReports(string groupId = null);

        /// <summary>
        /// nameConfict defaults to "CreateOrOverwrite"; the result is a string.
        /// </summary>
        string UploadPBIX(
            string pbixFilePath,
            string importName,
            string nameConfict = "CreateOrOverwrite",
            string groupId = null
        );

        /// <summary>
        /// Finds one report by name, optionally within a group.
        /// </summary>
        IPBIReport LookupReport(
            string reportName,
            string groupId = null
        );


        /// <summary>
        /// Returns a string.
        /// </summary>
        string RefreshDataset(string datasetId, string groupId = null);
    }
}
