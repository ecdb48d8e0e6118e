/*
 * Reports an upload thread's new state and any exception, stamped with local time when the args
 * are created.
 */
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload.Events
{
    public class UploadThreadEventArgs : EventArgs
    {
        public UploadThreadEventArgs()
        {
            EventTime = DateTime.Now;
        }

        public DateTime EventTime { get; set; }
        public UploadThreadState State { get; set; }
        public Exception Exception { get; set; }
    }
}
