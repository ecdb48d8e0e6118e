using System.Data;
using System.Runtime.InteropServices;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	/// <summary>
	/// Where and how one CSV file is uploaded: made by CreateSettings, handed back to AddSettings.
	/// </summary>
	[ComVisible(true)]
	public interface IUploadSettings
	{
		string FilePath { get; }
		string DatasetId { get; }
		string TableId { get; }
		string ProjectId { get; }
		SqlDbType[] FieldTypes { get; set; }
		FieldCompatibilityCheckMode FieldCompatibilityCheckMode { get; set; }
		object Extra { get; set; }
	}
}
