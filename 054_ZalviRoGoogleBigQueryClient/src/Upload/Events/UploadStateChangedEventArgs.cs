/*
 * Carries an upload state change to handlers, stamped with local time at construction; besides the
 * new state it holds the uploaded and skipped CSV settings, the media upload settings, the job and
 * any exception.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.Client.Upload.Events
{
    public class UploadStateChangedEventArgs : EventArgs
    {
        public UploadStateChangedEventArgs()
        {
            EventTime = DateTime.Now;
        }

        public DateTime EventTime { get; set; }
        public UploadState UploadState { get; set; }
        public IList<IUploadSettings> CSVFilesSettings { get; set; }
        public IList<IUploadSettings> SkippedCSVFilesSettings { get; set; }

        public IBQUploadMediaSettings BQUploadSettings { get; set; }

        public IBQJob Job { get; set; }
        public Exception Exception { get; set; }
    }
}
