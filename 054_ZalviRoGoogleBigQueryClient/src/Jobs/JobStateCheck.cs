/*
 * Polls one job's state through the service on behalf of the watcher and remembers the outcome.
 * GetState fetches the job, reads the first row of its data table, and maps the state column to a
 * JobState, which the completion test may override. A completed job with an error string gets a
 * ZalviRoGoogleApiException in Exception.
 */
using System;
using ZalviRo.Google.BigQuery.Client.Jobs.Events;
using ZalviRo.Google.BigQuery.Jobs;
using ZalviRo.Google.BigQuery.Schema;

namespace ZalviRo.Google.BigQuery.Client.Jobs {
  internal class JobStateCheck : IJobStateCheck {

    private IBQService bqService ;
    private IJobStateWatchSettings iJobStatusWatchSettings;

    public JobStateCheck(
      IBQService bqService,
      IJobStateWatchSettings iJobStatusWatchSettings
    ) {
      this.bqService = bqService;
      this.iJobStatusWatchSettings = iJobStatusWatchSettings;
    }

    JobState lastState = JobState.Zero;

    public JobState GetState() {

      // Completed is final: later calls return at once without fetching. So the completion
      // callback below fires only on the first call that sees completion.
      if (lastState == JobState.Completed) {
        return lastState;
      }

      this.BQJob = bqService.GetJob(iJobStatusWatchSettings.JobId, iJobStatusWatchSettings.ProjectId);
      // Expects at least one row; an empty table throws here, and the watcher turns that into
      // Unknown.
      var jobsRow = BQJob.ToJobsDataTable().Rows[0];
      lastState = BigQuery.Jobs.Misc.String2JobState(
          dordelix.Strings.Helper.EmptyIfNull(jobsRow[BigQuery.Schema.Misc.JobStateColumnName], false)
      );

      string strError = null;
      if (BigQuery.Jobs.Misc.IsJobCompleted(jobsRow, out strError)) {
        lastState = JobState.Completed;

        if (strError != null && !ZalviRo.Data.Helper.IsNullOrDBNull(strError)) {
#pragma warning disable 252
          var jobErrors = jobsRow[BigQuery.Schema.Misc.JobErrorsColumnName] as JobErrors;
#pragma warning restore 252
          this.Exception = new ZalviRoGoogleApiException(jobErrors, strError.ToString());
        }

      }
      // The callback receives this check as its sender and the settings' Extra object.
      if (
        (lastState == JobState.Completed) &&
        (iJobStatusWatchSettings.OnJobCompleted != null)
      ) {
        iJobStatusWatchSettings.OnJobCompleted(this, new JobCompletedEventArgs {
          Job = BQJob,
          Exception = Exception,
          Extra = iJobStatusWatchSettings.Extra
        });
      }

      return lastState;

    }

    public IBQJob BQJob { get; private set; }
    public Exception Exception { get; private set; }

  }

}
