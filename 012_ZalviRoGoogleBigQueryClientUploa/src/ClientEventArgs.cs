/*
 * Base data contract for events sent to clients, stamped with the local time when it is
 * constructed.
 */
using System;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class ClientEventArgs
	{
		#region Properties
		[DataMember]
		public DateTime EventTime { get; set; }
		#endregion
		#region Constructors
		public ClientEventArgs() {
			this.EventTime = DateTime.Now;
		}
		#endregion

	}
}
