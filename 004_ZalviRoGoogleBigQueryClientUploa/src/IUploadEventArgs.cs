using System;
using System.Runtime.InteropServices;
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.Jobs;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	/// <summary>
	/// One event of the upload service, as COM subscribers receive it.
	/// </summary>
	[ComVisible(true)]
	public interface IUploadEventArgs
	{
		DateTime EventTime { get; }
		SubscribeTo SubscribedEvent { get; }
		UploadThreadState UploadThreadState { get; }
		UploadState UploadState { get; }
		string UploadErrorMessage { get; }
		string[] Files { get; }
		string[] SkippedFiles { get; }
		string ProjectId { get; }
		string DataSetId { get; }
		string Table { get; }
		string JobProjectId { get; }
		string JobId { get; }
		JobState JobState { get; }
		string JobErrorMessage { get; }
		object Extra { get; set; }
	}
}
