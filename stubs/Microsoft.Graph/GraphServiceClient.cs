// Stand-in for the Microsoft Graph client library at the 1.x API that the OneDrive client (113)
// calls (GraphServiceClient with a DelegateAuthenticationProvider, me, me/drive items, children,
// item by path, upload sessions with ChunkedUploadProvider, delete). The served Microsoft.Graph
// 4.54.0 restores but no longer has these members (ChunkedUploadProvider is gone), so the called
// members are written here over HttpClient and do the Graph v1.0 REST calls. Address: the
// appSettings key "GraphApiUrl" (e.g. http://127.0.0.1:port/v1.0 of stubs/CloudStorageService)
// or the static GraphServiceClient.ApiUrl; default Microsoft's own.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public interface IHttpProvider { }

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly Func<HttpRequestMessage, Task> _authenticate;
        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticate) { _authenticate = authenticate; }
        public Task AuthenticateRequestAsync(HttpRequestMessage request) => _authenticate(request);
    }

    public class Error
    {
        [JsonProperty("code")] public string Code { get; set; }
        [JsonProperty("message")] public string Message { get; set; }
    }

    public class ServiceException : Exception
    {
        public ServiceException(Error error) : base(error == null ? "Graph call failed" : error.Code + ": " + error.Message) { Error = error; }
        public Error Error { get; private set; }
    }

    public class GraphServiceClient
    {
        /// <summary>The Graph root (…/v1.0); null reads the appSettings key "GraphApiUrl".</summary>
        public static string ApiUrl { get; set; }

        private static readonly HttpClient Http = new HttpClient();
        private readonly IAuthenticationProvider _auth;

        public GraphServiceClient(IAuthenticationProvider authenticationProvider, IHttpProvider httpProvider = null)
        {
            _auth = authenticationProvider;
            BaseUrl = (ApiUrl ?? ConfigurationManager.AppSettings["GraphApiUrl"] ?? "https://graph.microsoft.com/v1.0").TrimEnd('/');
        }

        public string BaseUrl { get; private set; }

        public UserRequestBuilder Me => new UserRequestBuilder(this, BaseUrl + "/me");

        /// <summary>Sends a request (signed by the authentication provider unless unsigned) and reads its JSON answer; errors become ServiceException.</summary>
        internal async Task<JObject> SendAsync(HttpMethod method, string url, HttpContent content = null, bool sign = true)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            if (sign && _auth != null)
                await _auth.AuthenticateRequestAsync(request);
            using (var response = await Http.SendAsync(request))
            {
                var text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync();
                var json = string.IsNullOrWhiteSpace(text) ? null : JObject.Parse(text);
                if (!response.IsSuccessStatusCode)
                    throw new ServiceException(json?["error"]?.ToObject<Error>() ?? new Error { Code = response.StatusCode.ToString(), Message = text });
                return json;
            }
        }
    }

    public class UserRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal UserRequestBuilder(GraphServiceClient client, string url) { _client = client; _url = url; }
        public DriveRequestBuilder Drive => new DriveRequestBuilder(_client, _url + "/drive");
        public UserRequest Request() => new UserRequest(_client, _url);
    }

    public class UserRequest
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal UserRequest(GraphServiceClient client, string url) { _client = client; _url = url; }
        public async Task<User> GetAsync() => (await _client.SendAsync(HttpMethod.Get, _url)).ToObject<User>();
    }

    public class DriveRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveRequestBuilder(GraphServiceClient client, string url) { _client = client; _url = url; }
        public DriveItemRequestBuilder Root => new DriveItemRequestBuilder(_client, _url + "/root");
        public DriveItemsCollectionRequestBuilder Items => new DriveItemsCollectionRequestBuilder(_client, _url + "/items");
    }

    public class DriveItemsCollectionRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveItemsCollectionRequestBuilder(GraphServiceClient client, string url) { _client = client; _url = url; }
        public DriveItemRequestBuilder this[string id] => new DriveItemRequestBuilder(_client, _url + "/" + Uri.EscapeDataString(id));
    }

    public class DriveItemRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveItemRequestBuilder(GraphServiceClient client, string url) { _client = client; _url = url; }

        /// <summary>The item at a path below this one (…/{item}:/{path}:).</summary>
        public DriveItemRequestBuilder ItemWithPath(string path) =>
            new DriveItemRequestBuilder(_client, _url + ":/" + string.Join("/", path.Split('/').Select(Uri.EscapeDataString)) + ":");

        public DriveItemChildrenCollectionRequestBuilder Children => new DriveItemChildrenCollectionRequestBuilder(_client, _url + "/children");
        public DriveItemCreateUploadSessionRequestBuilder CreateUploadSession() => new DriveItemCreateUploadSessionRequestBuilder(_client, _url + "/createUploadSession");
        public DriveItemRequest Request() => new DriveItemRequest(_client, _url);
    }

    public class DriveItemRequest
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveItemRequest(GraphServiceClient client, string url) { _client = client; _url = url; }
        public async Task<DriveItem> GetAsync() => (await _client.SendAsync(HttpMethod.Get, _url)).ToObject<DriveItem>();
        public Task DeleteAsync() => _client.SendAsync(HttpMethod.Delete, _url);
    }

    public class DriveItemChildrenCollectionRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveItemChildrenCollectionRequestBuilder(GraphServiceClient client, string url) { _client = client; _url = url; }
        public DriveItemChildrenCollectionRequest Request() => new DriveItemChildrenCollectionRequest(_client, _url);
    }

    public class DriveItemChildrenCollectionRequest
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveItemChildrenCollectionRequest(GraphServiceClient client, string url) { _client = client; _url = url; }

        /// <summary>All the children, following @odata.nextLink.</summary>
        public async Task<IDriveItemChildrenCollectionPage> GetAsync()
        {
            var page = new DriveItemChildrenCollectionPage();
            for (var url = _url; url != null;)
            {
                var json = await _client.SendAsync(HttpMethod.Get, url);
                page.AddRange(json["value"].ToObject<List<DriveItem>>());
                url = (string)json["@odata.nextLink"];
            }
            return page;
        }
    }

    public interface IDriveItemChildrenCollectionPage : IList<DriveItem> { }

    public interface IDriveSharedWithMeCollectionPage : IList<DriveItem> { }

    public class DriveItemChildrenCollectionPage : List<DriveItem>, IDriveItemChildrenCollectionPage { }

    public class DriveItemCreateUploadSessionRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveItemCreateUploadSessionRequestBuilder(GraphServiceClient client, string url) { _client = client; _url = url; }
        public DriveItemCreateUploadSessionRequest Request() => new DriveItemCreateUploadSessionRequest(_client, _url);
    }

    public class DriveItemCreateUploadSessionRequest
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        internal DriveItemCreateUploadSessionRequest(GraphServiceClient client, string url) { _client = client; _url = url; }
        public async Task<UploadSession> PostAsync() =>
            (await _client.SendAsync(HttpMethod.Post, _url, new StringContent("{}", Encoding.UTF8, "application/json"))).ToObject<UploadSession>();
    }

    public class UploadChunkRequest
    {
        public long RangeBegin { get; set; }
        public long RangeEnd { get; set; }
        public long TotalSessionLength { get; set; }
        public int RangeLength => (int)(RangeEnd - RangeBegin + 1);
    }

    public class UploadChunkResult
    {
        public bool UploadSucceeded => ItemResponse != null;
        public DriveItem ItemResponse { get; set; }
        public UploadSession UploadSession { get; set; }
    }

    /// <summary>Sends a stream to an upload session in chunks (Content-Range), unsigned as the session address is the grant.</summary>
    public class ChunkedUploadProvider
    {
        private readonly UploadSession _session;
        private readonly GraphServiceClient _client;
        private readonly Stream _stream;
        private readonly int _maxChunkSize;

        public ChunkedUploadProvider(UploadSession session, GraphServiceClient client, Stream uploadStream, int maxChunkSize = 5 * 1024 * 1024)
        {
            if (maxChunkSize % (320 * 1024) != 0)
                throw new ArgumentException("The chunk size must be a multiple of 320 KiB", nameof(maxChunkSize));
            _session = session;
            _client = client;
            _stream = uploadStream;
            _maxChunkSize = maxChunkSize;
        }

        public IEnumerable<UploadChunkRequest> GetUploadChunkRequests()
        {
            var total = _stream.Length;
            for (long begin = 0; begin < total; begin += _maxChunkSize)
                yield return new UploadChunkRequest { RangeBegin = begin, RangeEnd = Math.Min(begin + _maxChunkSize, total) - 1, TotalSessionLength = total };
        }

        public async Task<UploadChunkResult> GetChunkRequestResponseAsync(UploadChunkRequest request, byte[] readBuffer, ICollection<Exception> exceptionTrackingList)
        {
            try
            {
                _stream.Seek(request.RangeBegin, SeekOrigin.Begin);
                int read = 0;
                while (read < request.RangeLength)
                {
                    var n = await _stream.ReadAsync(readBuffer, read, request.RangeLength - read);
                    if (n == 0) break;
                    read += n;
                }
                var content = new ByteArrayContent(readBuffer, 0, read);
                content.Headers.ContentRange = new ContentRangeHeaderValue(request.RangeBegin, request.RangeEnd, request.TotalSessionLength);
                var json = await _client.SendAsync(HttpMethod.Put, _session.UploadUrl, content, sign: false);
                return json != null && json["id"] != null
                    ? new UploadChunkResult { ItemResponse = json.ToObject<DriveItem>() }
                    : new UploadChunkResult { UploadSession = json?.ToObject<UploadSession>() };
            }
            catch (ServiceException ex)
            {
                exceptionTrackingList.Add(ex);
                return new UploadChunkResult();
            }
        }
    }

    public class User
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("userPrincipalName")] public string UserPrincipalName { get; set; }
        [JsonProperty("mail")] public string Mail { get; set; }
    }

    public class UploadSession
    {
        [JsonProperty("uploadUrl")] public string UploadUrl { get; set; }
        [JsonProperty("expirationDateTime")] public DateTimeOffset? ExpirationDateTime { get; set; }
        [JsonProperty("nextExpectedRanges")] public IEnumerable<string> NextExpectedRanges { get; set; }
    }

    public class FileFacet
    {
        [JsonProperty("mimeType")] public string MimeType { get; set; }
    }

    public class Folder
    {
        [JsonProperty("childCount")] public int? ChildCount { get; set; }
    }

    public class Package
    {
        [JsonProperty("type")] public string Type { get; set; }
    }

    public class BaseItem
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("size")] public long? Size { get; set; }
        [JsonProperty("file")] public FileFacet File { get; set; }
        [JsonProperty("folder")] public Folder Folder { get; set; }
        [JsonProperty("package")] public Package Package { get; set; }
        [JsonProperty("createdDateTime")] public DateTimeOffset? CreatedDateTime { get; set; }
        [JsonProperty("lastModifiedDateTime")] public DateTimeOffset? LastModifiedDateTime { get; set; }
    }

    public class RemoteItem : BaseItem { }

    public class DriveItem : BaseItem
    {
        [JsonProperty("remoteItem")] public RemoteItem RemoteItem { get; set; }
    }
}
