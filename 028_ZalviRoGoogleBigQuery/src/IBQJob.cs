/*
 * Contract for a job known by project and job id; its result is read through CheckJobResult,
 * optionally waiting under an IWaitCallback.
 */
using System.Data.Common;
using ZalviRo.Google.BigQuery.Jobs;
using ZalviRo.Google.BigQuery.Schema;

namespace ZalviRo.Google.BigQuery
{
    public interface IBQJob
    {
        IBQService BQService { get; }
        string ProjectId { get; }
        string JobId { get; }

        DbDataReader CheckJobResult(out string state,
            bool wait = true,
            IWaitCallback waitCallback = null);
        JobsDataTable ToJobsDataTable();

    }
}
