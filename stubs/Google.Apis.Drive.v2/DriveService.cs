// Stand-in for the Google Drive v2 and Google+ v1 client libraries (Google.Apis.Drive.v2,
// Google.Apis.Plus.v1; not served here): the services, resources, requests and data that the Drive
// client (110) calls, built on the served Google.Apis core, whose requests and resumable upload do
// the real HTTP calls. The services' address is the appSettings key "GoogleDriveApiUrl" (the Drive
// v2 root, e.g. http://127.0.0.1:port/drive/v2/ of stubs/CloudStorageService), or the static
// DriveService.ApiUrl; Google+ is "plus/v1/" beside it. Default: Google's own address.
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Drive.v2
{
    public class DriveService : BaseClientService
    {
        /// <summary>The Drive v2 root address; null reads the appSettings key "GoogleDriveApiUrl".</summary>
        public static string ApiUrl { get; set; }

        internal static string Root
        {
            get { return ApiUrl ?? ConfigurationManager.AppSettings["GoogleDriveApiUrl"] ?? "https://www.googleapis.com/drive/v2/"; }
        }

        public static class Scope
        {
            public const string Drive = "https://www.googleapis.com/auth/drive";
        }

        public DriveService() : this(new Initializer()) { }

        public DriveService(Initializer initializer) : base(initializer)
        {
            Files = new FilesResource(this);
        }

        public override string Name { get { return "drive"; } }
        public override string BaseUri { get { return Root; } }
        public override string BasePath { get { return "drive/v2/"; } }
        public override IList<string> Features { get { return new string[0]; } }

        public virtual FilesResource Files { get; private set; }
    }

    public abstract class DriveBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected DriveBaseServiceRequest(IClientService service) : base(service) { }

        protected void AddParameter(string name, string type)
        {
            RequestParameters.Add(name, new Parameter { Name = name, IsRequired = type == "path", ParameterType = type });
        }
    }

    public class FilesResource
    {
        private readonly IClientService service;

        public FilesResource(IClientService service) { this.service = service; }

        public virtual ListRequest List() { return new ListRequest(service); }

        public virtual DeleteRequest Delete(string fileId) { return new DeleteRequest(service, fileId); }

        public virtual InsertMediaUpload Insert(Data.File body, Stream stream, string contentType)
        {
            return new InsertMediaUpload(service, body, stream, contentType);
        }

        public virtual UpdateMediaUpload Update(Data.File body, string fileId, Stream stream, string contentType)
        {
            return new UpdateMediaUpload(service, body, fileId, stream, contentType);
        }

        public class ListRequest : DriveBaseServiceRequest<Data.FileList>
        {
            public ListRequest(IClientService service) : base(service) { InitParameters(); }

            [RequestParameter("q", RequestParameterType.Query)]
            public virtual string Q { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            public override string MethodName { get { return "list"; } }
            public override string HttpMethod { get { return "GET"; } }
            public override string RestPath { get { return "files"; } }

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("q", "query");
                AddParameter("pageToken", "query");
            }
        }

        public class DeleteRequest : DriveBaseServiceRequest<string>
        {
            public DeleteRequest(IClientService service, string fileId) : base(service)
            {
                FileId = fileId;
                InitParameters();
            }

            [RequestParameter("fileId", RequestParameterType.Path)]
            public virtual string FileId { get; private set; }

            public override string MethodName { get { return "delete"; } }
            public override string HttpMethod { get { return "DELETE"; } }
            public override string RestPath { get { return "files/{fileId}"; } }

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("fileId", "path");
            }
        }

        /// <summary>A new file: resumable upload of its content to upload/drive/v2/files.</summary>
        public class InsertMediaUpload : ResumableUpload<Data.File, Data.File>
        {
            public InsertMediaUpload(IClientService service, Data.File body, Stream stream, string contentType)
                : base(service, "/upload/" + service.BasePath + "files", "POST", stream, contentType)
            {
                Body = body;
            }
        }

        /// <summary>New content of an existing file.</summary>
        public class UpdateMediaUpload : ResumableUpload<Data.File, Data.File>
        {
            public UpdateMediaUpload(IClientService service, Data.File body, string fileId, Stream stream, string contentType)
                : base(service, "/upload/" + service.BasePath + "files/" + System.Uri.EscapeDataString(fileId), "PUT", stream, contentType)
            {
                Body = body;
            }
        }
    }
}

namespace Google.Apis.Drive.v2.Data
{
    public class File
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("mimeType")] public virtual string MimeType { get; set; }
        [JsonProperty("fileSize")] public virtual string FileSize { get; set; }
        [JsonProperty("labels")] public virtual LabelsData Labels { get; set; }
        [JsonProperty("parents")] public virtual IList<ParentReference> Parents { get; set; }

        public class LabelsData
        {
            [JsonProperty("trashed")] public virtual bool? Trashed { get; set; }
        }
    }

    public class FileList
    {
        [JsonProperty("items")] public virtual IList<File> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
    }

    public class ParentReference
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
    }
}

namespace Google.Apis.Plus.v1
{
    /// <summary>Google+ (retired by Google): only "people/me", for the signed-in user's e-mail.</summary>
    public class PlusService : BaseClientService
    {
        public PlusService() : this(new Initializer()) { }

        public PlusService(Initializer initializer) : base(initializer)
        {
            People = new PeopleResource(this);
        }

        public override string Name { get { return "plus"; } }
        public override string BaseUri { get { return new System.Uri(new System.Uri(Drive.v2.DriveService.Root), "/plus/v1/").ToString(); } }
        public override string BasePath { get { return "plus/v1/"; } }
        public override IList<string> Features { get { return new string[0]; } }

        public virtual PeopleResource People { get; private set; }
    }

    public class PeopleResource
    {
        private readonly IClientService service;

        public PeopleResource(IClientService service) { this.service = service; }

        public virtual GetRequest Get(string userId) { return new GetRequest(service, userId); }

        public class GetRequest : ClientServiceRequest<Data.Person>
        {
            public GetRequest(IClientService service, string userId) : base(service)
            {
                UserId = userId;
                InitParameters();
            }

            [RequestParameter("userId", RequestParameterType.Path)]
            public virtual string UserId { get; private set; }

            public override string MethodName { get { return "get"; } }
            public override string HttpMethod { get { return "GET"; } }
            public override string RestPath { get { return "people/{userId}"; } }

            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("userId", new Parameter { Name = "userId", IsRequired = true, ParameterType = "path" });
            }
        }
    }
}

namespace Google.Apis.Plus.v1.Data
{
    public class Person
    {
        [JsonProperty("emails")] public virtual IList<EmailsData> Emails { get; set; }

        public class EmailsData
        {
            [JsonProperty("value")] public virtual string Value { get; set; }
            [JsonProperty("type")] public virtual string Type { get; set; }
        }
    }
}
