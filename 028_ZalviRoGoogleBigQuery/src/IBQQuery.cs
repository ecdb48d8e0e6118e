/*
 * Disposable query contract tied to an IBQService and its IBQJob; Prepare takes an optional
 * project id and Execute returns a DbDataReader.
 */
using System;
using System.Data.Common;
using ZalviRo.Google.BigQuery.Jobs;

namespace ZalviRo.Google.BigQuery
{
    public interface IBQQuery : IDisposable
    {
        IBQService BQService { get; }
        IBQJob BQJob { get; }
        bool DryRun { get; set; }
        bool UseQueryCache { get; set; }    

        void Prepare(string projectId = null);

        DbDataReader Execute(IWaitCallback waitCallback = null);

    }
}
