/*
 * Request data contract naming a project, a dataset or complete table id, and a table id.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class CreateSettingsRequest : ClientRequest
	{
		#region Properties
		[DataMember]
		public string DatasetOrCompleteTableId { get; set; }

		[DataMember]
		public string TableId { get; set; }

		[DataMember]
		public string ProjectId { get; set; }
		#endregion

	}
}
