/*
 * Internal IUploadSettings implementation holding a file path, the target project, dataset and
 * table, a SQL type for each column and a compatibility check mode; the settings contracts list it
 * as a KnownType.
 */
using ZalviRo.Google.BigQuery;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	internal class UploadSettings : IUploadSettings
	{
		#region Properties
		[DataMember]
		public string FilePath { get; set; }

		[DataMember]
		public string DatasetId { get; set; }

		[DataMember]
		public string TableId { get; set; }

		[DataMember]
		public string ProjectId { get; set; }

		[DataMember]
		public IList<SqlDbType> FieldTypes { get; set; }

		[DataMember]
		public FieldCompatibilityCheckMode FieldCompatibilityCheckMode { get; set; }

		#endregion
	}
}
