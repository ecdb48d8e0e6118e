/*
 * Defines what the job watcher needs per job: resolved project and job ids, a JobShouldBeChecked
 * that decides when to poll, an IJobStateCheck that does the poll, an optional completion callback
 * and caller data. Every constructor chains into the last one. That constructor resolves the ids
 * and, when no check is given, builds a JobStateCheck bound to this settings object.
 */
using System;
using ZalviRo.Google.BigQuery.Client.Jobs.Events;

namespace ZalviRo.Google.BigQuery.Client.Jobs {

  /// <summary>
  /// After GetState returns, BQJob and Exception describe that same call, and the watcher thread
  /// reads them in that order.
  /// </summary>
  public interface IJobStateCheck {
    global::ZalviRo.Google.BigQuery.Jobs.JobState GetState();
    IBQJob BQJob { get; }
    Exception Exception { get; }
  }

  public interface IJobStateWatchSettings {
    string ProjectId { get; set; }
    string JobId { get; set; }
    IJobShouldBeChecked JobShouldBeChecked { get; set; }
    IJobStateCheck JobStateCheck { get; set; }
    JobCompletedEventHandler OnJobCompleted { get; set; }
    object Extra { get; set; }
  }

  public class JobStateWatchSettings : IJobStateWatchSettings {

    public string ProjectId { get; set; }
    public string JobId { get; set; }
    public IJobShouldBeChecked JobShouldBeChecked { get; set; }
    public IJobStateCheck JobStateCheck { get; set; }
    public JobCompletedEventHandler OnJobCompleted { get; set; }
    public object Extra { get; set; }

    /// <summary>
    /// Interval-based overload: wraps intervalInSeconds in a new JobShouldBeChecked and leaves
    /// Extra null.
    /// </summary>
    public JobStateWatchSettings(
      IBQService bqService,
      string jobIdOrCompleteJobId,
      int intervalInSeconds,
      IJobStateCheck jobStateCheck = null, // if null, a default is created based on the BQJob
      string projectId = null
    ) : this(
      null,
      bqService,
      jobIdOrCompleteJobId,
      new JobShouldBeChecked(intervalInSeconds),
      jobStateCheck,
      projectId
    ) {
    }

    public JobStateWatchSettings(
      IBQJob job,
      int intervalInSeconds,
      IJobStateCheck jobStateCheck = null // if null, a default is created based on the BQJob
    ) : this(
      null,
      job.BQService,
      job.JobId,
      new JobShouldBeChecked(intervalInSeconds),
      jobStateCheck,
      job.ProjectId
    ) {

    }

    public JobStateWatchSettings(
      object extra,
      IBQJob job,
      int intervalInSeconds,
      IJobStateCheck jobStateCheck = null // if null, a default is created based on the BQJob
    ) : this(
      extra,
      job.BQService,
      job.JobId,
      new JobShouldBeChecked(intervalInSeconds),
      jobStateCheck,
      job.ProjectId
    ) {

    }

    public JobStateWatchSettings(
      object extra,
      IBQService bqService,
      string jobIdOrCompleteJobId,
      IJobShouldBeChecked jobShouldBeChecked,
      IJobStateCheck jobStateCheck = null, // if null, a default is created based on the BQJob
      string projectId = null
    ) {

      this.Extra = extra;

      // GetJobReference receives the given id, the explicit project id and the service's own
      // project id. ProjectId and JobId come only from its result.
      var jobReference = BigQuery.InfraStructure.Ids.GetJobReference(jobIdOrCompleteJobId, projectId, bqService.ProjectId);
      this.ProjectId = jobReference.ProjectId;
      this.JobId = jobReference.JobId;
      this.JobShouldBeChecked = jobShouldBeChecked;
      // The default check keeps a reference to this object and reads JobId, ProjectId and
      // OnJobCompleted only when GetState runs. So an OnJobCompleted assigned after construction
      // still fires.
      if (jobStateCheck == null) {
        jobStateCheck = new JobStateCheck(bqService, this);
      }
      this.JobStateCheck = jobStateCheck;

    }

  }
}
