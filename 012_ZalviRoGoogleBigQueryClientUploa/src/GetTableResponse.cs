/*
 * Response data contract describing one table: its project, dataset and table ids, its size in
 * bytes, its row count, and its creation and last-modified times.
 */
using System;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class GetTableResponse : ClientResponse
	{
		[DataMember]
		public string DatasetId { get; set; }

		[DataMember]
		public string TableId { get; set; }

		[DataMember]
		public string ProjectId { get; set; }

		[DataMember]
		public long NumBytes { get; set; }

		[DataMember]
		public long NumRows { get; set; }

		[DataMember]
		public DateTime CreationTime { get; set; }

		[DataMember]
		public DateTime LastModifiedTime { get; set; }
	}
}
