/*
 * Decides when the next periodic upload is due by rounding the last upload time down to the
 * interval's grid and adding one interval.
 */
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload.Schedule
{
    public class UploadsShouldBePerformed : IUploadsShouldBePerformed
    {
        int intervalInMinutes;
        DateTime nextUploadTime;

        public UploadsShouldBePerformed(int intervalInMinutes)
        {
            this.intervalInMinutes = intervalInMinutes;
            SetLastUploadDate(DateTime.Now);
        }

        /// <summary>
        /// When an upload is due, the next time is computed from now, so missed slots are not made
        /// up.
        /// </summary>
        public bool ShouldUploadNow()
        {
            DateTime now = DateTime.Now;
            bool retVal = now >= nextUploadTime;
            if (retVal)
            {
                SetLastUploadDate(now);
            }
            return retVal;
        }

        /// <summary>
        /// Under 60 minutes the time is floored to a multiple of the interval within the hour: an
        /// interval of 15 at 10:37 floors to 10:30, so the next upload is at 10:45. From 60 up the
        /// time is floored to the hour and whole hours are added, so 90 at 10:37 gives 11:00. An
        /// interval of 0 throws DivideByZeroException here.
        /// </summary>
        public void SetLastUploadDate(DateTime dt)
        {
            if (intervalInMinutes >= 60)
            {
                nextUploadTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0).AddHours(intervalInMinutes / 60);
            }
            else
            {
                int min = (dt.Minute / intervalInMinutes) * intervalInMinutes;
                nextUploadTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, min, 0).AddMinutes(intervalInMinutes);
            }
        }

    }
}
