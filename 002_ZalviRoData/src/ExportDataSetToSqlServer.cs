/*
 * Exports each DataSet table through the SQL Server bulk-copy exporter; the connection is cast to
 * SqlConnection, so any other connection type fails with InvalidCastException.
 */
using System.Data.SqlClient;
using System.Data;

namespace ZalviRo.Data {
	public class ExportDataSetToSqlServer : ExportDataSetToSql, IExportDataSetToSql {

		public ExportDataSetToSqlServer(IDbConnection cnx) : base(cnx) {
		}

		protected override IExportDataTableToSql createDataTableToSqlExporter() {
			ExportDataTableToSqlServer exporter = new ExportDataTableToSqlServer((SqlConnection)cnx);
			((IExportDataTableToSql)exporter).MaxExportedRows = this.MaxExportedRows;
			return exporter;
		}

	}
}
