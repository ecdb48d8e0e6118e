/*
 * Request data contract carrying a single string, serialized under the member name String.
 */
using System;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class PingRequest : ClientRequest
	{
		#region Properties
		[DataMember]
		public string String { get; set; }
		#endregion
	}
}
