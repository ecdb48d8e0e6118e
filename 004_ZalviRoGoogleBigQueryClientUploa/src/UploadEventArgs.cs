/*
 * Carries an upload event to COM clients as a flat object with array-typed file lists.
 * FromWCFUploadEventArgs converts a WCF event argument into this form, and UploadService also
 * builds instances directly for its own informational event.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.Jobs;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	[ComVisible(true)]
	[Guid("0B715AAF-8BF4-4EC1-A3A0-E846C3984256")]
	public class UploadEventArgs : IUploadEventArgs
	{
		public UploadEventArgs()
		{
			// Stamps the current local time by default; FromWCFUploadEventArgs then overwrites it
			// with the server's EventTime.
			EventTime = DateTime.Now;
		}
		public static UploadEventArgs FromWCFUploadEventArgs(UploadEventsArgs args)
		{
			// Copies each field one to one; null file lists become empty arrays so COM callers can
			// iterate Files and SkippedFiles without a null check, while non-null lists are copied
			// with ToArray.
			return new UploadEventArgs()
				{
					EventTime = args.EventTime,
					SubscribedEvent = args.SubscribedEvent,
					UploadThreadState = args.UploadThreadState,
					UploadState = args.UploadState,
					UploadErrorMessage = args.UploadErrorMessage,
					Files = args.Files == null ? new string[0] : args.Files.ToArray(),
					SkippedFiles = args.SkippedFiles == null ? new string[0] : args.SkippedFiles.ToArray(),
					ProjectId = args.ProjectId,
					DataSetId = args.DataSetId,
					Table= args.Table,
					JobProjectId = args.JobProjectId,
					JobId = args.JobId,
					JobState = args.JobState,
					JobErrorMessage = args.JobErrorMessage,
				};
		}
		public DateTime EventTime { get; set; }
		public SubscribeTo SubscribedEvent { get; set; }
		public UploadThreadState UploadThreadState { get; set; }
		public UploadState UploadState { get; set; }
		public string UploadErrorMessage { get; set; }
		public string[] Files { get; set; }
		public string[] SkippedFiles { get; set; }
		public string ProjectId { get; set; }
		public string DataSetId { get; set; }
		public string Table { get; set; }
		public string JobProjectId { get; set; }
		public string JobId { get; set; }
		public JobState JobState { get; set; }
		public string JobErrorMessage { get; set; }

		public object Extra { get; set; }
	}

}
