// Stand-in for the Dropbox .NET SDK (package Dropbox.Api, not served here): only the members the
// Dropbox client (011) calls, doing the real Dropbox API v2 calls over HTTP: RPC routes on
// DropboxApiUrl (appSettings DropboxApiUrl, default the Dropbox API host) with a JSON body, content
// routes on DropboxContentUrl with their argument in the Dropbox-API-Arg header; a bearer token on
// each. An error answer throws ApiException with the service's error_summary.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Dropbox.Api
{
    public class DropboxClientConfig
    {
        public DropboxClientConfig(string userAgent)
        {
            UserAgent = userAgent;
        }

        public string UserAgent { get; set; }
        public HttpClient HttpClient { get; set; }
    }

    public class ApiException : Exception
    {
        public ApiException(string errorSummary) : base(errorSummary)
        {
            ErrorSummary = errorSummary;
        }

        public string ErrorSummary { get; }
    }

    public class DropboxClient : IDisposable
    {
        /// <summary>Where the RPC and content routes go (appSettings DropboxApiUrl / DropboxContentUrl).</summary>
        public static string ApiUrl = ConfigurationManager.AppSettings["DropboxApiUrl"] ?? "https://api.dropboxapi.com/";
        public static string ContentUrl = ConfigurationManager.AppSettings["DropboxContentUrl"] ?? ConfigurationManager.AppSettings["DropboxApiUrl"] ?? "https://content.dropboxapi.com/";

        private readonly HttpClient _http;

        public DropboxClient(string oauth2AccessToken, DropboxClientConfig config = null)
        {
            _http = config?.HttpClient ?? new HttpClient();
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", oauth2AccessToken);
            if (config?.UserAgent != null)
                _http.DefaultRequestHeaders.UserAgent.ParseAdd(config.UserAgent.Replace(' ', '-'));
            Users = new Users.UsersUserRoutes(this);
            Files = new Files.FilesUserRoutes(this);
        }

        public Users.UsersUserRoutes Users { get; }
        public Files.FilesUserRoutes Files { get; }

        internal async Task<JObject> Rpc(string route, JObject arg)
        {
            var content = arg == null ? new StringContent(string.Empty) : new StringContent(arg.ToString(), Encoding.UTF8, "application/json");
            if (arg == null)
                content.Headers.ContentType = null;
            return await Read(await _http.PostAsync(ApiUrl + "2/" + route, content));
        }

        internal async Task<JObject> Content(string route, JObject arg, Stream body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, ContentUrl + "2/" + route) { Content = new StreamContent(body) };
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            request.Headers.Add("Dropbox-API-Arg", arg.ToString(Newtonsoft.Json.Formatting.None));
            return await Read(await _http.SendAsync(request));
        }

        private static async Task<JObject> Read(HttpResponseMessage response)
        {
            var text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                string summary;
                try { summary = (string)JObject.Parse(text)["error_summary"]; }
                catch (Exception) { summary = null; }
                throw new ApiException(summary ?? ((int)response.StatusCode + " " + text));
            }
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        public void Dispose()
        {
            _http.Dispose();
        }
    }
}

namespace Dropbox.Api.Users
{
    public class Account
    {
        public string AccountId { get; set; }
        public string Email { get; set; }
    }

    public class FullAccount : Account
    {
    }

    public class UsersUserRoutes
    {
        private readonly DropboxClient _client;

        internal UsersUserRoutes(DropboxClient client)
        {
            _client = client;
        }

        public async Task<FullAccount> GetCurrentAccountAsync()
        {
            var json = await _client.Rpc("users/get_current_account", null);
            return new FullAccount { AccountId = (string)json["account_id"], Email = (string)json["email"] };
        }
    }
}

namespace Dropbox.Api.Files
{
    public class Metadata
    {
        public string Name { get; set; }
        public string PathLower { get; set; }
        public string PathDisplay { get; set; }
        public bool IsFile => this is FileMetadata;
        public bool IsFolder => this is FolderMetadata;
        public FileMetadata AsFile => this as FileMetadata;
        public FolderMetadata AsFolder => this as FolderMetadata;

        internal static Metadata FromJson(JToken json)
        {
            Metadata metadata;
            switch ((string)json[".tag"])
            {
                case "file":
                    metadata = new FileMetadata { Id = (string)json["id"], Size = (ulong)json["size"] };
                    break;
                case "folder":
                    metadata = new FolderMetadata { Id = (string)json["id"] };
                    break;
                default:
                    metadata = new Metadata();
                    break;
            }
            metadata.Name = (string)json["name"];
            metadata.PathLower = (string)json["path_lower"];
            metadata.PathDisplay = (string)json["path_display"];
            return metadata;
        }
    }

    public class FileMetadata : Metadata
    {
        public string Id { get; set; }
        public ulong Size { get; set; }
    }

    public class FolderMetadata : Metadata
    {
        public string Id { get; set; }
    }

    public class ListFolderResult
    {
        public IList<Metadata> Entries { get; set; }
        public string Cursor { get; set; }
        public bool HasMore { get; set; }
    }

    public class UploadSessionStartResult
    {
        public string SessionId { get; set; }
    }

    public class UploadSessionCursor
    {
        public UploadSessionCursor(string sessionId, ulong offset)
        {
            SessionId = sessionId;
            Offset = offset;
        }

        public string SessionId { get; }
        public ulong Offset { get; }

        internal JObject ToJson() => new JObject { ["session_id"] = SessionId, ["offset"] = Offset };
    }

    public class WriteMode
    {
        internal virtual string Tag => "add";

        public class Add : WriteMode
        {
        }

        public class Overwrite : WriteMode
        {
            internal override string Tag => "overwrite";
        }
    }

    public class CommitInfo
    {
        public CommitInfo(string path, WriteMode mode = null)
        {
            Path = path;
            Mode = mode ?? new WriteMode.Add();
        }

        public string Path { get; }
        public WriteMode Mode { get; }
    }

    public class FilesUserRoutes
    {
        private readonly DropboxClient _client;

        internal FilesUserRoutes(DropboxClient client)
        {
            _client = client;
        }

        public async Task<ListFolderResult> ListFolderAsync(string path)
        {
            return ToList(await _client.Rpc("files/list_folder", new JObject { ["path"] = path }));
        }

        public async Task<ListFolderResult> ListFolderContinueAsync(string cursor)
        {
            return ToList(await _client.Rpc("files/list_folder/continue", new JObject { ["cursor"] = cursor }));
        }

        public async Task<UploadSessionStartResult> UploadSessionStartAsync(bool close = false, Stream body = null)
        {
            var json = await _client.Content("files/upload_session/start", new JObject { ["close"] = close }, body ?? new MemoryStream());
            return new UploadSessionStartResult { SessionId = (string)json["session_id"] };
        }

        public async Task UploadSessionAppendV2Async(UploadSessionCursor cursor, bool close = false, Stream body = null)
        {
            await _client.Content("files/upload_session/append_v2", new JObject { ["cursor"] = cursor.ToJson(), ["close"] = close }, body ?? new MemoryStream());
        }

        public async Task<FileMetadata> UploadSessionFinishAsync(UploadSessionCursor cursor, CommitInfo commit, Stream body = null)
        {
            var arg = new JObject { ["cursor"] = cursor.ToJson(), ["commit"] = new JObject { ["path"] = commit.Path, ["mode"] = commit.Mode.Tag } };
            return (FileMetadata)Metadata.FromJson(await _client.Content("files/upload_session/finish", arg, body ?? new MemoryStream()));
        }

        public async Task<Metadata> DeleteAsync(string path)
        {
            return Metadata.FromJson((await _client.Rpc("files/delete_v2", new JObject { ["path"] = path }))["metadata"]);
        }

        public async Task<FolderMetadata> CreateFolderAsync(string path, bool autorename = false)
        {
            return (FolderMetadata)Metadata.FromJson((await _client.Rpc("files/create_folder_v2", new JObject { ["path"] = path, ["autorename"] = autorename }))["metadata"]);
        }

        private static ListFolderResult ToList(JObject json)
        {
            var entries = new List<Metadata>();
            foreach (var entry in json["entries"])
                entries.Add(Metadata.FromJson(entry));
            return new ListFolderResult { Entries = entries, Cursor = (string)json["cursor"], HasMore = (bool?)json["has_more"] ?? false };
        }
    }
}
