/*
 * Event data contract sent for upload activity. It records which subscribed event fired, the
 * upload thread and upload states, the files involved and the files skipped, and the target
 * project, dataset and table. It also holds the BigQuery job's id, state and error message, plus
 * row counts for each file. The Exception constructor fills only AllErrorMessages, and the caller
 * sets the other fields.
 */
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.Jobs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class UploadEventsArgs : ClientEventArgs
	{
		/// <summary>
		/// Collects job error texts into AllErrorMessages only for ZalviRoGoogleApiException whose
		/// JobErrors and Errors are both set; any other exception leaves it null.
		/// </summary>
		public UploadEventsArgs(Exception ex) : this() {
			if (ex != null && ex is ZalviRoGoogleApiException)
            {
                ZalviRoGoogleApiException zalviro = ex as ZalviRoGoogleApiException;
                if (zalviro.JobErrors != null && zalviro.JobErrors.Errors != null)
                {
                    this.AllErrorMessages = zalviro.JobErrors.ToStringList().ToArray();
                }
            }
        }

		#region Properties
		/// <summary>
		/// Declares its own EventTime, which hides ClientEventArgs.EventTime. The parameterless
		/// constructor sets this one to DateTime.Now after the base constructor has set its own.
		/// </summary>
		[DataMember]
		public DateTime EventTime { get; set; }
		[DataMember]
		public SubscribeTo SubscribedEvent { get; set; }
		[DataMember]
		public UploadThreadState UploadThreadState { get; set; }
		[DataMember]
		public UploadState UploadState { get; set; }
        [DataMember]
        public string UploadErrorMessage { get; set; }

		[DataMember]
		public IList<string> Files { get; set; }

		[DataMember]
		public IList<string> SkippedFiles { get; set; }

		[DataMember]
		public string ProjectId { get; set; }

		[DataMember]
		public string DataSetId { get; set; }

		[DataMember]
		public string Table { get; set; }

		[DataMember]
		public string JobProjectId { get; set; }

		[DataMember]
		public string JobId { get; set; }

		[DataMember]
		public JobState JobState { get; set; }

		[DataMember]
		public string JobErrorMessage { get; set; }

		[DataMember]
		public string[] AllErrorMessages { get; set; }
		#endregion
		#region Constructors
		/// <summary>
		/// The Exception constructor chains here first, so every instance gets both timestamps even
		/// when ex is null.
		/// </summary>
		public UploadEventsArgs() : base() { this.EventTime = DateTime.Now; }
		#endregion

		[DataMember]
		public IList<int> NumberOfRowsInEachFile { get; set; }

		[DataMember]
		public object Extra { get; set; }
	}
}
