using ZalviRo.Google.BigQuery.Client.Upload.Schedule;
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Schedule
{
    /// <summary>
    /// The following are 2 implementation of the Interface that retuns true after specified time interval otr when triggered directly
    /// into teh base implementation
    /// </summary>

    class UploadsShouldBePerformedWithManualTriggering : IUploadsShouldBePerformed
    {
        IUploadsShouldBePerformed inner;
        Boolean triggerASAP;

        public UploadsShouldBePerformedWithManualTriggering(IUploadsShouldBePerformed inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Repeated triggers before the next poll collapse into a single upload.
        /// </summary>
        public void Trigger()
        {
            lock (this)
            {
                this.triggerASAP = true;
            }
        }

        public bool ShouldUploadNow()
        {
            lock (this)
            {
                // A pending trigger is consumed by exactly one call, and that call neither asks
                // nor advances the inner schedule.
                if (this.triggerASAP)
                {
                    this.triggerASAP = false;
                    return true;
                }
            }
            return inner.ShouldUploadNow();
        }

        public void SetLastUploadDate(DateTime dt)
        {
            inner.SetLastUploadDate(dt);
        }
    }
}
