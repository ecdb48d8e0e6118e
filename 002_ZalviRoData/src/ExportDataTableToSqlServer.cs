/*
 * Bulk-copies a DataTable into SQL Server by wrapping it in an IExportToSqlHelperImplWithDataTable
 * and handing it to the inherited ExportToSqlServer.Export.
 */
using System;
using System.Data.SqlClient;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Globalization;

namespace ZalviRo.Data {
    public class ExportDataTableToSqlServer : ExportToSqlServer, IExportDataTableToSql {

        public ExportDataTableToSqlServer(SqlConnection cnx) : base(cnx) { }

        public void Export(System.Data.DataTable dt, string sqlTableName, Enum options) {
            IExportToSqlHelper helper = new IExportToSqlHelperImplWithDataTable(dt);

			base.Export(helper, sqlTableName, options);
        }
    }
}
