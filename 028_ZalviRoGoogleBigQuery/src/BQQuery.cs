/*
 * Runs one SQL query through the BigQuery jobs API and returns its rows as a DbDataReader. The
 * constructors fill a QueryRequest and fix the project the job runs in. Prepare turns the request
 * into a jobs request once. Execute runs that request, records the job, and picks where the rows
 * come from: the response itself, the job's destination table, or a wait on the unfinished job.
 */
using System;
using System.Data.Common;
using System.Linq;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.Jobs;
using ZalviRo.Google.BigQuery.Query;
using Google.Apis.Bigquery.v2.Data;
using Google.Apis.Bigquery.v2;
using Google.Apis.Services;
using System.Security;
using Google.Apis.Util;
using System.Web;


namespace ZalviRo.Google.BigQuery
{
	internal class
	BQQuery : IBQQuery
	{
		private QueryRequest qr;
		string projectId;
		/// <summary>
		/// Built lazily by Prepare and then reused, so the project given to the first Prepare call
		/// sticks for later executions.
		/// </summary>
		JobsResource.QueryRequest qr2;

		public
		BQQuery(IBQService bqService, string query, DatasetReference defaultDataSet, string projectId = null)
		{
			this.BQService = bqService;
			this.qr = new QueryRequest();

			if (defaultDataSet != null) {
				this.qr.DefaultDataset = defaultDataSet;
			}
			this.qr.Query = query;

			// A null project falls back to the service's project; an explicit one overrides it for
			// job creation.
			if (projectId == null) {
				this.projectId = bqService.ProjectId;
				return;
			}

			this.projectId = projectId;
		}

		public
		BQQuery(IBQService bqService, string query, string defaultDataSetProjectId, string defaultDataSet, string projectId = null) : this(bqService, query, new DatasetReference() { ProjectId = defaultDataSetProjectId, DatasetId = defaultDataSet }, projectId)
		{
		}

		public
		BQQuery(IBQService bqService, string query, string defaultDataSet, string projectId = null) : this(bqService, query, bqService.ProjectId, defaultDataSet, projectId)
		{
		}

		/// <summary>
		/// The cast picks the DatasetReference constructor, since a bare null would be ambiguous
		/// with the string overloads.
		/// </summary>
		public
		BQQuery(IBQService bqService, string query, string projectId = null) : this(bqService, query, (DatasetReference)null, projectId)
		{
		}

		public IBQService BQService { get; private set; }
		public IBQJob BQJob { get; private set; }

		public bool DryRun {
			get {
				return qr.DryRun.GetValueOrDefault();
			}
			set {
				qr.DryRun = value;
			}
		}

		public bool UseQueryCache {
			get {
				// An unset cache flag reads as true, while an unset DryRun reads as false.
				return qr.UseQueryCache.GetValueOrDefault(true);
			}
			set {
				qr.UseQueryCache = value;
			}
		}

		public void
		Prepare(string projectId = null)
		{
			if (qr2 == null) {
				if (projectId == null) {
					projectId = this.projectId;
				}
				var jobs = BQService.BigqueryServiceProvider.GetBigQuery().Jobs;
				this.qr2 = jobs.Query(qr, projectId);
			}
		}

		public DbDataReader Execute(IWaitCallback waitCallback = null)
		{
			BQService.BigqueryServiceProvider.GetBigQuery();
			this.Prepare();

			var r1 = qr2.Execute();

			var bqJob = new BQJob(BQService, r1.JobReference, projectId);
			this.BQJob = bqJob;

			if (r1.JobComplete.HasValue && r1.JobComplete.Value) {
				long dummy;
				// Fewer rows came back than the total, e.g. TotalRows "250000" with 100000 rows,
				// so the whole result is read from the job's destination table instead.
				if (long.TryParse(r1.TotalRows, out dummy) && r1.Rows != null && r1.Rows.Count < dummy) {
					var tr = bqJob.getJob().Configuration.Query.DestinationTable;
					return BQService.ReadTable(tr.DatasetId, tr.TableId, tr.ProjectId);
				}

				return new BQDataReader(BQService, r1);
			}

			if (r1.JobReference == null) {
				throw new System.ApplicationException("The query is still executing but there was no JobReference to use to wait for the query to be finished.");
			}


			// The job is still running: block until it ends, passing waitCallback along, and
			// return the reader the check yields.
			string errorMessage;
			var jobStatus = bqJob.CheckJobResult(out errorMessage, wait: true, waitCallback: waitCallback);
			
			return jobStatus;
		}

		public void
		Dispose()
		{

		}
	}
}
