/*
 * Decides when a watched job is due for another state poll. The first ShouldCheckNow records the
 * current time and answers true. Later calls answer true once IntervalInSeconds have passed since
 * LastCheckDate, which the watcher moves forward via SetLastCheckDate after each pass.
 */
using System;

namespace ZalviRo.Google.BigQuery.Client.Jobs {

  public interface IJobShouldBeChecked : System.Runtime.Serialization.ISerializable {
    bool ShouldCheckNow(IJobStateWatchSettings iJobStateWatchSettings);
    void SetLastCheckDate(DateTime dt);
  }

  public class JobShouldBeChecked : IJobShouldBeChecked {

    public DateTime? LastCheckDate { get; set; }
    public int IntervalInSeconds { get; set; }

    public JobShouldBeChecked() {
      this.IntervalInSeconds = 60;
    }

    public JobShouldBeChecked(int intervalInSeconds) {
      this.IntervalInSeconds = intervalInSeconds;
    }

    public bool ShouldCheckNow(IJobStateWatchSettings iJobStateWatchSettings) {

      if (!LastCheckDate.HasValue) {

        LastCheckDate = DateTime.Now;
        return true;

      }
      else {

        // With the default of 60, 59.9 seconds since the last check gives false and 60 gives true.
        // An interval of 0 or less is always due.
        if (((DateTime.Now - LastCheckDate.Value).TotalSeconds >= IntervalInSeconds)) {
          return true;
        }
        else {
          return false;
        }

      }

    }

    public void SetLastCheckDate(DateTime dt) {
      LastCheckDate = dt;
    }

    /// <summary>
    /// Serializes both properties under their own property names.
    /// </summary>
    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      info.AddValue(nameof(this.LastCheckDate), this.LastCheckDate);
      info.AddValue(nameof(this.IntervalInSeconds), this.IntervalInSeconds);
    }

  }

}
