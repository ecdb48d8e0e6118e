using System;
using ZalviRo.Google.BigQuery.Client.Upload.Schedule;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Schedule
{
    /// <summary>
    /// The following are 2 implementation of the Interface that retuns true after specified time interval otr when triggered directly
    /// into teh base implementation
    /// </summary>
    
    class UploadsShouldBePerformed : IUploadsShouldBePerformed
    {
        int intervalInSeconds;
        DateTime nextUploadTime;

        public UploadsShouldBePerformed(int intervalInSeconds)
        {
            this.intervalInSeconds = intervalInSeconds;
            // Construction counts as an upload, so the first true comes one full interval after
            // creation, not at once.
            this.SetLastUploadDate(DateTime.Now);
        }

        public bool ShouldUploadNow()
        {
            DateTime now = DateTime.Now;
            bool retval = now >= this.nextUploadTime;
            if (retval)
            {
                // The next slot is counted from now, so a late poll yields one true rather than a
                // burst.
                SetLastUploadDate(now);
            }
            return retval;
        }

        public void SetLastUploadDate(DateTime dt)
        {
            nextUploadTime = dt.AddSeconds(this.intervalInSeconds);
        }
    }
}
