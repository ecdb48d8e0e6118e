using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalviRo.Core.Strings;
using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    /// <summary>
    /// Client of the Power BI REST service (v1.0/myorg). Each call signs in first when no
    /// Authorization (access token, text or SecureString) is held yet, with the CredentialsProvider: user name and
    /// password, or a refresh token. A call given a groupId works in that group (workspace).
    /// Failed calls throw the WebException, as a PBIWebException when the answer holds error text.
    /// </summary>
    [ComVisible(true)]
    [Guid("8C2A6D8D-AB0A-41F6-8D0C-E491E1C21DC1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IPowerBIRestClient2))]
    public class PowerBIRestClient : IPowerBIRestClient2
    {
        /// <summary>
        /// Base URL of the REST service; the appSettings key PowerBIApiUrl replaces it.
        /// </summary>
        public static string ApiUrl = global::System.Configuration.ConfigurationManager.AppSettings["PowerBIApiUrl"]
            ?? "https://api.powerbi.com/v1.0/myorg/";

        /// <summary>
        /// Base URL of the sign-in service, followed by the tenant id and the token path; the
        /// appSettings key PowerBIAuthorityUrl replaces it.
        /// </summary>
        public static string AuthorityUrl = global::System.Configuration.ConfigurationManager.AppSettings["PowerBIAuthorityUrl"]
            ?? "https://login.microsoftonline.com/";

        public const string Scopes = "https://analysis.windows.net/powerbi/api/.default offline_access";

        /// <summary>
        /// Used by every client whose Proxy is empty.
        /// </summary>
        public static IWebProxy DefaultWebProxy { get; set; }

        public PowerBIRestClient()
        {
        }

        public PowerBIRestClient(string tenantId)
        {
            TenantId = tenantId;
        }

        #region Properties

        public string Proxy { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string RedirectUri { get; set; }
        public ICredentialsProvider CredentialsProvider { get; set; }

        /// <summary>
        /// The access token sent as the bearer of each call.
        /// </summary>
        public object Authorization { get; set; }
        public string TenantId { get; set; }

        public string AccessToken
        {
            get { return Authorization as string; }
            set { Authorization = value; }
        }

        #endregion

        #region Catalog

        public IPBIDataset[] GetDatasets(string groupId = null)
        {
            return JsonConvert.DeserializeObject<ValueList<PBIDataset>>(Send("GET", "datasets", groupId)).value
                .Cast<IPBIDataset>().ToArray();
        }

        public IPBITable[] GetTables(string datasetId, string groupId = null)
        {
            return PBITables.FromJson(Send("GET", "datasets/" + datasetId + "/tables", groupId)).value
                .Cast<IPBITable>().ToArray();
        }

        public IPBIGroup[] GetGroups()
        {
            return JsonConvert.DeserializeObject<ValueList<PBIGroup>>(Send("GET", "groups", null)).value
                .Cast<IPBIGroup>().ToArray();
        }

        public IPBIReport[] GetReports(string groupId = null)
        {
            return JsonConvert.DeserializeObject<ValueList<PBIReport>>(Send("GET", "reports", groupId)).value
                .ToIPBIReportArray();
        }

        public IPBIReport LookupReport(string reportName, string groupId = null)
        {
            return GetReports(groupId).FirstOrDefault(r => r.Name == reportName);
        }

        public string Me()
        {
            return Send("GET", string.Empty, null);
        }

        #endregion

        #region Datasets and rows

        public bool CreateDataset(string xmlSchema, string groupId = null)
        {
            using (var ds = new DataSet())
            {
                ds.ReadXmlSchema(new StringReader(xmlSchema));
                return CreateDataset(ds, groupId);
            }
        }

        public bool CreateDataset(DataSet ds, string groupId = null)
        {
            Send("POST", "datasets", groupId, Dataset.FromDataSet(ds).ToJson());
            return true;
        }

        public void AddRows(string datasetId, string tableName, IDataReader reader, string groupId = null)
        {
            using (var rows = new RowsProviderWithDataReader(reader, false))
                Send("POST", RowsPath(datasetId, tableName), groupId, RowsToJson(rows));
        }

        public void AddRows(string datasetId, DataTable dt, string groupId = null)
        {
            using (var rows = new RowsProviderWithDataTable(dt))
                Send("POST", RowsPath(datasetId, dt.TableName), groupId, RowsToJson(rows));
        }

        public Task AddRowsAsync(out HttpWebRequest requestForGetResponseAsync,
            string datasetId, string tableName, IDataReader reader, string groupId = null)
        {
            using (var rows = new RowsProviderWithDataReader(reader, false))
                return SendBodyAsync(requestForGetResponseAsync = CreateRequest("POST", RowsPath(datasetId, tableName), groupId),
                    RowsToJson(rows));
        }

        public Task AddRowsAsync(out HttpWebRequest requestForGetResponseAsync,
            string datasetId, DataTable dt, string groupId = null)
        {
            using (var rows = new RowsProviderWithDataTable(dt))
                return SendBodyAsync(requestForGetResponseAsync = CreateRequest("POST", RowsPath(datasetId, dt.TableName), groupId),
                    RowsToJson(rows));
        }

        public void DeleteRows(string datasetId, string tableName, string groupId = null)
        {
            Send("DELETE", RowsPath(datasetId, tableName), groupId);
        }

        public void UpdateTableSchema(string datasetId, DataTable dt, string groupId = null)
        {
            Send("PUT", "datasets/" + datasetId + "/tables/" + Uri.EscapeDataString(dt.TableName), groupId,
                Table.FromDataTable(dt).ToJson());
        }

        /// <summary>
        /// Asks the service to refresh the dataset; returns the RequestId it answers with.
        /// </summary>
        public string RefreshDataset(string datasetId, string groupId = null)
        {
            WebHeaderCollection headers;
            Send("POST", "datasets/" + datasetId + "/refreshes", groupId,
                Encoding.UTF8.GetBytes(new DatasetRefreshParameters { NotifyOption = DatasetRefreshNotifyOption.NoNotification }.ToJson()),
                "application/json", out headers);
            return headers["RequestId"];
        }

        /// <summary>
        /// Imports a .pbix file as a report and its dataset named importName; returns the import id.
        /// </summary>
        public string UploadPBIX(string pbixFilePath, string importName, string nameConfict = "CreateOrOverwrite", string groupId = null)
        {
            var boundary = "----" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            var head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\""
                + Path.GetFileName(pbixFilePath) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            var tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(head, 0, head.Length);
            var file = File.ReadAllBytes(pbixFilePath);
            body.Write(file, 0, file.Length);
            body.Write(tail, 0, tail.Length);

            WebHeaderCollection headers;
            var answer = Send("POST", "imports?datasetDisplayName=" + Uri.EscapeDataString(importName)
                + "&nameConflict=" + Uri.EscapeDataString(nameConfict), groupId,
                body.ToArray(), "multipart/form-data; boundary=" + boundary, out headers);
            return (string)JObject.Parse(answer)["id"];
        }

        #endregion

        #region Requests

        private class ValueList<T>
        {
            public T[] value { get; set; }
        }

        private static string RowsPath(string datasetId, string tableName)
        {
            return "datasets/" + datasetId + "/tables/" + Uri.EscapeDataString(tableName) + "/rows";
        }

        /// <summary>
        /// {"rows":[{"column":value,...},...]}; DBNull values are sent as null.
        /// </summary>
        private static string RowsToJson(IRowsProvider rows)
        {
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw))
            {
                w.WriteStartObject();
                w.WritePropertyName("rows");
                w.WriteStartArray();
                foreach (var values in rows.AsEnumerable())
                {
                    w.WriteStartObject();
                    for (int i = 0; i < rows.Columns.Length; i++)
                    {
                        w.WritePropertyName(rows.Columns[i].Name);
                        w.WriteValue(values[i] is DBNull ? null : values[i]);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndArray();
                w.WriteEndObject();
            }
            return sw.ToString();
        }

        private IWebProxy GetProxy()
        {
            return string.IsNullOrWhiteSpace(Proxy) ? DefaultWebProxy : new WebProxy(Proxy);
        }

        private HttpWebRequest CreateRequest(string method, string path, string groupId)
        {
            SignInIfNeeded();
            var url = ApiUrl.TrimEnd('/') + "/" + (groupId == null ? string.Empty : "groups/" + groupId + "/") + path;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            var proxy = GetProxy();
            if (proxy != null)
                request.Proxy = proxy;
            if (Authorization != null)
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + (Authorization is SecureString ? ((SecureString)Authorization).ToNonSecureString() : Authorization);
            return request;
        }

        private static async Task SendBodyAsync(HttpWebRequest request, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            request.ContentType = "application/json";
            request.ContentLength = bytes.Length;
            using (var stream = await request.GetRequestStreamAsync())
                await stream.WriteAsync(bytes, 0, bytes.Length);
        }

        private string Send(string method, string path, string groupId, string json = null)
        {
            WebHeaderCollection headers;
            return Send(method, path, groupId, json == null ? null : Encoding.UTF8.GetBytes(json), "application/json", out headers);
        }

        private string Send(string method, string path, string groupId, byte[] body, string contentType, out WebHeaderCollection headers)
        {
            return Call(() => CreateRequest(method, path, groupId), body, contentType, out headers);
        }

        private static string Call(Func<HttpWebRequest> create, byte[] body, string contentType, out WebHeaderCollection headers)
        {
            try
            {
                var request = create();
                if (body != null)
                {
                    request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                else if (request.Method != "GET")
                    request.ContentLength = 0;

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    headers = response.Headers;
                    return reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                throw PBIWebException.CheckException(ex);
            }
        }

        /// <summary>
        /// Gets an access token from the sign-in service for the tenant, by refresh token when the
        /// CredentialsProvider holds one, else by user name and password. The new refresh token,
        /// if any, replaces the old one.
        /// </summary>
        private void SignInIfNeeded()
        {
            if (Authorization != null || CredentialsProvider == null)
                return;

            var refreshTokenProvider = CredentialsProvider as IRefreshTokenProvider;
            var form = new StringBuilder();
            form.Append("client_id=").Append(Uri.EscapeDataString(ClientId ?? string.Empty));
            form.Append("&scope=").Append(Uri.EscapeDataString(Scopes));
            if (!string.IsNullOrEmpty(ClientSecret))
                form.Append("&client_secret=").Append(Uri.EscapeDataString(ClientSecret));
            string secret = null;
            byte[] body;
            try
            {
                if (refreshTokenProvider != null)
                {
                    secret = refreshTokenProvider.RefreshToken.ToNonSecureString();
                    form.Append("&grant_type=refresh_token&refresh_token=").Append(Uri.EscapeDataString(secret));
                }
                else
                {
                    secret = CredentialsProvider.Password == null ? string.Empty : CredentialsProvider.Password.ToNonSecureString();
                    form.Append("&grant_type=password&username=").Append(Uri.EscapeDataString(CredentialsProvider.UserName ?? string.Empty));
                    form.Append("&password=").Append(Uri.EscapeDataString(secret));
                }
                body = Encoding.UTF8.GetBytes(form.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(secret))
                    secret.Wipe();
                form.Clear();
            }

            var url = AuthorityUrl.TrimEnd('/') + "/" + (string.IsNullOrWhiteSpace(TenantId) ? "common" : TenantId) + "/oauth2/v2.0/token";
            WebHeaderCollection headers;
            var answer = JObject.Parse(Call(() =>
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                var proxy = GetProxy();
                if (proxy != null)
                    request.Proxy = proxy;
                return request;
            }, body, "application/x-www-form-urlencoded", out headers));

            Authorization = (string)answer["access_token"];
            var newRefreshToken = (string)answer["refresh_token"];
            if (refreshTokenProvider != null && newRefreshToken != null)
                refreshTokenProvider.SetRefreshToken(newRefreshToken);
        }

        #endregion

        public void Dispose()
        {
            Authorization = null;
        }
    }
}
