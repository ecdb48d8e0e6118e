/*
 * Data for a job-completion notification. EventTime is stamped with local DateTime.Now at
 * construction, and the raiser fills in the other properties.
 */
using System;
using ZalviRo.Google.BigQuery.Jobs;

namespace ZalviRo.Google.BigQuery.Client.Jobs.Events {

  public class JobCompletedEventArgs : EventArgs {

    public JobCompletedEventArgs() {
      this.EventTime = DateTime.Now;
    }

    public DateTime EventTime { get; set; }
    public IBQJob Job { get; set; }
    public JobState State { get; set; }
    public Exception Exception { get; set; }
    public object Extra { get; set; }

  }

}
