/*
 * Data contract for a request that names a CSV file and the BigQuery project, dataset-or-complete
 * table id and table it targets, with a SQL type for each column and an untyped extra value.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class AddCSVFileRequest : ClientRequest
	{
		[DataMember]
		public string FilePath { get; set; }

		[DataMember]
		public string DatasetOrCompleteTableId { get; set; }

		[DataMember]
		public string TableId { get; set; }

		[DataMember]
		public string ProjectId { get; set; }

		[DataMember]
		public IList<SqlDbType> FieldTypes { get; set; }

		[DataMember]
		public object Extra { get; set; }
	}
}
