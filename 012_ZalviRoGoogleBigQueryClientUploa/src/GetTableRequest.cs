/*
 * Request data contract identifying a table by project, dataset or complete table id, and table
 * id.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class GetTableRequest : ClientRequest
	{
		[DataMember]
		public string DatasetOrCompleteTableId { get; set; }

		[DataMember]
		public string TableId { get; set; }

		[DataMember]
		public string ProjectId { get; set; }
	}
}
