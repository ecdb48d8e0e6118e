/*
 * Serves as the main entry point for this BigQuery client. Dataset, table and job ids are resolved
 * through Ids against the default ProjectId, and a BigqueryService is obtained from the provider
 * for each operation. Metadata comes back as DataTables, tables are read through paging data
 * readers, and datasets and tables can be created or deleted. Every Upload overload funnels into
 * the Stream overload. That overload may gzip the data into a temporary file, then InternalUpload
 * builds a load job, raises OnInternalUpload and sends the media. Copies go through InternalCopy
 * and can be waited on with BQJob.CheckJobResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using Google.Apis.Bigquery.v2;
using Google.Apis.Bigquery.v2.Data;
using Google.Apis.Upload;
using static ZalviRo.dordelix.IO.Streams;
using ZalviRo.Google.BigQuery.Events;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.Schema;
using System.Threading;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;
using ZalviRo.Google.BigQuery.Jobs;
using ZalviRo.Google.BigQuery.Query;
using ZalviRo.Core.Win32;
using ZalviRo.Google.BigQuery.IO;
using System.Linq;

namespace ZalviRo.Google.BigQuery
{
    internal class BQService : IBQService, IDisposable
    {
        public BQService(string projectId, IBigqueryServiceProvider bigqueryServiceProvider)
        {
            // A null projectId leaves ProjectId null, and then every id passed in must carry its
            // own project. Trimming keeps stray spaces out of the request paths.
            if (projectId != null) ProjectId = projectId.Trim();
            BigqueryServiceProvider = bigqueryServiceProvider;
            IdsHelpers = new IdsHelper();
        }
        public string ProjectId { get; private set; }
        public IBigqueryServiceProvider BigqueryServiceProvider { get; set; }
        //

        public IBQQuery CreateQuery(string query, string projectId = null)
        {
            return new BQQuery(this, query, projectId);
        }
        //

        public ZalviRo.Google.BigQuery.Schema.ProjectsDatatable GetProjects(int maxRows = int.MaxValue)
        {
            return new ZalviRo.Google.BigQuery.Schema.ProjectsDatatable(this, maxRows);
        }
        //
        
        public ZalviRo.Google.BigQuery.Schema.DatasetsDataTable GetDatasets(string projectId = null, int maxRows = int.MaxValue)
        {
            return new ZalviRo.Google.BigQuery.Schema.DatasetsDataTable(this, projectId, maxRows);
        }
        //

        public ZalviRo.Google.BigQuery.Schema.TablesDataTable GetTables(string datasetOrProjectIdAndDataSet, string projectId = null, bool includeDetails = false, int maxRows = int.MaxValue)
        {
            var schm = new ZalviRo.Google.BigQuery.Schema.TablesDataTable(this, datasetOrProjectIdAndDataSet, projectId, maxRows);
            // Details cost one Tables.Get per row. A failing table is skipped silently, so its
            // detail columns stay empty rather than failing the whole listing.
            if (includeDetails)
            {
                foreach (DataRow row in schm.Rows)
                {
                    // The Id column holds a complete table id, so GetColumns resolves it without
                    // the table or project arguments.
                    string id = row[Schema.Misc.IdColumnName].ToString();
                    try
                    { 
                        var dt = GetColumns(id);
                        row[Schema.Misc.NumBytesColumnName] = dt.NumBytes;
                        row[Schema.Misc.NumRowsColumnName] = dt.NumRows;
                        row[Schema.Misc.CreationTimeColumnName] = dt.CreationTime;
                        row[Schema.Misc.LastModifiedTimeColumnName] = dt.LastModifiedTime;
                    }
                    catch (Exception) { }
                }
            }
            return schm;
        }
        //

        public ZalviRo.Google.BigQuery.Schema.ColumnsDataTable GetColumns(string datasetOrCompleteTableId, string table = null, string projectId = null)
        {
            var  svc = BigqueryServiceProvider.GetBigQuery();
            
            var tr = this.getTableReference(datasetOrCompleteTableId, table, projectId);
            // Tables.Get returns the table metadata and schema, not its rows.
            var t = svc.Tables.Get(tr.ProjectId, tr.DatasetId, tr.TableId).Execute();
            
            return Schema.Misc.BuildSchema(t, this.IdsHelpers, false);
        }

        //

        public DbDataReader ReadTable(string datasetOrCompleteTableId, string table = null, string projectId = null)
        {
            var svc = BigqueryServiceProvider.GetBigQuery();
            
            var tr = this.getTableReference(datasetOrCompleteTableId, table, projectId);
            // The table metadata is fetched first so the reader has the schema; rows are then
            // paged through the Tabledata.List request.
            var t = svc.Tables.Get(tr.ProjectId, tr.DatasetId, tr.TableId).Execute();

            var request = svc.Tabledata.List(tr.ProjectId, tr.DatasetId, tr.TableId);
            var pts = new TableDataRequest(request);
            
            return new BQDataReaderWithPageTokenSupport(this, t, request);
        }
        //
        
        public void CreateDataSet(string datasetOrCompleteDatasetId, string projectId = null, string friendlyName = null, string description = null)
        {
            // The dataset id may include its project; otherwise projectId and then the service
            // ProjectId are used.
            var datasetReference = Ids.GetDatasetReference(datasetOrCompleteDatasetId, projectId, this.ProjectId);

            // Create the service.
            var service = this.BigqueryServiceProvider.GetBigQuery();

            var dataset = new Dataset();
            dataset.DatasetReference = datasetReference;
            if (friendlyName != null) dataset.FriendlyName = friendlyName;
            if (description != null) dataset.Description = description;

            // The insert goes to the project named in the resolved reference, not necessarily the
            // service ProjectId.
            service.Datasets.Insert(dataset, datasetReference.ProjectId).Execute();
        }
        //
        
        public void DropDataSet(string datasetOrCompleteDatasetId, string projectId = null)
        {
            var datasetReference = Ids.GetDatasetReference(datasetOrCompleteDatasetId, projectId, this.ProjectId);

            // Create the service.
            var service = BigqueryServiceProvider.GetBigQuery();
            service.Datasets.Delete(datasetReference.ProjectId, datasetReference.DatasetId).Execute();
        }
        //
        
        public string DropTable(string datasetOrCompleteTableId, string table = null, string projectId = null)
        {
            var svc = BigqueryServiceProvider.GetBigQuery();
            
            var tr = this.getTableReference(datasetOrCompleteTableId, table, projectId);
            // Returns the string that the Delete request's Execute yields.
            return svc.Tables.Delete(tr.ProjectId, tr.DatasetId, tr.TableId).Execute();
        }
        //

        public IBQJob CopyTable(string sourceDatasetOrCompleteTableId, string targetDatasetOrCompleteTableId, bool waitForJobToComplete = true, bool allowAppend = false, string sourceTable = null, string sourceProjectId = null, string targetTable = null, string targetProjectId = null, string jobProjectId = null)
        {
            // allowAppend chooses Append (CREATE_IF_NEEDED, WRITE_APPEND); otherwise Create
            // (CREATE_IF_NEEDED, WRITE_EMPTY) applies, which requires the target to be empty or
            // absent.
            var settings = new BQCopyTableSettings()
            {
                SourceDatasetOrCompleteId = sourceDatasetOrCompleteTableId,
                SourceTable = sourceTable,
                SourceProjectId = sourceProjectId,
                //
                TargetDatasetOrCompleteId = targetDatasetOrCompleteTableId,
                TargetTable = targetTable,
                TargetProjectId = targetProjectId,
                //
                WriteFlags = allowAppend ? WriteFlags.Append : WriteFlags.Create
            };
            // A null job id makes InternalCopy generate a timestamped id.
            var job = this.InternalCopy(settings, null, jobProjectId);
            if (waitForJobToComplete)
            {
                string state;
                // synchronous wait
                job.CheckJobResult(out state, true, null);
            }
            return job;
        }
        //

        public IBQJob Upload(IBQUploadMediaSettings settings, Stream stream, IList<TableFieldSchema> fields, string jobId = null, string jobProjectId = null)
        {
            string fname_compressed = null;
            Stream compressedStream = null;
            IList<int> numberOfRowsInEachFile = null;
            // Compression writes the whole input to a temporary .gz file before any upload starts,
            // so the input is read to its end first.
            if (settings.CompressData)
            {
                fname_compressed = Path.GetTempFileName() + ".gz";
                numberOfRowsInEachFile = BQService.compress(stream, fname_compressed);
                compressedStream = new FileStream(fname_compressed, FileMode.Open, FileAccess.Read, FileShare.Read);
                // When compressing, the caller's stream is disposed here and the temporary file
                // stream takes its place.
                stream.Dispose();
                stream = compressedStream;
            }
            try
            {
                // The finally block runs only after InternalUpload has finished sending the media,
                // so the temporary file is no longer needed when it is deleted.
                return InternalUpload(settings, numberOfRowsInEachFile, stream, fields, jobId, jobProjectId);
            }
            finally
            {
                if (compressedStream != null) compressedStream.Dispose();
                if(fname_compressed != null) File.Delete(fname_compressed);
            }
        }
        //

        public IBQJob Upload(IBQUploadMediaSettings settings, string file, IList<TableFieldSchema> fields, string jobId = null, string projectId = null)
        {
            // FileShare.Read lets other readers open the file while it is uploaded.
            using(var stream=new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return this.Upload(settings, stream, fields, jobId, projectId);
            }
        }
        //

        public IBQJob Upload(IBQUploadMediaSettings settings, IList<string> files, IList<TableFieldSchema> fields, string jobId = null, string jobProjectId = null)
        {
            // An empty file list starts no job and returns null.
            if (files.Count == 0) return null;
            var providers = new List<IStreamProvider>();
            bool isFileZero = true;
            foreach (var f in files)
            {
                // Only the first file's provider leaves InitExtraParameters unset; every later
                // provider gets it set to true.
                var p = new UploadStreamProvider(f);
                if(isFileZero)
                {
                    isFileZero = false;
                }
                else
                {
                    p.InitExtraParameters = true;
                }
                providers.Add(p);
            }
            return this.Upload(settings, providers, fields, jobId, jobProjectId);
        }
        //
        public IBQJob Upload(IBQUploadMediaSettings settings, IList<IStreamProvider> streamProviders, IList<TableFieldSchema> fields, string jobId = null, string projectId = null)
        {
            // An empty provider list starts no job and returns null.
            if (streamProviders.Count == 0) return null;
            bool isFileZero = true;
            int index = 0;
            // The InitExtraParameters rule is applied again here, first false and the rest true,
            // so it also holds for providers built outside the file-list overload.
            foreach (var p in streamProviders)
            {
                var o_assign_initExtraParameters_with_bool = p as UploadStreamProvider;
                if(o_assign_initExtraParameters_with_bool != null)
                {
                    if (isFileZero)
                    {
                        o_assign_initExtraParameters_with_bool.InitExtraParameters = false;
                    }
                    else
                    {
                        o_assign_initExtraParameters_with_bool.InitExtraParameters = true;
                    }
                }
                var o_notification_consumer = p as IStreamProviderNotifications;
                if(o_notification_consumer != null)
                {
                    // Providers that accept notifications are told their part number before the
                    // streams are combined.
                    o_notification_consumer.Notify(StreamProviderNotifications.StreamPartNumber, index);
                }
                index++;
                isFileZero = false;
                index++;
            }
            // The combined stream goes to the Stream overload and is disposed by the using once
            // that call returns.
            using (MultipleStreamsReaderStream inOne_transform_byTask_read2stream_data_out2byte_send_Way = new MultipleStreamsReaderStream(streamProviders.ToArray()))
            {
                return this.Upload(settings, inOne_transform_byTask_read2stream_data_out2byte_send_Way, fields, jobId, projectId);
            }
        }
        //
        public ZalviRo.Google.BigQuery.Schema.JobsDataTable GetJobs(string projectId = null, int maxJobs = int.MaxValue)
        {
            return new JobsDataTable(this, projectId, maxJobs);
        }

        public IEnumerable<DataRow> GetJobsEnumerable(string projectId = null, int maxJobs = int.MaxValue)
        {
            // Unlike GetJobs, this returns rows as an enumerable instead of filling a
            // JobsDataTable.
            return ZalviRo.Google.BigQuery.Schema.JobsDataTable.GetJobs(this, projectId, maxJobs);
        }

        public IBQJob GetJob(string jobId, string projectId = null)
        {
            // No request is made here; the job is first queried when CheckJobResult or
            // ToJobsDataTable is called.
            return new BQJob(this, jobId, projectId);
        }

        //
        #region INTERNAL
       
        
        public IIdsHelper IdsHelpers { get; private set; }
        
        
        
        /// <summary>
        /// Raised synchronously just before the media upload, with the job id and per-file row
        /// counts. The counts are null when not compressing or when the source does not report row
        /// counts.
        /// </summary>
        public event EventHandler<InternalUploadEventArgs> OnInternalUpload;
        
        public  void Dispose()
        {
            // The provider was passed in by the creator, and disposing the service disposes it
            // too.
            this.BigqueryServiceProvider.Dispose();
        }

        private IBQJob InternalCopy(IBQCopyTableSettings settings, string jobId, string jobProjectId = null)
        {
            // An empty job project falls back to the service ProjectId.
            if (string.IsNullOrEmpty(jobProjectId)) jobProjectId = this.ProjectId;

            
            if (jobId == null)
            {
                // Local time is used for the generated id.
                var dt = DateTime.Now;
                // Timestamp plus a GUID keeps generated ids distinct even within the same second,
                // e.g. zalviro_copy_job_2024_1_5_9_3_7_<guid>.
                jobId = "zalviro_copy_job_" + dt.Year.ToString() + "_" + dt.Month.ToString() + "_" + dt.Day.ToString() + "_" + dt.Hour.ToString() + "_" + dt.Minute.ToString() + "_" + dt.Second.ToString() + "_" + Guid.NewGuid().ToString();
            }

            var jobReference = Ids.GetJobReference(jobId, jobProjectId, this.ProjectId);

            // INTERNAL: START
            var jcfg = new JobConfigurationTableCopy();

            string createDisposition, writeDisposition;
            // Only the Drop case yields a pre-upload action, and this method rejects it before any
            // request is made.
            var preUploadAction = BQUploadMediaSettings.WriteFlagsToCreateAndWriteDisposition(settings.WriteFlags, out createDisposition, out writeDisposition);
            if (preUploadAction  == PreUploadRequireActions.Drop)
            {
                throw new Exception("InternalCopy(): PreUploadRequireActions.Drop is not currently supported. (drop manually the target table if required and use WriteFlags.Create instead of WriteFlags.Drop for the IBQCopyTableSettings.WriteFlags property)");
            }

            jcfg.CreateDisposition = createDisposition;
            jcfg.WriteDisposition = writeDisposition;
            // Source and target are resolved independently, each with its own project fallback, so
            // a copy can cross projects.
            var sourceTableReference = getTableReference(settings.SourceDatasetOrCompleteId, settings.SourceTable, settings.SourceProjectId);
            var targetTableReference = getTableReference(settings.TargetDatasetOrCompleteId, settings.TargetTable, settings.TargetProjectId);
            jcfg.SourceTable = sourceTableReference;
            jcfg.DestinationTable = targetTableReference;
            // INTERNAL: END


            var j = new Job();
            j.JobReference = jobReference;
            var cfg = new JobConfiguration();
            cfg.Copy = jcfg;
            j.Configuration = cfg;

            var svc = this.BigqueryServiceProvider.GetBigQuery();
            try
            {
                // The server's returned Job replaces the local one, and its reference is used for
                // the BQJob below.
                j = svc.Jobs.Insert(j, jobReference.ProjectId).Execute();
            }
            catch (Exception)
            {
                throw;
            }


            // The returned job may still be running unless the caller waits on it.
            return new BQJob(this, j.JobReference.JobId, j.JobReference.ProjectId);
        }
        
        private IBQJob InternalUpload(IBQUploadMediaSettings settings, IList<int> numberOfRowsInEachFile, Stream stream, IList<TableFieldSchema> fields, string jobId, string jobProjectId = null)
        {
            // An empty job project falls back to the service ProjectId.
            if (string.IsNullOrEmpty(jobProjectId)) jobProjectId = this.ProjectId;

            
            if (jobId == null)
            {
                var dt = DateTime.Now;
                // zalviro_upload_job_2013_11_8_18_35_15_residual-4c158623-3966-4c53-856c-674e448720d7
                jobId = "zalviro_upload_job_" + dt.Year.ToString() + "_" + dt.Month.ToString() + "_" + dt.Day.ToString() + "_" + dt.Hour.ToString() + "_" + dt.Minute.ToString() + "_" + dt.Second.ToString() + "_" + Guid.NewGuid().ToString();
            }

            var jobReference = Ids.GetJobReference(jobId, jobProjectId, this.ProjectId);

            // INTERNAL: START
            var jcfg = new JobConfigurationLoad();
            
            string createDisposition, writeDisposition;
            // The returned pre-upload action is not used here, so Drop is sent with the same
            // dispositions as Create.
            BQUploadMediaSettings.WriteFlagsToCreateAndWriteDisposition(settings.WriteFlags, out createDisposition, out writeDisposition);

            jcfg.CreateDisposition = createDisposition;
            jcfg.WriteDisposition = writeDisposition;
            var tableReference = getTableReference(settings.DatasetOrCompleteId, settings.Table, settings.ProjectId);
            jcfg.DestinationTable = tableReference;
            jcfg.SourceFormat = settings.SourceFormat;
            jcfg.FieldDelimiter = settings.FieldDelimiter;
            jcfg.AllowQuotedNewlines = settings.AllowQuotedNewlines;
            // A non-zero SkipLeadingRows, for example 1, makes the server skip a header line in
            // each CSV load.
            jcfg.SkipLeadingRows = settings.SkipLeadingRows;
            // An empty quote setting makes quote characters load as ordinary data; a load that
            // allows quoted newlines reads '"' as the quote.
            jcfg.Quote = settings.AllowQuotedNewlines ? "\"" : string.Empty;

            // With null fields no schema is sent with the load job.
            if (fields != null)
            {
                var schema = new TableSchema();
                schema.Fields = fields;
                jcfg.Schema = schema;
            }

            // INTERNAL: END


            var j = new Job();
            j.JobReference = jobReference;
            var cfg = new JobConfiguration();
            cfg.Load = jcfg;
            j.Configuration = cfg;

            var svc = this.BigqueryServiceProvider.GetBigQuery();
            try
            {
                if (this.OnInternalUpload != null)
                {
                    this.OnInternalUpload(this, new InternalUploadEventArgs()
                    {
                        ProjectId = jobProjectId,
                        JobId = jobId,
                        Settings = settings,
                        NumberOfRowsInEachFile = numberOfRowsInEachFile
                    });
                }
                // The job definition and the media stream go in one insert request sent as
                // application/octet-stream.
                var insert = svc.Jobs.Insert(j, jobReference.ProjectId, stream, "application/octet-stream");
                // Upload runs the transfer and returns its progress.
                var progress = insert.Upload();

                bool waitNow = true;
                // Completed ends the loop and Failed throws with the upload exception. Any other
                // status is re-read every 100 ms until it becomes one of these two.
                while(waitNow)
                {
                    switch(progress.Status)
                    {
                        case UploadStatus.Completed:
                            {
                                waitNow = false;
                                break;
                            }
                        case UploadStatus.Failed:
                            waitNow = false;
                            throw new ZalviRoGoogleApiException(progress.Exception.Message, progress.Exception);
                    }
                    Thread.Sleep(100);
                    progress = insert.GetProgress();
                }
                
                // NOWAIT, the job will be in running state
            }
            catch (Exception)
            {
                throw;
            }


            // The job was only submitted, so the returned BQJob may still be running; its ids are
            // the ones built locally above.
            return new BQJob(this, j.JobReference.JobId, j.JobReference.ProjectId);
        }

        void insert_ResponseReceived(Job job)
        {
            // Writes a line to the attached debugger's output through OutputDebugString.
            ZalviRo.Core.Win32.Kernel.OutputDebugString("Upload response received for job " + job.JobReference.JobId + System.Environment.NewLine);
        }

        void insert_ProgressChanged(IUploadProgress progress)
        {
            // Writes the upload status and bytes sent so far to the debugger output.
            ZalviRo.Core.Win32.Kernel.OutputDebugString(progress.Status.ToString() + " " + progress.BytesSent.ToString() + System.Environment.NewLine);
        }
        //

        private TableReference getTableReference(string datasetOrCompleteTableId, string table = null, string projectId = null)
        {
            // The table id may carry its dataset and project; missing parts come from the
            // arguments, then from the service ProjectId.
            return ZalviRo.Google.BigQuery.InfraStructure.Ids.GetTableReference(datasetOrCompleteTableId, table, projectId, this.ProjectId, false);
        }

        /// <summary>
        /// Copies the source to the end into a gzip file. Row counts are read after the copy, so
        /// the source has seen every row. The GZipStream is disposed before the FileStream, so the
        /// gzip trailer is written before the file is closed.
        /// </summary>
        private static IList<int> compress(Stream src, string target)
        {
            IList<int> numberOfRowsInEachFile = null;
            using (FileStream dst = File.Create(target))
            {
                using (GZipStream srcStream = new GZipStream(dst, CompressionMode.Compress))
                {
                    src.CopyTo(srcStream);
                    if (src is ITextStreamRowsCount)
                    {
                        numberOfRowsInEachFile = (src as ITextStreamRowsCount).GetRowsCount();
                    }
                }
            }
            return numberOfRowsInEachFile;
        }
        #endregion
    }
}
