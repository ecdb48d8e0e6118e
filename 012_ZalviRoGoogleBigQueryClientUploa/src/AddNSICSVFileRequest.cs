using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	/// <summary>
	/// Adds the column names and an archive directory to the base CSV request.
	/// </summary>
	[DataContract]
	public class AddNSICSVFileRequest : AddCSVFileRequest
	{
		[DataMember]
		public IList<string> FieldNames { get; set; }

		/// <summary>
		/// The path to the directory where the file is to be moved upon successful upload.
		/// </summary>
		[DataMember]
		public string ArchiveDirectory { get; set; }
	}
}
