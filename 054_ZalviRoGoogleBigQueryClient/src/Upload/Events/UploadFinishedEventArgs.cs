/*
 * Carries the result of an upload to event handlers: the local time the args were built, the CSV
 * settings uploaded or skipped, the job, and any exception.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.Client.Upload.Events
{
    public class UploadFinishedEventArgs : EventArgs
    {
        public UploadFinishedEventArgs()
        {
            EventTime = DateTime.Now;
        }

        public DateTime EventTime { get; set; }
        public IList<IUploadSettings> CSVFilesSettings { get; set; }
        public IList<IUploadSettings> SkippedCSVFilesSettings { get; set; }
        public IBQJob Job { get; set; }
        public Exception Exception { get; set; }
    }
}
