/*
 * Event data for an upload: it records the local time the object was created, the project and job
 * identifiers, the settings used, row counts for each file and a free-form extra object.
 */
using System;
using System.Collections.Generic;


namespace ZalviRo.Google.BigQuery.Events
{
    public class InternalUploadEventArgs : EventArgs
    {
        public InternalUploadEventArgs()
        {
            this.EventTime = DateTime.Now;
        }
        public DateTime EventTime { get; set; }
        public string ProjectId { get; set; }
        public string JobId { get; set; }
        public IBQUploadMediaSettings Settings { get; set; }
        public IList<int> NumberOfRowsInEachFile { get; set; }
        public object Extra { get; set; }
    }
}
