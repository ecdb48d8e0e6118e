using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	/// <summary>
	/// One table's size and dates, as GetTable returns them.
	/// </summary>
	[ComVisible(true)]
	public interface ITableInformations
	{
		long NumBytes { get; }
		long NumRows { get; }
		DateTime CreationTime { get; }
		DateTime LastModifiedTime { get; }
		string DatasetId { get; }
		string TableId { get; }
		string ProjectId { get; }
		object Extra { get; set; }
	}
}
