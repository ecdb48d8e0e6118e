// Stand-in for the Google BigQuery v2 client library (Google.Apis.Bigquery.v2, not served here) and,
// behind it, for BigQuery itself, which can't be had: BigqueryService with the resources and calls
// that the BigQuery wrapper (028) makes (projects, datasets, tables, tabledata list; jobs: load with
// media upload, copy, query, get, list, query results). It is built on the served Google.Apis core
// (BaseClientService, IUploadProgress, GoogleApiException). Datasets, tables and jobs are kept as
// files under the folder that the appSettings key "BigQueryStandInFolder" names (default: the
// "BigQueryStandIn" folder in the temp folder), see StandInStore. Before each call the service asks
// its authenticator (the Google sign-in stand-in) for an access token, as the real client does.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Google.Apis.Bigquery.v2.Data;
using Google.Apis.Services;
using Google.Apis.Upload;

namespace Google.Apis.Bigquery.v2
{
    public class BigqueryService : BaseClientService
    {
        /// <summary>The folder of the stand-in's files; null reads the appSettings key "BigQueryStandInFolder".</summary>
        public static string StandInFolder { get; set; }

        public static class Scope
        {
            public const string Bigquery = "https://www.googleapis.com/auth/bigquery";
        }

        internal StandInStore Store { get; private set; }

        public BigqueryService(Initializer initializer) : base(initializer)
        {
            string folder = StandInFolder ?? ConfigurationManager.AppSettings["BigQueryStandInFolder"];
            if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetTempPath(), "BigQueryStandIn");
            Store = new StandInStore(System.Environment.ExpandEnvironmentVariables(folder));
            Projects = new ProjectsResource(this);
            Datasets = new DatasetsResource(this);
            Tables = new TablesResource(this);
            Tabledata = new TabledataResource(this);
            Jobs = new JobsResource(this);
        }

        public override string Name { get { return "bigquery"; } }
        public override string BaseUri { get { return "https://www.googleapis.com/bigquery/v2/"; } }
        public override string BasePath { get { return "bigquery/v2/"; } }
        public override IList<string> Features { get { return new string[0]; } }

        public ProjectsResource Projects { get; private set; }
        public DatasetsResource Datasets { get; private set; }
        public TablesResource Tables { get; private set; }
        public TabledataResource Tabledata { get; private set; }
        public JobsResource Jobs { get; private set; }

        /// <summary>Gets an access token from the authenticator handed in the initializer, as each real request does.</summary>
        internal void Authorize()
        {
            var auth = HttpClientInitializer as global::Google.Apis.Authentication.OAuth2.IAuthenticator;
            if (auth != null) auth.LoadAccessToken();
        }
    }

    /// <summary>A request of the stand-in: Execute signs in, then runs the call against the store.</summary>
    public abstract class BigqueryRequest<TResponse>
    {
        protected BigqueryRequest(BigqueryService service) { Service = service; }
        protected BigqueryService Service { get; private set; }
        protected abstract TResponse Run(StandInStore store);
        public TResponse Execute()
        {
            Service.Authorize();
            return Run(Service.Store);
        }
    }

    public class ProjectsResource
    {
        private readonly BigqueryService service;
        internal ProjectsResource(BigqueryService service) { this.service = service; }
        public ListRequest List() { return new ListRequest(service); }

        public class ListRequest : BigqueryRequest<ProjectList>
        {
            internal ListRequest(BigqueryService s) : base(s) { }
            public string PageToken { get; set; }
            protected override ProjectList Run(StandInStore store) { return store.ListProjects(); }
        }
    }

    public class DatasetsResource
    {
        private readonly BigqueryService service;
        internal DatasetsResource(BigqueryService service) { this.service = service; }
        public ListRequest List(string projectId) { return new ListRequest(service, projectId); }
        public InsertRequest Insert(Dataset body, string projectId) { return new InsertRequest(service, body, projectId); }
        public DeleteRequest Delete(string projectId, string datasetId) { return new DeleteRequest(service, projectId, datasetId); }

        public class ListRequest : BigqueryRequest<DatasetList>
        {
            private readonly string projectId;
            internal ListRequest(BigqueryService s, string projectId) : base(s) { this.projectId = projectId; }
            public string PageToken { get; set; }
            protected override DatasetList Run(StandInStore store) { return store.ListDatasets(projectId); }
        }

        public class InsertRequest : BigqueryRequest<Dataset>
        {
            private readonly Dataset body; private readonly string projectId;
            internal InsertRequest(BigqueryService s, Dataset body, string projectId) : base(s) { this.body = body; this.projectId = projectId; }
            protected override Dataset Run(StandInStore store) { return store.InsertDataset(projectId, body); }
        }

        public class DeleteRequest : BigqueryRequest<string>
        {
            private readonly string projectId, datasetId;
            internal DeleteRequest(BigqueryService s, string projectId, string datasetId) : base(s) { this.projectId = projectId; this.datasetId = datasetId; }
            protected override string Run(StandInStore store) { store.DeleteDataset(projectId, datasetId); return string.Empty; }
        }
    }

    public class TablesResource
    {
        private readonly BigqueryService service;
        internal TablesResource(BigqueryService service) { this.service = service; }
        public ListRequest List(string projectId, string datasetId) { return new ListRequest(service, projectId, datasetId); }
        public GetRequest Get(string projectId, string datasetId, string tableId) { return new GetRequest(service, projectId, datasetId, tableId); }
        public DeleteRequest Delete(string projectId, string datasetId, string tableId) { return new DeleteRequest(service, projectId, datasetId, tableId); }

        public class ListRequest : BigqueryRequest<TableList>
        {
            private readonly string projectId, datasetId;
            internal ListRequest(BigqueryService s, string projectId, string datasetId) : base(s) { this.projectId = projectId; this.datasetId = datasetId; }
            public string PageToken { get; set; }
            protected override TableList Run(StandInStore store) { return store.ListTables(projectId, datasetId); }
        }

        public class GetRequest : BigqueryRequest<Table>
        {
            private readonly string projectId, datasetId, tableId;
            internal GetRequest(BigqueryService s, string p, string d, string t) : base(s) { projectId = p; datasetId = d; tableId = t; }
            protected override Table Run(StandInStore store) { return store.GetTable(projectId, datasetId, tableId); }
        }

        public class DeleteRequest : BigqueryRequest<string>
        {
            private readonly string projectId, datasetId, tableId;
            internal DeleteRequest(BigqueryService s, string p, string d, string t) : base(s) { projectId = p; datasetId = d; tableId = t; }
            protected override string Run(StandInStore store) { store.DeleteTable(projectId, datasetId, tableId); return string.Empty; }
        }
    }

    public class TabledataResource
    {
        private readonly BigqueryService service;
        internal TabledataResource(BigqueryService service) { this.service = service; }
        public ListRequest List(string projectId, string datasetId, string tableId) { return new ListRequest(service, projectId, datasetId, tableId); }

        public class ListRequest : BigqueryRequest<TableDataList>
        {
            private readonly string projectId, datasetId, tableId;
            internal ListRequest(BigqueryService s, string p, string d, string t) : base(s) { projectId = p; datasetId = d; tableId = t; }
            public string PageToken { get; set; }
            public long? MaxResults { get; set; }
            protected override TableDataList Run(StandInStore store) { return store.ListRows(projectId, datasetId, tableId, PageToken, MaxResults); }
        }
    }

    public class JobsResource
    {
        private readonly BigqueryService service;
        internal JobsResource(BigqueryService service) { this.service = service; }
        public GetRequest Get(string projectId, string jobId) { return new GetRequest(service, projectId, jobId); }
        public ListRequest List(string projectId) { return new ListRequest(service, projectId); }
        public InsertRequest Insert(Job body, string projectId) { return new InsertRequest(service, body, projectId); }
        public InsertMediaUpload Insert(Job body, string projectId, Stream stream, string contentType) { return new InsertMediaUpload(service, body, projectId, stream); }
        public QueryRequest Query(Data.QueryRequest body, string projectId) { return new QueryRequest(service, body, projectId); }
        public GetQueryResultsRequest GetQueryResults(string projectId, string jobId) { return new GetQueryResultsRequest(service, projectId, jobId); }

        public class GetRequest : BigqueryRequest<Job>
        {
            private readonly string projectId, jobId;
            internal GetRequest(BigqueryService s, string projectId, string jobId) : base(s) { this.projectId = projectId; this.jobId = jobId; }
            protected override Job Run(StandInStore store) { return store.GetJob(projectId, jobId); }
        }

        public class ListRequest : BigqueryRequest<JobList>
        {
            private readonly string projectId;
            internal ListRequest(BigqueryService s, string projectId) : base(s) { this.projectId = projectId; }
            public string PageToken { get; set; }
            protected override JobList Run(StandInStore store) { return store.ListJobs(projectId); }
        }

        /// <summary>Inserts a job without data: a copy or a query job.</summary>
        public class InsertRequest : BigqueryRequest<Job>
        {
            private readonly Job body; private readonly string projectId;
            internal InsertRequest(BigqueryService s, Job body, string projectId) : base(s) { this.body = body; this.projectId = projectId; }
            protected override Job Run(StandInStore store) { return store.RunJob(projectId, body, null); }
        }

        /// <summary>Inserts a load job with its data; Upload sends the whole stream at once.</summary>
        public class InsertMediaUpload
        {
            private readonly BigqueryService service; private readonly Job body; private readonly string projectId; private readonly Stream stream;
            private Progress progress = new Progress { Status = UploadStatus.NotStarted };
            internal InsertMediaUpload(BigqueryService s, Job body, string projectId, Stream stream) { service = s; this.body = body; this.projectId = projectId; this.stream = stream; }

            public Job ResponseBody { get; private set; }

            public IUploadProgress Upload()
            {
                try
                {
                    service.Authorize();
                    var data = new MemoryStream();
                    stream.CopyTo(data);
                    ResponseBody = service.Store.RunJob(projectId, body, data.ToArray());
                    progress = new Progress { Status = UploadStatus.Completed, BytesSent = data.Length };
                }
                catch (Exception ex)
                {
                    progress = new Progress { Status = UploadStatus.Failed, Exception = ex };
                }
                return progress;
            }

            public IUploadProgress GetProgress() { return progress; }

            private class Progress : IUploadProgress
            {
                public UploadStatus Status { get; set; }
                public long BytesSent { get; set; }
                public Exception Exception { get; set; }
            }
        }

        public class QueryRequest : BigqueryRequest<QueryResponse>
        {
            private readonly Data.QueryRequest body; private readonly string projectId;
            internal QueryRequest(BigqueryService s, Data.QueryRequest body, string projectId) : base(s) { this.body = body; this.projectId = projectId; }
            protected override QueryResponse Run(StandInStore store) { return store.Query(projectId, body); }
        }

        public class GetQueryResultsRequest : BigqueryRequest<GetQueryResultsResponse>
        {
            private readonly string projectId, jobId;
            internal GetQueryResultsRequest(BigqueryService s, string projectId, string jobId) : base(s) { this.projectId = projectId; this.jobId = jobId; }
            public string PageToken { get; set; }
            public long? MaxResults { get; set; }
            protected override GetQueryResultsResponse Run(StandInStore store) { return store.GetQueryResults(projectId, jobId, PageToken, MaxResults); }
        }
    }
}
