/*
 * Request data contract naming the project, the dataset-or-complete table id and the table to act
 * on.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class DropRequest : ClientRequest
	{
		[DataMember]
		public string DatasetOrCompleteTableId { get; set; }

		[DataMember]
		public string TableId { get; set; }

		[DataMember]
		public string ProjectId { get; set; }
	}
}
