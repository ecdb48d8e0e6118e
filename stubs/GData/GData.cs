// Stand-in for the Google Data (GData) .NET client library, Documents List API v3 (Google.GData.Client,
// Google.GData.Documents, Google.Documents; not served, and the API and its ClientLogin sign-in are
// retired): the members that 090 (DraleLio) calls, doing real HTTP against the Documents feed of the
// storage stand-in (stubs/CloudStorageService), which answers JSON entries. The feed's address is the
// appSettings key "GDataDocumentsUrl" (or DocumentsListQuery.documentsBaseUri); the user's name and
// password are exchanged for a bearer at "GDataClientLoginUrl" (or Service.ClientLoginUrl), a token
// endpoint taking the password grant. A refused sign-in throws AuthenticationException.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Google.GData.Client
{
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message) { }
    }

    public class GDataRequestException : Exception
    {
        public GDataRequestException(string message) : base(message) { }
    }

    public enum GDataRequestType { Query, Insert, Update, Delete, Batch }

    public interface IGDataRequestFactory { }

    public class GDataRequestFactory : IGDataRequestFactory
    {
        public GDataRequestFactory() { CustomHeaders = new List<string>(); KeepAlive = true; }
        public bool KeepAlive { get; set; }
        /// <summary>"Name: value" lines sent with every request.</summary>
        public List<string> CustomHeaders { get; private set; }
    }

    public class AtomId
    {
        public AtomId(string uri) { Uri = uri; }
        public string Uri { get; private set; }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomEntry
    {
        public AtomEntry() { Title = new AtomTextConstruct(); }
        public AtomId Id { get; set; }
        public AtomTextConstruct Title { get; set; }
    }

    public class RequestSettings
    {
        public RequestSettings(string applicationName, string userName, string password)
        {
            Application = applicationName;
            UserName = userName;
            Password = password;
        }
        public string Application { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
    }

    /// <summary>The HTTP core: signs in once with the credentials set, then sends each request with the bearer.</summary>
    public class Service
    {
        private string userName, password, bearer;

        /// <summary>The sign-in endpoint; null reads the appSettings key "GDataClientLoginUrl".</summary>
        public static string ClientLoginUrl { get; set; }

        public Service(string applicationName)
        {
            ApplicationName = applicationName;
            RequestFactory = new GDataRequestFactory();
        }

        public string ApplicationName { get; private set; }
        public IGDataRequestFactory RequestFactory { get; set; }

        public void setUserCredentials(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
            bearer = null;
        }

        private string signIn()
        {
            if (bearer != null) return bearer;
            string url = ClientLoginUrl ?? ConfigurationManager.AppSettings["GDataClientLoginUrl"] ?? "https://www.google.com/accounts/ClientLogin";
            string form = "grant_type=password&username=" + Uri.EscapeDataString(userName ?? string.Empty) + "&password=" + Uri.EscapeDataString(password ?? string.Empty);
            try
            {
                var json = JObject.Parse(Encoding.UTF8.GetString(send("POST", new Uri(url), Encoding.UTF8.GetBytes(form), "application/x-www-form-urlencoded", null, null)));
                return bearer = (string)json["access_token"];
            }
            catch (GDataRequestException ex)
            {
                throw new AuthenticationException("Invalid credentials: " + ex.Message);
            }
        }

        private byte[] send(string method, Uri uri, byte[] body, string contentType, string slug, string auth)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Timeout = 30000;
            var factory = RequestFactory as GDataRequestFactory;
            if (factory != null)
            {
                request.KeepAlive = factory.KeepAlive;
                foreach (var header in factory.CustomHeaders)
                {
                    int colon = header.IndexOf(':');
                    request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
                }
            }
            if (auth != null) request.Headers["Authorization"] = "Bearer " + auth;
            if (slug != null) request.Headers["Slug"] = slug;
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (var s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            try
            {
                using (var response = request.GetResponse())
                using (var ms = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                if (response == null) throw new GDataRequestException(ex.Message);
                string text = new StreamReader(response.GetResponseStream()).ReadToEnd();
                if (response.StatusCode == HttpStatusCode.Unauthorized && auth != null) throw new AuthenticationException(text);
                throw new GDataRequestException((int)response.StatusCode + " " + text);
            }
        }

        /// <summary>Sends a request signed in; its answer is a JSON object.</summary>
        internal JObject Send(string method, Uri uri, byte[] body = null, string contentType = null, string slug = null)
        {
            var answer = send(method, uri, body, contentType, slug, signIn());
            return JObject.Parse(Encoding.UTF8.GetString(answer));
        }

        internal static byte[] ReadAll(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Posts the entry to the feed: with GDataRequestType.Insert into a folder's feed, it moves there.</summary>
        public AtomEntry EntrySend(Uri feedUri, AtomEntry entry, GDataRequestType type)
        {
            var body = new JObject { ["id"] = entry.Id == null ? null : entry.Id.Uri, ["title"] = entry.Title.Text };
            return Documents.DocumentEntry.FromJson(Send(type == GDataRequestType.Update ? "PUT" : "POST", feedUri, Encoding.UTF8.GetBytes(body.ToString()), "application/json"));
        }

        /// <summary>Uploads the stream as a new entry of the feed, titled slug.</summary>
        public AtomEntry Insert(Uri feedUri, Stream input, string contentType, string slug)
        {
            return Documents.DocumentEntry.FromJson(Send("POST", feedUri, ReadAll(input), contentType, slug));
        }

        /// <summary>Replaces the contents at the entry's media address.</summary>
        public AtomEntry Update(Uri mediaUri, Stream input, string contentType, string slug)
        {
            return Documents.DocumentEntry.FromJson(Send("PUT", mediaUri, ReadAll(input), contentType, slug));
        }
    }
}

namespace Google.GData.Documents
{
    using Google.GData.Client;

    public class DocumentEntry : AtomEntry
    {
        public string ResourceId { get; set; }
        public string Etag { get; set; }
        public Uri MediaUri { get; set; }
        public string MimeType { get; set; }
        public bool IsFolder { get; set; }
        public bool IsPDF { get { return !IsFolder && (MimeType == "application/pdf" || Title.Text.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)); } }
        public bool IsSpreadsheet { get { return !IsFolder && Path.GetExtension(Title.Text ?? string.Empty).StartsWith(".xl", StringComparison.OrdinalIgnoreCase); } }

        internal static DocumentEntry FromJson(JObject json)
        {
            var entry = new DocumentEntry
            {
                ResourceId = (string)json["resourceId"],
                Etag = (string)json["etag"],
                MimeType = (string)json["mimeType"],
                IsFolder = (string)json["kind"] == "folder",
                MediaUri = (string)json["mediaUri"] == null ? null : new Uri((string)json["mediaUri"]),
            };
            entry.Title.Text = (string)json["title"];
            entry.Id = new AtomId(DocumentsListQuery.documentsBaseUri + "/" + entry.ResourceId);
            return entry;
        }
    }

    public class DocumentsFeed
    {
        public DocumentsFeed(IEnumerable<DocumentEntry> entries) { Entries = entries.ToList(); }
        public List<DocumentEntry> Entries { get; private set; }
    }

    public class DocumentsListQuery
    {
        /// <summary>The Documents List feed; set from the appSettings key "GDataDocumentsUrl".</summary>
        public static string documentsBaseUri = ConfigurationManager.AppSettings["GDataDocumentsUrl"] ?? "https://docs.google.com/feeds/default/private/full";
        /// <summary>A folder's feed; {0} is the folder's resource id.</summary>
        public static string foldersUriTemplate { get { return documentsBaseUri + "/{0}/contents"; } }

        public DocumentsListQuery() : this(documentsBaseUri) { }
        public DocumentsListQuery(string uri) { Uri = uri; }

        public string Uri { get; protected set; }
        public int NumberToRetrieve { get; set; }

        internal Uri Address
        {
            get { return new Uri(NumberToRetrieve > 0 ? Uri + (Uri.Contains("?") ? "&" : "?") + "max-results=" + NumberToRetrieve : Uri); }
        }
    }

    /// <summary>The entries of a folder ("root": the account's top folder).</summary>
    public class FolderQuery : DocumentsListQuery
    {
        public FolderQuery(string folderId) : base(string.Format(foldersUriTemplate, "folder:" + folderId)) { }
    }

    public class DocumentsService : Service
    {
        public DocumentsService(string applicationName) : base(applicationName) { }

        public DocumentsFeed Query(DocumentsListQuery query)
        {
            var json = Send("GET", query.Address);
            return new DocumentsFeed(((JArray)json["entries"]).Select(e => DocumentEntry.FromJson((JObject)e)));
        }

        /// <summary>Uploads a file to the top folder, titled documentName (or the file's name).</summary>
        public DocumentEntry UploadDocument(string fileName, string documentName)
        {
            using (var stream = File.OpenRead(fileName))
                return (DocumentEntry)Insert(new Uri(DocumentsListQuery.documentsBaseUri), stream,
                    System.Web.MimeMapping.GetMimeMapping(fileName), documentName ?? Path.GetFileName(fileName));
        }
    }
}

namespace Google.Documents
{
    using Google.GData.Client;
    using Google.GData.Documents;

    public class Document
    {
        public enum DocumentType { Unknown, Document, Spreadsheet, PDF, Folder }

        public Document() { DocumentEntry = new DocumentEntry(); }
        internal Document(DocumentEntry entry) { DocumentEntry = entry; }

        public DocumentEntry DocumentEntry { get; private set; }
        public DocumentType Type { get; set; }
        public string Title { get { return DocumentEntry.Title.Text; } set { DocumentEntry.Title.Text = value; } }
        public string ResourceId { get { return DocumentEntry.ResourceId; } }
    }

    public class Feed<T>
    {
        internal Feed(IEnumerable<T> entries) { Entries = entries.ToList(); }
        public List<T> Entries { get; private set; }
    }

    public class DocumentsRequest
    {
        private readonly DocumentsService service;

        public DocumentsRequest(RequestSettings settings)
        {
            service = new DocumentsService(settings.Application);
            service.setUserCredentials(settings.UserName, settings.Password);
        }

        public DocumentsService Service { get { return service; } }

        /// <summary>Every folder of the account, at any depth.</summary>
        public Feed<Document> GetFolders() { return get("/-/folder"); }

        /// <summary>Every document of the account, at any depth.</summary>
        public Feed<Document> GetDocuments() { return get("/-/document"); }

        private Feed<Document> get(string category)
        {
            return new Feed<Document>(service.Query(new DocumentsListQuery(DocumentsListQuery.documentsBaseUri + category)).Entries.Select(e => new Document(e)));
        }

        /// <summary>Adds the document (a folder) to the feed at uri.</summary>
        public T Insert<T>(Uri uri, T entry) where T : Document
        {
            var body = new JObject { ["kind"] = entry.Type == Document.DocumentType.Folder ? "folder" : "document", ["title"] = entry.Title };
            var created = DocumentEntry.FromJson(service.Send("POST", uri, Encoding.UTF8.GetBytes(body.ToString()), "application/json"));
            return (T)new Document(created) { Type = created.IsFolder ? Document.DocumentType.Folder : Document.DocumentType.Document };
        }
    }
}
