// Stand-in for the data classes of the Google BigQuery v2 client library (Google.Apis.Bigquery.v2.Data,
// not served here): the members the BigQuery wrapper (028), the upload engine (054) and the driver (109)
// use, as plain classes. Int64 and time values are strings, as this version of the client gives them
// (times in milliseconds since 1970-01-01 UTC).
using System.Collections.Generic;

namespace Google.Apis.Bigquery.v2.Data
{
    public class ProjectReference { public string ProjectId { get; set; } }
    public class DatasetReference { public string ProjectId { get; set; } public string DatasetId { get; set; } }
    public class TableReference { public string ProjectId { get; set; } public string DatasetId { get; set; } public string TableId { get; set; } }
    public class JobReference { public string ProjectId { get; set; } public string JobId { get; set; } }

    public class ErrorProto
    {
        public string Reason { get; set; }
        public string Location { get; set; }
        public string DebugInfo { get; set; }
        public string Message { get; set; }
    }

    public class Dataset
    {
        public string Id { get; set; }
        public string Kind { get; set; }
        public DatasetReference DatasetReference { get; set; }
        public string FriendlyName { get; set; }
        public string Description { get; set; }
        public string CreationTime { get; set; }
        public string LastModifiedTime { get; set; }
    }

    public class DatasetList
    {
        public IList<DatasetsData> Datasets { get; set; }
        public string NextPageToken { get; set; }
        public string Kind { get; set; }

        public class DatasetsData
        {
            public string Id { get; set; }
            public string Kind { get; set; }
            public DatasetReference DatasetReference { get; set; }
            public string FriendlyName { get; set; }
        }
    }

    public class ProjectList
    {
        public IList<ProjectsData> Projects { get; set; }
        public string NextPageToken { get; set; }
        public int? TotalItems { get; set; }

        public class ProjectsData
        {
            public string Id { get; set; }
            public string Kind { get; set; }
            public string FriendlyName { get; set; }
            public ProjectReference ProjectReference { get; set; }
        }
    }

    public class TableFieldSchema
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Mode { get; set; }
        public string Description { get; set; }
        public IList<TableFieldSchema> Fields { get; set; }
    }

    public class TableSchema { public IList<TableFieldSchema> Fields { get; set; } }

    public class Table
    {
        public string Id { get; set; }
        public string Kind { get; set; }
        public string Type { get; set; }
        public TableReference TableReference { get; set; }
        public string FriendlyName { get; set; }
        public string Description { get; set; }
        public TableSchema Schema { get; set; }
        public string NumBytes { get; set; }
        public string NumRows { get; set; }
        public string CreationTime { get; set; }
        public string LastModifiedTime { get; set; }
    }

    public class TableList
    {
        public IList<TablesData> Tables { get; set; }
        public string NextPageToken { get; set; }
        public int? TotalItems { get; set; }
        public string Kind { get; set; }

        public class TablesData
        {
            public string Id { get; set; }
            public string Kind { get; set; }
            public string Type { get; set; }
            public TableReference TableReference { get; set; }
            public string FriendlyName { get; set; }
        }
    }

    public class TableCell { public object V { get; set; } }
    public class TableRow { public IList<TableCell> F { get; set; } }

    public class TableDataList
    {
        public IList<TableRow> Rows { get; set; }
        public string PageToken { get; set; }
        public string TotalRows { get; set; }
        public string Kind { get; set; }
    }

    public class JobConfigurationLoad
    {
        public TableReference DestinationTable { get; set; }
        public TableSchema Schema { get; set; }
        public string CreateDisposition { get; set; }
        public string WriteDisposition { get; set; }
        public string SourceFormat { get; set; }
        public string FieldDelimiter { get; set; }
        public bool? AllowQuotedNewlines { get; set; }
        public int? SkipLeadingRows { get; set; }
        public string Quote { get; set; }
    }

    public class JobConfigurationTableCopy
    {
        public TableReference SourceTable { get; set; }
        public TableReference DestinationTable { get; set; }
        public string CreateDisposition { get; set; }
        public string WriteDisposition { get; set; }
    }

    public class JobConfigurationQuery
    {
        public string Query { get; set; }
        public DatasetReference DefaultDataset { get; set; }
        public TableReference DestinationTable { get; set; }
        public bool? UseQueryCache { get; set; }
    }

    public class JobConfiguration
    {
        public JobConfigurationLoad Load { get; set; }
        public JobConfigurationTableCopy Copy { get; set; }
        public JobConfigurationQuery Query { get; set; }
        public bool? DryRun { get; set; }
    }

    public class JobStatus
    {
        public string State { get; set; }
        public ErrorProto ErrorResult { get; set; }
        public IList<ErrorProto> Errors { get; set; }
    }

    /// <summary>Statistics of a query job.</summary>
    public class JobStatistics2
    {
        public string TotalBytesProcessed { get; set; }
        public bool? CacheHit { get; set; }
    }

    /// <summary>Statistics of a load job.</summary>
    public class JobStatistics3
    {
        public string InputFiles { get; set; }
        public string InputFileBytes { get; set; }
        public string OutputRows { get; set; }
        public string OutputBytes { get; set; }
    }

    public class JobStatistics
    {
        public string CreationTime { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string TotalBytesProcessed { get; set; }
        public JobStatistics2 Query { get; set; }
        public JobStatistics3 Load { get; set; }
    }

    public class Job
    {
        public string Id { get; set; }
        public string Kind { get; set; }
        public JobReference JobReference { get; set; }
        public JobConfiguration Configuration { get; set; }
        public JobStatus Status { get; set; }
        public JobStatistics Statistics { get; set; }
    }

    public class JobList
    {
        public IList<JobsData> Jobs { get; set; }
        public string NextPageToken { get; set; }

        public class JobsData
        {
            public string Id { get; set; }
            public string Kind { get; set; }
            public string State { get; set; }
            public JobReference JobReference { get; set; }
            public JobConfiguration Configuration { get; set; }
            public ErrorProto ErrorResult { get; set; }
            public JobStatus Status { get; set; }
            public JobStatistics Statistics { get; set; }
        }
    }

    public class QueryRequest
    {
        public string Query { get; set; }
        public DatasetReference DefaultDataset { get; set; }
        public bool? DryRun { get; set; }
        public bool? UseQueryCache { get; set; }
        public long? MaxResults { get; set; }
        public long? TimeoutMs { get; set; }
    }

    public class QueryResponse
    {
        public JobReference JobReference { get; set; }
        public bool? JobComplete { get; set; }
        public string TotalRows { get; set; }
        public IList<TableRow> Rows { get; set; }
        public TableSchema Schema { get; set; }
        public string PageToken { get; set; }
        public bool? CacheHit { get; set; }
        public string TotalBytesProcessed { get; set; }
    }

    public class GetQueryResultsResponse
    {
        public JobReference JobReference { get; set; }
        public bool? JobComplete { get; set; }
        public string TotalRows { get; set; }
        public IList<TableRow> Rows { get; set; }
        public TableSchema Schema { get; set; }
        public string PageToken { get; set; }
        public bool? CacheHit { get; set; }
    }
}
