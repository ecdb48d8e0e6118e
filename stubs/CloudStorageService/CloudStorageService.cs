// Stand-in for the cloud storage services (Google Drive v2, Microsoft Graph OneDrive, Dropbox v2,
// and the retired Google Documents List feed that stubs/GData calls for 090)
// and their sign-in endpoints, which can't be had here: one HttpListener on 127.0.0.1 (free port)
// answering the list/upload/download/delete calls the storage clients (110, 113, 011) make through
// stubs/Google.Apis.Drive.v2, stubs/Microsoft.Graph and stubs/Dropbox.Api. All three share one
// store: the files under Folder (the folder given, e.g. from the appSettings CloudStorageFolder),
// an item's id being its path below Folder. Sign-in is the AzureADSignIn stand-in on the same port:
// /{tenant}/oauth2/v2.0/token|devicecode|authorize (Azure) and /token, /o/oauth2/auth (Google);
// storage calls need a bearer it issued. The *Url properties give what each setting points at.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using Stubs.AzureADSignIn;

namespace Stubs.CloudStorageService
{
    public class CloudStorageService : LocalHttpServer
    {
        private readonly object _lock = new object();
        // upload session id -> target path, bytes so far
        private readonly ConcurrentDictionary<string, Tuple<string, MemoryStream>> _sessions = new ConcurrentDictionary<string, Tuple<string, MemoryStream>>();

        public SignInService SignIn { get; } = new SignInService();
        public string Folder { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        /// <summary>For AzureAuthorizeEndpoint / AzureDeviceAuthorizeEndpoint / AzureTokenEndpoint ({0} is the tenant).</summary>
        public string AzureEndpoint(string kind) => BaseUrl + "{0}/oauth2/v2.0/" + kind;
        public string GoogleTokenEndpoint => BaseUrl + "token";
        public string GoogleAuthorizeEndpoint => BaseUrl + "o/oauth2/auth";
        public string GoogleDriveApiUrl => BaseUrl + "drive/v2/";
        public string GraphApiUrl => BaseUrl + "v1.0";
        public string DropboxApiUrl => BaseUrl;
        /// <summary>For GDataDocumentsUrl (the Documents List feed of stubs/GData).</summary>
        public string GDataDocumentsUrl => BaseUrl + "feeds/default/private/full";
        /// <summary>The user the authorize pages sign in (a browser stand-in); null refuses.</summary>
        public string SignedInUser { get; set; }

        public CloudStorageService(string folder, int port = 0) : base(port)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            Start();
        }

        protected override void Handle(HttpListenerContext context)
        {
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                byte[] body;
                using (var ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                // the Google client libraries send their request bodies gzip-compressed
                if (string.Equals(context.Request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
                    using (var gz = new System.IO.Compression.GZipStream(new MemoryStream(body), System.IO.Compression.CompressionMode.Decompress))
                    using (var ms = new MemoryStream())
                    {
                        gz.CopyTo(ms);
                        body = ms.ToArray();
                    }
                string json;
                var status = Answer(context.Request, body, response, out json);
                var bytes = json == null ? new byte[0] : Encoding.UTF8.GetBytes(json);
                response.StatusCode = status;
                if (json != null)
                    response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                var bytes = Encoding.UTF8.GetBytes(Error(500, ex.Message).ToString());
                // the caller gone or the service disposed while it was served: no one to answer, and a throw
                // here (a pool thread) would end the whole process
                try
                {
                    response.StatusCode = 500;
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception) { return; }
            }
            response.Close();
        }

        private int Answer(HttpListenerRequest request, byte[] body, HttpListenerResponse response, out string json)
        {
            var path = request.Url.AbsolutePath;
            var segments = path.Trim('/').Split('/');
            json = null;
            // sign-in
            if (path.EndsWith("/oauth2/v2.0/token") || path == "/token")
                return SignIn.Token(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)), out json);
            if (path.EndsWith("/oauth2/v2.0/devicecode"))
                return SignIn.DeviceCode(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)), out json);
            if (path.EndsWith("/oauth2/v2.0/authorize") || path == "/o/oauth2/auth")
            {
                response.Redirect(SignIn.Authorize(request.QueryString, SignedInUser));
                return 302;
            }
            // upload session bytes (Graph) need no bearer: the session address is the secret
            if (segments[0] == "upload-session")
                return GraphSessionPut(segments[1], request, body, out json);
            var auth = request.Headers["Authorization"];
            var user = SignIn.UserOf(auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
            if (user == null)
            {
                json = Error(401, "invalid or missing bearer token").ToString();
                return 401;
            }
            lock (_lock)
            {
                if (segments[0] == "drive" || (segments[0] == "upload" && segments.Length > 1 && segments[1] == "drive"))
                    return Drive(request, segments, body, user, response, out json);
                if (segments[0] == "plus")
                {
                    json = new JObject { ["emails"] = new JArray(new JObject { ["value"] = user, ["type"] = "account" }) }.ToString();
                    return 200;
                }
                if (segments[0] == "v1.0")
                    return Graph(request, path.Substring("/v1.0".Length), body, user, out json);
                if (segments[0] == "2")
                    return Dropbox(request, string.Join("/", segments.Skip(1)), body, user, out json);
                if (segments[0] == "feeds" && segments.Length >= 4)
                    return Documents(request, segments.Skip(4).ToArray(), body, out json);
            }
            json = Error(404, "unknown path " + path).ToString();
            return 404;
        }

        private static JObject Error(int code, string message) =>
            new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };

        // ---- the store: an item's id is its path below Folder, "/"-separated, "" for the root ----

        /// <summary>
        /// The file or folder of an id; like the services, names match whatever their case (the
        /// case first written is kept).
        /// </summary>
        private string Full(string id)
        {
            var full = Folder;
            foreach (var name in (id ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var existing = Directory.Exists(full)
                    ? Directory.GetFileSystemEntries(full).FirstOrDefault(x => string.Equals(Path.GetFileName(x), name, StringComparison.OrdinalIgnoreCase))
                    : null;
                full = existing ?? Path.Combine(full, name);
            }
            return full;
        }

        private static string Combine(string parent, string name) => string.IsNullOrEmpty(parent) ? name : parent.TrimEnd('/') + "/" + name;

        private string IdOf(string full) => full.Length <= Folder.Length ? string.Empty : full.Substring(Folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');

        private IEnumerable<string> Children(string id)
        {
            var dir = Full(id);
            if (!Directory.Exists(dir))
                return null;
            return Directory.GetDirectories(dir).Concat(Directory.GetFiles(dir)).OrderBy(x => x, StringComparer.Ordinal).Select(IdOf);
        }

        private void Write(string id, byte[] content)
        {
            var full = Full(id);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllBytes(full, content);
        }

        private bool Delete(string id)
        {
            var full = Full(id);
            if (Directory.Exists(full))
                Directory.Delete(full, true);
            else if (File.Exists(full))
                File.Delete(full);
            else
                return false;
            return true;
        }

        private static string Name(string id) => id.Substring(id.LastIndexOf('/') + 1);

        private static string Parent(string id) => id.LastIndexOf('/') < 0 ? string.Empty : id.Substring(0, id.LastIndexOf('/'));

        // ---- Google Drive v2 ----

        private static string DriveId(string id) => string.IsNullOrEmpty(id) ? "root" : id;

        private static string FromDriveId(string id) => id == "root" ? string.Empty : Uri.UnescapeDataString(id);

        private JObject DriveFile(string id)
        {
            var full = Full(id);
            var folder = Directory.Exists(full);
            var file = new JObject
            {
                ["kind"] = "drive#file",
                ["id"] = DriveId(id),
                ["title"] = Name(id),
                ["mimeType"] = folder ? "application/vnd.google-apps.folder" : MimeMapping.GetMimeMapping(full),
                ["labels"] = new JObject { ["trashed"] = false },
                ["parents"] = new JArray(new JObject { ["id"] = DriveId(Parent(id)) }),
            };
            if (!folder)
                file["fileSize"] = new FileInfo(full).Length.ToString();
            return file;
        }

        private int Drive(HttpListenerRequest request, string[] segments, byte[] body, string user, HttpListenerResponse response, out string json)
        {
            json = null;
            var upload = segments[0] == "upload";
            var rest = segments.Skip(upload ? 3 : 2).ToArray(); // after drive/v2
            if (rest.Length == 0 || rest[0] != "files")
            {
                json = Error(404, "not found").ToString();
                return 404;
            }
            var fileId = rest.Length > 1 ? FromDriveId(rest[1]) : null;
            if (upload)
            {
                var sessionId = request.QueryString["upload_id"];
                if (sessionId == null)
                {
                    // start of a resumable upload: the metadata names the title and the parent
                    var meta = body.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(body));
                    string target = fileId;
                    if (target == null)
                    {
                        var parent = FromDriveId((string)meta["parents"]?[0]?["id"] ?? "root");
                        target = Combine(parent, (string)meta["title"] ?? "Untitled");
                    }
                    sessionId = Guid.NewGuid().ToString("N");
                    _sessions[sessionId] = Tuple.Create(target, new MemoryStream());
                    response.AddHeader("Location", request.Url.GetLeftPart(UriPartial.Path) + "?uploadType=resumable&upload_id=" + sessionId);
                    return 200;
                }
                Tuple<string, MemoryStream> session;
                if (!_sessions.TryGetValue(sessionId, out session))
                {
                    json = Error(404, "no such upload").ToString();
                    return 404;
                }
                session.Item2.Write(body, 0, body.Length);
                var range = request.Headers["Content-Range"] ?? string.Empty; // bytes a-b/total or bytes */total
                var total = range.Substring(range.LastIndexOf('/') + 1);
                if (total == "*" || long.Parse(total) > session.Item2.Length)
                {
                    response.AddHeader("Range", "bytes=0-" + (session.Item2.Length - 1));
                    return 308;
                }
                _sessions.TryRemove(sessionId, out session);
                Write(session.Item1, session.Item2.ToArray());
                json = DriveFile(session.Item1).ToString();
                return 200;
            }
            switch (request.HttpMethod)
            {
                case "GET":
                    if (fileId == null)
                    {
                        // q: '<id>' in parents [AND trashed = false]
                        var q = request.QueryString["q"] ?? "'root' in parents";
                        var start = q.IndexOf('\'');
                        var parent = FromDriveId(q.Substring(start + 1, q.IndexOf('\'', start + 1) - start - 1));
                        var children = Children(parent);
                        if (children == null)
                        {
                            json = Error(404, "File not found: " + parent).ToString();
                            return 404;
                        }
                        json = new JObject { ["kind"] = "drive#fileList", ["items"] = new JArray(children.Select(DriveFile)) }.ToString();
                        return 200;
                    }
                    if (!File.Exists(Full(fileId)) && !Directory.Exists(Full(fileId)))
                    {
                        json = Error(404, "File not found: " + fileId).ToString();
                        return 404;
                    }
                    if (request.QueryString["alt"] == "media")
                    {
                        json = null;
                        var bytes = File.ReadAllBytes(Full(fileId));
                        response.ContentType = "application/octet-stream";
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                        return 200;
                    }
                    json = DriveFile(fileId).ToString();
                    return 200;
                case "DELETE":
                    if (!Delete(fileId))
                    {
                        json = Error(404, "File not found: " + fileId).ToString();
                        return 404;
                    }
                    return 204;
            }
            json = Error(405, "method not allowed").ToString();
            return 405;
        }

        // ---- Google Documents List (the feed of stubs/GData; JSON entries) ----
        // feeds/default/private/full                 GET: the root's entries; POST: add to the root
        // .../-/folder, .../-/document               GET: every folder / every document
        // .../{resourceId}/contents                  GET: a folder's entries; POST: add to the folder
        // .../{resourceId}/media                     PUT: new contents (If-Match: the etag read)
        // POST with a JSON body {"kind":"folder","title"} makes a folder, {"id": entry URI} moves an
        // entry there; any other body is a file, titled by the Slug header.
        // A resourceId is folder:|document: and the base64url of the item's path ("folder:root" the root).

        private static string DocsResourceId(string id, bool folder) =>
            (folder ? "folder:" : "document:") + Convert.ToBase64String(Encoding.UTF8.GetBytes(id)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static string FromDocsResourceId(string resourceId)
        {
            var b64 = resourceId.Substring(resourceId.IndexOf(':') + 1);
            if (b64 == "root")
                return string.Empty;
            b64 = b64.Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
        }

        private JObject DocsEntry(string id)
        {
            var full = Full(id);
            var folder = Directory.Exists(full);
            var rid = DocsResourceId(id, folder);
            return new JObject
            {
                ["resourceId"] = rid,
                ["title"] = Name(id),
                ["kind"] = folder ? "folder" : "document",
                ["mimeType"] = folder ? "application/vnd.google-apps.folder" : MimeMapping.GetMimeMapping(full),
                ["etag"] = File.GetLastWriteTimeUtc(full).Ticks.ToString(),
                ["mediaUri"] = folder ? null : GDataDocumentsUrl + "/" + rid + "/media",
            };
        }

        private IEnumerable<string> AllUnder(string id) =>
            Children(id).SelectMany(c => Directory.Exists(Full(c)) ? new[] { c }.Concat(AllUnder(c)) : new[] { c });

        private int Documents(HttpListenerRequest request, string[] rest, byte[] body, out string json)
        {
            string folder = rest.Length >= 2 && rest[1] == "contents" ? FromDocsResourceId(rest[0]) : string.Empty;
            if (request.HttpMethod == "GET")
            {
                IEnumerable<string> ids;
                if (rest.Length == 2 && rest[0] == "-")
                    ids = AllUnder(string.Empty).Where(c => Directory.Exists(Full(c)) == (rest[1] == "folder"));
                else
                    ids = Children(folder);
                if (ids == null)
                {
                    json = Error(404, "no such folder").ToString();
                    return 404;
                }
                int max;
                if (int.TryParse(request.QueryString["max-results"], out max))
                    ids = ids.Take(max);
                json = new JObject { ["entries"] = new JArray(ids.Select(DocsEntry)) }.ToString();
                return 200;
            }
            if (request.HttpMethod == "PUT" && rest.Length == 2 && rest[1] == "media")
            {
                var id = FromDocsResourceId(rest[0]);
                if (!File.Exists(Full(id)))
                {
                    json = Error(404, "no such document").ToString();
                    return 404;
                }
                var ifMatch = request.Headers["If-Match"];
                if (ifMatch != null && ifMatch != (string)DocsEntry(id)["etag"])
                {
                    json = Error(412, "the document has changed since it was read").ToString();
                    return 412;
                }
                Write(id, body);
                json = DocsEntry(id).ToString();
                return 200;
            }
            if (request.HttpMethod == "POST" && (rest.Length == 0 || (rest.Length == 2 && rest[1] == "contents")))
            {
                if (!Directory.Exists(Full(folder)))
                {
                    json = Error(404, "no such folder").ToString();
                    return 404;
                }
                string target;
                if ((request.ContentType ?? string.Empty).StartsWith("application/json"))
                {
                    var meta = JObject.Parse(Encoding.UTF8.GetString(body));
                    if ((string)meta["id"] != null)
                    {
                        var uri = (string)meta["id"];
                        var from = FromDocsResourceId(uri.Substring(uri.LastIndexOf('/') + 1));
                        target = Combine(folder, Name(from));
                        if (Directory.Exists(Full(from))) Directory.Move(Full(from), Full(target)); else File.Move(Full(from), Full(target));
                    }
                    else
                    {
                        target = Combine(folder, (string)meta["title"]);
                        Directory.CreateDirectory(Full(target));
                    }
                }
                else
                {
                    target = Combine(folder, request.Headers["Slug"] ?? "Untitled");
                    Write(target, body);
                }
                json = DocsEntry(target).ToString();
                return 201;
            }
            json = Error(405, "method not allowed").ToString();
            return 405;
        }

        // ---- Microsoft Graph (me, me/drive items) ----

        private static string GraphId(string id) => string.IsNullOrEmpty(id) ? "root" : Uri.EscapeDataString(id);

        private JObject DriveItem(string id)
        {
            var full = Full(id);
            var item = new JObject
            {
                ["id"] = GraphId(id),
                ["name"] = string.IsNullOrEmpty(id) ? "root" : Name(id),
                ["createdDateTime"] = Directory.GetCreationTimeUtc(full).ToString("o"),
                ["lastModifiedDateTime"] = Directory.GetLastWriteTimeUtc(full).ToString("o"),
            };
            if (Directory.Exists(full))
            {
                item["size"] = 0;
                item["folder"] = new JObject { ["childCount"] = Children(id).Count() };
            }
            else
            {
                item["size"] = new FileInfo(full).Length;
                item["file"] = new JObject { ["mimeType"] = MimeMapping.GetMimeMapping(full) };
            }
            return item;
        }

        private int Graph(HttpListenerRequest request, string path, byte[] body, string user, out string json)
        {
            json = null;
            if (path == "/me")
            {
                json = new JObject { ["id"] = user, ["userPrincipalName"] = user, ["mail"] = user }.ToString();
                return 200;
            }
            // /me/drive/root[:/p:]..., /me/drive/items/{id}[:/p:][/children|/createUploadSession|/content]
            string id, rest;
            if (path.StartsWith("/me/drive/root"))
            {
                id = string.Empty;
                rest = path.Substring("/me/drive/root".Length);
            }
            else if (path.StartsWith("/me/drive/items/"))
            {
                var after = path.Substring("/me/drive/items/".Length);
                var end = after.IndexOfAny(new[] { '/', ':' });
                var raw = end < 0 ? after : after.Substring(0, end);
                id = raw == "root" ? string.Empty : Uri.UnescapeDataString(raw);
                rest = end < 0 ? string.Empty : after.Substring(end);
            }
            else
            {
                json = Error(404, "unknown path").ToString();
                return 404;
            }
            if (rest.StartsWith(":"))
            {
                var close = rest.IndexOf(':', 1);
                var relative = Uri.UnescapeDataString(close < 0 ? rest.Substring(1) : rest.Substring(1, close - 1)).Trim('/');
                id = Combine(id, relative);
                rest = close < 0 ? string.Empty : rest.Substring(close + 1);
            }
            var exists = File.Exists(Full(id)) || Directory.Exists(Full(id));
            if (rest == "/createUploadSession" && request.HttpMethod == "POST")
            {
                var sessionId = Guid.NewGuid().ToString("N");
                _sessions[sessionId] = Tuple.Create(id, new MemoryStream());
                json = new JObject { ["uploadUrl"] = BaseUrl + "upload-session/" + sessionId, ["expirationDateTime"] = DateTime.UtcNow.AddHours(1).ToString("o") }.ToString();
                return 200;
            }
            if (!exists)
            {
                json = new JObject { ["error"] = new JObject { ["code"] = "itemNotFound", ["message"] = "Item does not exist" } }.ToString();
                return 404;
            }
            if (rest == "/children")
            {
                json = new JObject { ["value"] = new JArray(Children(id).Select(DriveItem)) }.ToString();
                return 200;
            }
            if (rest == string.Empty && request.HttpMethod == "GET")
            {
                json = DriveItem(id).ToString();
                return 200;
            }
            if (rest == string.Empty && request.HttpMethod == "DELETE")
            {
                Delete(id);
                return 204;
            }
            json = Error(404, "unknown path").ToString();
            return 404;
        }

        private int GraphSessionPut(string sessionId, HttpListenerRequest request, byte[] body, out string json)
        {
            Tuple<string, MemoryStream> session;
            if (!_sessions.TryGetValue(sessionId, out session))
            {
                json = new JObject { ["error"] = new JObject { ["code"] = "itemNotFound", ["message"] = "The upload session was not found" } }.ToString();
                return 404;
            }
            lock (_lock)
            {
                session.Item2.Write(body, 0, body.Length);
                var range = request.Headers["Content-Range"] ?? string.Empty; // bytes a-b/total
                if (long.Parse(range.Substring(range.LastIndexOf('/') + 1)) > session.Item2.Length)
                {
                    json = new JObject { ["nextExpectedRanges"] = new JArray(session.Item2.Length + "-") }.ToString();
                    return 202;
                }
                _sessions.TryRemove(sessionId, out session);
                Write(session.Item1, session.Item2.ToArray());
                json = DriveItem(session.Item1).ToString();
                return 201;
            }
        }

        // ---- Dropbox v2 (RPC on /2/..., content calls take their argument in Dropbox-API-Arg) ----

        private static string DropboxPath(string id) => string.IsNullOrEmpty(id) ? string.Empty : "/" + id;

        private JObject Metadata(string id)
        {
            var full = Full(id);
            var meta = new JObject
            {
                ["name"] = Name(id),
                ["id"] = "id:" + id,
                ["path_lower"] = DropboxPath(id).ToLowerInvariant(),
                ["path_display"] = DropboxPath(id),
            };
            if (Directory.Exists(full))
                meta[".tag"] = "folder";
            else
            {
                meta[".tag"] = "file";
                meta["size"] = new FileInfo(full).Length;
                meta["client_modified"] = meta["server_modified"] = File.GetLastWriteTimeUtc(full).ToString("yyyy-MM-ddTHH:mm:ssZ");
                meta["rev"] = "0123456789abcdef";
            }
            return meta;
        }

        private static string FromDropboxPath(string path) => (path ?? string.Empty).Trim('/');

        private int Dropbox(HttpListenerRequest request, string method, byte[] body, string user, out string json)
        {
            json = null;
            var arg = JObject.Parse(request.Headers["Dropbox-API-Arg"] ?? (body.Length == 0 || method.StartsWith("files/upload_session") ? "{}" : Encoding.UTF8.GetString(body)));
            switch (method)
            {
                case "users/get_current_account":
                    json = new JObject { ["account_id"] = "dbid:" + user, ["email"] = user, ["name"] = new JObject { ["display_name"] = user } }.ToString();
                    return 200;
                case "files/list_folder":
                    {
                        var children = Children(FromDropboxPath((string)arg["path"]));
                        if (children == null)
                            break;
                        json = new JObject { ["entries"] = new JArray(children.Select(Metadata)), ["cursor"] = "end", ["has_more"] = false }.ToString();
                        return 200;
                    }
                case "files/list_folder/continue":
                    json = new JObject { ["entries"] = new JArray(), ["cursor"] = "end", ["has_more"] = false }.ToString();
                    return 200;
                case "files/delete_v2":
                    {
                        var id = FromDropboxPath((string)arg["path"]);
                        if (!File.Exists(Full(id)) && !Directory.Exists(Full(id)))
                            break;
                        var meta = Metadata(id);
                        Delete(id);
                        json = new JObject { ["metadata"] = meta }.ToString();
                        return 200;
                    }
                case "files/create_folder_v2":
                    {
                        var id = FromDropboxPath((string)arg["path"]);
                        Directory.CreateDirectory(Full(id));
                        json = new JObject { ["metadata"] = Metadata(id) }.ToString();
                        return 200;
                    }
                case "files/upload_session/start":
                    {
                        var sessionId = Guid.NewGuid().ToString("N");
                        var ms = new MemoryStream();
                        ms.Write(body, 0, body.Length);
                        _sessions[sessionId] = Tuple.Create((string)null, ms);
                        json = new JObject { ["session_id"] = sessionId }.ToString();
                        return 200;
                    }
                case "files/upload_session/append_v2":
                case "files/upload_session/finish":
                    {
                        Tuple<string, MemoryStream> session;
                        var cursor = arg["cursor"];
                        if (!_sessions.TryGetValue((string)cursor["session_id"], out session))
                            break;
                        if ((long)cursor["offset"] != session.Item2.Length)
                        {
                            json = new JObject { ["error_summary"] = "incorrect_offset/", ["error"] = new JObject { [".tag"] = "incorrect_offset", ["correct_offset"] = session.Item2.Length } }.ToString();
                            return 409;
                        }
                        session.Item2.Write(body, 0, body.Length);
                        if (method.EndsWith("append_v2"))
                            return 200;
                        _sessions.TryRemove((string)cursor["session_id"], out session);
                        var id = FromDropboxPath((string)arg["commit"]["path"]);
                        Write(id, session.Item2.ToArray());
                        json = Metadata(id).ToString();
                        return 200;
                    }
            }
            json = new JObject { ["error_summary"] = "path/not_found/", ["error"] = new JObject { [".tag"] = "path", ["path"] = new JObject { [".tag"] = "not_found" } } }.ToString();
            return 409;
        }
    }
}
