/*
 * Wraps a table-metadata response received over the WCF service and exposes its size, row count,
 * timestamps and identifiers as read-only properties that read from the wrapped response on every
 * access.
 */
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	public class TableInformations : ITableInformations
	{
		private ZalviRo.Google.BigQuery.Client.Upload.WCF.GetTableResponse tableInformations { get; set; }
		public TableInformations(ZalviRo.Google.BigQuery.Client.Upload.WCF.GetTableResponse tableInformations) { this.tableInformations = tableInformations; }

		public long NumBytes { get { return tableInformations.NumBytes; } }
		public long NumRows { get { return tableInformations.NumRows; } }
		public DateTime CreationTime { get { return tableInformations.CreationTime; } }
		public DateTime LastModifiedTime { get { return tableInformations.LastModifiedTime; } }
		public string DatasetId { get { return tableInformations.DatasetId; } }
		public string TableId { get { return tableInformations.TableId; } }
		public string ProjectId { get { return tableInformations.ProjectId; } }

		/// <summary>
		/// Extra is independent of the response and holds whatever the caller assigns.
		/// </summary>
		public object Extra { get; set; }
	}
}
