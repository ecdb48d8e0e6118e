/*
 * Runs a background thread that polls every registered job and raises events with the results.
 * Each pass of Run copies the registered settings under lock(this), asks each one's
 * JobShouldBeChecked whether it is due, and calls its JobStateCheck outside the lock. This way
 * slow fetches and event handlers never block AddJob. Results are merged back under the lock:
 * completed jobs are dropped, and the others keep their latest state for change detection.
 */
using System;
using System.Collections.Generic;
using System.Security.Authentication.ExtendedProtection;
using System.Threading;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Win32;
using ZalviRo.Google.BigQuery.Client.Jobs.Events;
using ZalviRo.Google.BigQuery.Jobs;

namespace ZalviRo.Google.BigQuery.Client.Jobs {
  /// <summary>
  /// 
  /// See https://cloud.google.com/bigquery/docs/jobs_list#api
  ///     Get information about a job 
  /// </summary>
  public class JobsStateWatcherThread : IDisposable {

    // https://cloud.google.com/bigquery/docs/jobs_list#end-to-end
    //    if the status of a request is DONE, then stop checking its status

    public Thread Thread { get; set; }

    /// <summary>
    /// Run waits on this with a one-second timeout between passes. Stop sets it and nothing resets
    /// it, so the loop exits at its next wait.
    /// </summary>
    private ManualResetEvent StopEvent = new ManualResetEvent(false);

    /// <summary>
    /// Watched settings mapped to their last seen state, guarded by lock(this). Keys use the
    /// settings' own equality. For JobStateWatchSettings, which defines no Equals, that is
    /// reference identity, so two instances for one job are both watched.
    /// </summary>
    private Dictionary<IJobStateWatchSettings, Info> mapSettingsToJobInfo = new Dictionary<IJobStateWatchSettings, Info>();

    public static JobsStateWatcherThread Create(bool start = true) {
      var objJobListDone = new JobsStateWatcherThread();

      var ts = new ThreadStart(
          objJobListDone.Run
      );
      objJobListDone.Thread = new Thread(ts);


      if (start) {
        objJobListDone.Thread.Start();
      }

      return objJobListDone;
    }

    /// <summary>
    /// A new Info holds JobState's default value. The first check's state is compared with that
    /// value to decide whether OnJobStateChanged fires.
    /// </summary>
    private class Info {
      public JobState LastState { get; set; }
      public DateTime LastCheckDate { get; set; }
    }

    public event Events.JobCompletedEventHandler OnJobCompleted;

    public event Events.JobStateChangedEventHandler OnJobStateChanged;

    public event Events.JobStateCheckedEventHandler OnJobStateChecked;

    public void Stop(bool waitForThreadToEnd = true) {

      StopEvent.Set();

      if (waitForThreadToEnd) {
        Thread.Join();
      }

    }

    /// <summary>
    /// Re-adding a key that is already present keeps its stored Info. Entries added during a pass
    /// are picked up on the next one.
    /// </summary>
    public void AddJob(IJobStateWatchSettings jobStateWatchSettings) {
      lock (this) {
        if (!mapSettingsToJobInfo.ContainsKey(jobStateWatchSettings)) {
          mapSettingsToJobInfo[jobStateWatchSettings] = new Info();
        }
      }
    }

    private class StateAndBQJob {
      public JobState JobState { get; set; }
      public IBQJob Job { get; set; }
      public Exception Exception { get; set; }
    }

    private void Run() {
      // WaitOne returns false when the second elapses, which starts a pass, and true once
      // StopEvent is set, which ends the loop.
      while (!StopEvent.WaitOne(1000)) {

        try {

          var idsToRemove = new List<IJobStateWatchSettings>();
          var iJobStatusWatchSettingsList = new List<IJobStateWatchSettings>();

          // get a copy under lock
          lock (this) {
            // Copying the keys lets the pass enumerate them without the lock while AddJob changes
            // the dictionary.
            iJobStatusWatchSettingsList.AddRange(mapSettingsToJobInfo.Keys);
          }

          var jobsShouldBeChecked = new HashSet<IJobShouldBeChecked>();

          var mapFileToStateAndBQJob = new Dictionary<string, StateAndBQJob>();

          // contains new states, after release of lock...
          var tempMapSettingsToJobInfo = new Dictionary<IJobStateWatchSettings, Info>();

          // now, shouldBeChecked is invoked outside of lock
          foreach (var iJobStatusWatchSettings in iJobStatusWatchSettingsList) {
            if (iJobStatusWatchSettings.JobShouldBeChecked.ShouldCheckNow(iJobStatusWatchSettings)) {

              // Memo key built from the resolved ids. For example, ProjectId p1 and JobId j7 give
              // p1.j7, so a second settings object for that job reuses this pass's result and its
              // own check is not called.
              var fileId = iJobStatusWatchSettings.ProjectId + "." + iJobStatusWatchSettings.JobId;

              // get a copy under lock
              JobState jobState;
              lock (this) {
                // Only Run removes keys, and it does so later in the pass, so every snapshot key
                // is still present here. The value read is the state from before this check.
                jobState = mapSettingsToJobInfo[iJobStatusWatchSettings].LastState;
              }

              var state = JobState.Unknown;
              IBQJob bqJob = null;
              Exception exception = null;

              if (!mapFileToStateAndBQJob.TryGetValue(fileId, out var stateAndBqJob)) {

                try {
                  // If GetState throws, the job counts as Unknown with no job or exception
                  // attached.
                  state = iJobStatusWatchSettings.JobStateCheck.GetState();
                  bqJob = iJobStatusWatchSettings.JobStateCheck.BQJob;
                  exception = iJobStatusWatchSettings.JobStateCheck.Exception;
                }
                catch (Exception) {
                  state = JobState.Unknown;
                }
              }
              else {
                state = stateAndBqJob.JobState;
                bqJob = stateAndBqJob.Job;
                exception = stateAndBqJob.Exception;
              }

              jobsShouldBeChecked.Add(iJobStatusWatchSettings.JobShouldBeChecked);

              mapFileToStateAndBQJob[fileId] = new StateAndBQJob { JobState = state, Job = bqJob, Exception = exception };

              if (OnJobStateChecked != null) {
                // A throwing subscriber cannot abort the pass for the remaining jobs. The sender
                // here is the settings object.
                try {
                  OnJobStateChecked(iJobStatusWatchSettings, new Events.JobStateCheckedEventArgs {
                    State = state,
                    Job = bqJob,
                    Exception = exception,
                    Extra = iJobStatusWatchSettings.Extra
                  });
                }
                catch (Exception) {
                  // ignored
                }
              }

              if (state != jobState && OnJobStateChanged != null) {
                try {
                  OnJobStateChanged(iJobStatusWatchSettings, new JobStateChangedEventArgs {
                    State = state,
                    Job = bqJob,
                    Exception = exception,
                    Extra = iJobStatusWatchSettings.Extra
                  });
                }
                catch (Exception) {
                  // ignored
                }

              }

              // A completed job is dropped from the watch list, and OnJobCompleted fires with the
              // watcher as sender. A default JobStateCheck has already invoked the settings' own
              // OnJobCompleted inside GetState.
              if (state == JobState.Completed) {

                idsToRemove.Add(iJobStatusWatchSettings);

                if (OnJobCompleted != null) {
                  try {
                    OnJobCompleted(this, new Events.JobCompletedEventArgs {
                      State = state,
                      Job = bqJob,
                      Exception = exception,
                      Extra = iJobStatusWatchSettings.Extra
                    });
                  }
                  catch (Exception) {
                    // ignored
                  }
                }
              }
              else {
                // schedule for update under lock...
                tempMapSettingsToJobInfo[iJobStatusWatchSettings] =
                    new Info() { LastCheckDate = DateTime.Now, LastState = state };
              }

            }
          }

          // now we are getting back under lock to update data structure
          lock (this) {

            // One timestamp for all due checkers, so intervals are counted from the end of the
            // pass.
            var now = DateTime.Now;

            // for the ones that were checked, update the LastCheckDate
            foreach (var jobShouldBeChecked in jobsShouldBeChecked) {
              jobShouldBeChecked.SetLastCheckDate(now);
            }

            // remember: it can contain new items! We need to add only to existing ones...
            foreach (var iJobStatusWatchSettings in idsToRemove) {
              mapSettingsToJobInfo.Remove(iJobStatusWatchSettings);
            }

            // update checked jobs by setting their new check date
            foreach (var kvp in tempMapSettingsToJobInfo) {
              if (mapSettingsToJobInfo.ContainsKey(kvp.Key)) {
                mapSettingsToJobInfo[kvp.Key] = kvp.Value;
              }
            }

          }

        }
        catch (Exception ex) {
          // Any exception that escapes the pass, for example from ShouldCheckNow, goes to the
          // debugger output and skips this pass's merge step.
          Kernel.OutputDebugString(ex.Message);
        }

      }
    }

    public void Dispose() {
      Stop(true);
    }

  }
}
