/*
 * Central contract for working with BigQuery through a BigqueryService obtained from an
 * IBigqueryServiceProvider. It lists projects, datasets, tables, columns and jobs as data tables,
 * reads tables, creates and drops datasets and tables, copies tables and uploads data. Many
 * members take either a bare dataset or table name with separate table and project arguments, or a
 * complete id in the first argument. Copies and uploads return an IBQJob whose result is read
 * through CheckJobResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using static ZalviRo.dordelix.IO.Streams;
using ZalviRo.Google.BigQuery.Events;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.Schema;
using Google.Apis.Bigquery.v2;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery
{

    public interface IBQService : IDisposable
    {
        string ProjectId { get; }
        IBigqueryServiceProvider BigqueryServiceProvider { get; set; }
        IBQQuery CreateQuery(string query, string projectId = null);
        /// <summary>
        /// maxRows defaults to Int32.MaxValue, the largest limit an int can express.
        /// </summary>
        ProjectsDatatable GetProjects(int maxRows = Int32.MaxValue);
        DatasetsDataTable GetDatasets(string projectId = null, int maxRows = Int32.MaxValue);
        /// <summary>
        /// Per the inline notes, projectId and a project-qualified first argument are alternatives,
        /// and includeDetails switches to per-dataset and per-table get calls.
        /// </summary>
        TablesDataTable GetTables(string datasetOrProjectIdAndDataSet, string projectId = null /* xor datasetOrProjectIdAndDataSet */, 
            bool includeDetails = false /* means: use datasets.get and tables.get */, int maxRows = Int32.MaxValue);
        ColumnsDataTable GetColumns(string datasetOrCompleteTableId, string table = null, string projectId = null);
        DbDataReader ReadTable(string datasetOrCompleteTableId, string table = null, string projectId = null);

        void CreateDataSet(string datasetOrCompleteDatasetId, string projectId = null, string friendlyName = null, string description = null);
        void DropDataSet(string datasetOrCompleteDatasetId, string projectId = null);
        string DropTable(string datasetOrCompleteTableId, string table = null, string projectId = null);
        /// <summary>
        /// waitForJobToComplete defaults to true and allowAppend to false; the returned IBQJob lets
        /// the caller follow the copy.
        /// </summary>
        IBQJob CopyTable(string sourceDatasetOrCompleteTableId, string targetDatasetOrCompleteTableId, 
            bool waitForJobToComplete = true, bool allowAppend = false,
            string sourceTable = null, string sourceProjectId = null, string targetTable = null, string targetProjectId = null, string jobProjectId = null);

        /// <summary>
        /// Four overloads feed a load from a stream, a file, several files or several
        /// IStreamProviders; settings name the target and fields give its schema.
        /// </summary>
        IBQJob Upload(IBQUploadMediaSettings settings, Stream stream, IList<TableFieldSchema> fields, string jobId = null, string jobProjectId = null);
        IBQJob Upload(IBQUploadMediaSettings settings, string file, IList<TableFieldSchema> fields, string jobId = null, string jobProjectId = null);
        IBQJob Upload(IBQUploadMediaSettings settings, IList<string> files, IList<TableFieldSchema> fields, string jobId = null, string jobProjectId = null);
        IBQJob Upload(IBQUploadMediaSettings settings, IList<IStreamProvider> streamProviders, IList<TableFieldSchema> fields, string jobId = null, string projectId = null);

        JobsDataTable GetJobs(string projectId = null, int maxJobs = Int32.MaxValue);
        IEnumerable<DataRow> GetJobsEnumerable(string projectId = null, int maxJobs = Int32.MaxValue);
        IBQJob GetJob(string jobId, string projectId = null);

        IIdsHelper IdsHelpers { get; }

        event EventHandler<InternalUploadEventArgs> OnInternalUpload;
    }
}
