/*
 * Uses the same export loop, but each table is written by ExportToSqlServer, so the connection
 * must be a SqlConnection or the cast in createSqlExporter throws.
 */
using System.Data;
using System.Data.SqlClient;

namespace ZalviRo.Data.Reader.Reusable {
	public class ExportIDataReaderSetToSqlServer : ExportIDataReaderSetToSql {
		public ExportIDataReaderSetToSqlServer(IDbConnection cnx) : base(cnx) {
		}

		protected override IExportToSql createSqlExporter() {
			ExportToSqlServer toRet = new ExportToSqlServer((SqlConnection)cnx);
			((IExportToSql)toRet).MaxExportedRows = MaxExportedRows;
			return toRet;
		}
	}
}
