/*
 * Bit flags naming the server events a client subscribes to. Values combine with bitwise OR, and
 * Zero, None and Nothing all mean no events.
 */
using System;
using ZalviRo.Google.BigQuery.Client.Data.Ddi;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
    [Flags]
    public enum SubscribeTo
    {
        Zero = 0,
        // the names the clients (030, 004) and UploadService give to Zero and All
        None = Zero,
        Nothing = Zero,

        FileUploadStateChanged = 0x1,

        FileUploadFinished = 0x2,

        /// <summary>
        /// File events use bits 0x1 and 0x2, job events 0x10 to 0x40, and thread and submission
        /// events 0x100 and up.
        /// </summary>
        UploadJobChecked = 0x10,

        UploadJobStateChanged = 0x20,

        UploadJobCompleted = 0x40,

        UploadThreadEvents = 0x100,

        FilesSubmitted = 0x200,

        InternalUploadStarting = 0x400,

        /// <summary>
        /// int.MaxValue sets bits 0 to 30, so All contains every flag defined above.
        /// </summary>
        All = int.MaxValue,
        Everything = All
    }
}
