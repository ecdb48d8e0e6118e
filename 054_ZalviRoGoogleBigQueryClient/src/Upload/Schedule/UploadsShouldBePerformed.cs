/*
 * Reports an interval trigger as due when no upload date has been recorded yet, or when strictly
 * more than IntervalInMinutes have passed since that date. With an interval of 5 and a last upload
 * at 10:00, 10:05:00 is not due and 10:05:01 is.
 */
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload.Schedule
{
   public class UploadsShouldBePerformed : IUploadsShouldBePerformed
   {
      public UploadsShouldBePerformed()
      {
      }

      public UploadsShouldBePerformed(int intervalInMinutes)
      {
         IntervalInMinutes = intervalInMinutes;
      }

      public int IntervalInMinutes { get; set; }

      private DateTime? lastUploadDate = null;

      public bool ShouldUploadNow()
      {
         var now = DateTime.Now;
         return lastUploadDate == null ||
            (now - (DateTime)lastUploadDate).TotalMinutes > IntervalInMinutes;
      }

      public void SetLastUploadDate(DateTime lastUploadDate)
      {
         this.lastUploadDate = lastUploadDate;
      }
   }
}
