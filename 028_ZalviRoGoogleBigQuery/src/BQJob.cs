/*
 * Represents one BigQuery job by project id and job id, and reads its status fresh from the
 * service on every call. CheckJobResult polls the job once a second until it is DONE. A finished
 * query job then yields a data reader: over the first result page when that page holds every row,
 * or over the whole destination table when it does not. Any other finished job type yields null. A
 * job that finished with an error raises ZalviRoGoogleApiException.
 */
using System;
using System.Data.Common;
using System.Threading;
using Google.Apis.Bigquery.v2;
using Google.Apis.Bigquery.v2.Data;
using ZalviRo.Google.BigQuery.Jobs;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.Query;
using ZalviRo.Google.BigQuery.Schema;

namespace ZalviRo.Google.BigQuery
{
    internal class BQJob : IBQJob
    {
        /// <summary>
        /// BQService must be assigned before getJobReference runs, because resolving the id falls
        /// back to BQService.ProjectId when neither the id nor projectId carries a project.
        /// </summary>
        internal BQJob(BQService bqService, string jobIdOrCompleteJobId, string projectId)
        {
            this.BQService = bqService;

            var jref = this.getJobReference(jobIdOrCompleteJobId, projectId);

            this.ProjectId = jref.ProjectId;
            this.JobId = jref.JobId;
        }
        /// <summary>
        /// Takes an already resolved reference, so no id parsing happens here and projectId is not
        /// read.
        /// </summary>
        internal BQJob(IBQService bqService, JobReference jref, string projectId)
        {
            this.BQService = bqService;

            this.ProjectId = jref.ProjectId;
            this.JobId = jref.JobId;
        }

        public IBQService BQService { get; private set; }
        public string ProjectId { get; private set; }
        public string JobId { get; private set; }
        public DbDataReader CheckJobResult(out string state, bool wait = true, IWaitCallback waitCallback = null)
        {
            return this.checkJobResult(out state, wait, waitCallback);
        }

        /// <summary>
        /// Makes one Jobs.Get call and returns a one-row JobsDataTable named after the job id.
        /// </summary>
        public JobsDataTable ToJobsDataTable()
        {
            var job = this.getJob();
            var schm = new JobsDataTable();
            schm.TableName = this.JobId;
            var row = Schema.Misc.CreateJobsCatalogDataRow(schm, job);
            schm.Rows.Add(row);
            return schm;
        }

        /// <summary>
        /// Not cached: each call is a separate Jobs.Get request, so the status it returns is
        /// current.
        /// </summary>
        internal Job getJob()
        {
            var svc = this.BQService.BigqueryServiceProvider.GetBigQuery();
            var job = svc.Jobs.Get(this.ProjectId, this.JobId).Execute();
            return job;
        }


        /// <summary>
        /// Each turn of the loop fetches the job and copies its state into the out parameter, so a
        /// caller that does not wait still learns the state, for example RUNNING.
        /// </summary>
        private DbDataReader checkJobResult(out string state, bool wait, IWaitCallback waitCallback)
        {
            state = string.Empty;
            var w1 = System.Environment.TickCount;

            while (true)
            {
                var j = getJob();

                var w2 = System.Environment.TickCount;

                state = j.Status.State;
                if (j.Status.State == "DONE")
                {
                    if(j.Status.ErrorResult != null)
                    {
                        // A job that is DONE but carries an error result throws here instead of
                        // returning a reader.
                        throw new ZalviRoGoogleApiException(j.Status.ErrorResult);
                    }
                    if (j.Configuration.Query != null)
                    { 
                        var svc = this.BQService.BigqueryServiceProvider.GetBigQuery();
                        
                        var queryResults = svc.Jobs.GetQueryResults(this.ProjectId, this.JobId).Execute();
                        
                        {
                            long totalRows;
                            // Example: TotalRows "5000" with 1000 rows in Rows means the first
                            // page is partial, so the whole destination table is read instead.
                            // When TotalRows does not parse, the first page is returned as it
                            // stands.
                            if(long.TryParse(queryResults.TotalRows, out totalRows))
                            { 
                                if((queryResults.Rows == null ? 0 : queryResults.Rows.Count) < totalRows)
                                {
                                    var tableReference = j.Configuration.Query.DestinationTable;
                                    return this.BQService.ReadTable(tableReference.DatasetId, tableReference.TableId, tableReference.ProjectId);
                                }
                            }
                            return new BQDataReader(this.BQService, queryResults);
                        }
                    }
                    // Copy and load jobs have no query configuration and end here with null.
                    return null;
                }
                else
                {
                    if(waitCallback != null)
                    {
                        // Cancellation is checked once per poll, before the sleep, so it takes
                        // effect within about a second.
                        if(waitCallback.CancelWait())
                        {
                            throw new OperationCanceledException("Canceled by user.");
                        }
                    }
                    // With wait false the method returns null after one check whenever the job is
                    // not yet DONE.
                    if(!wait)
                    {
                        break;
                    }
                    // Fixed one-second poll with no overall time limit; the loop ends only on
                    // DONE, cancellation, an exception or wait being false.
                    Thread.Sleep(1000);
                }
            }
            return null;
        }

        private JobReference getJobReference(string jobIdOrCompleteJobId, string projectId)
        {
            return Ids.GetJobReference(jobIdOrCompleteJobId, projectId, this.BQService.ProjectId);
        }
    }
}
