using System;
using System.Data;

namespace ZalviRo.Data {
	public class ExportDataSetToSql : IExportDataSetToSql {
		protected IDbConnection cnx;

		public int MaxExportedRows {
			get;
			set;
		}

		public ExportDataSetToSql(IDbConnection cnx) {
			this.cnx = cnx;
		}

		/// <summary>
		/// Exports a DataSet to a Sql database.
		/// </summary>
		/// <param name="ds">DataSet with the data to export</param>
		/// <param name="prefix">
		/// Optional prefix (e.g. a schema name) put in front of each output table name,
		/// separated by a '.'.
		/// </param>
		/// <param name="options">
		/// Given flags on how to perform the export
		/// </param>
		public void Export(DataSet ds, string prefix, Enum options_enum) {
		    // The enum must be an ExportToSqlTemplateBase Options value, or the cast throws.
		    ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options options = (ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options)(object)options_enum;

			foreach (DataTable dt in ds.Tables) {
				IExportDataTableToSql dataTableExporter = createDataTableToSqlExporter();

				string tableName = Helper.QuoteSqlServerIdentifier(dt.TableName);
				// A null or empty prefix leaves the quoted table name without a schema part.
				if (prefix != null && prefix != "") {
				    tableName = Helper.BuildPath(prefix, tableName,'.',true);
				}

				dataTableExporter.Export(dt, tableName, options);
			}
		}

		/// <summary>
		/// Override to change the per-table exporter; a new one is created for each table so
		/// settings do not carry over.
		/// </summary>
		protected virtual IExportDataTableToSql createDataTableToSqlExporter() {
			ExportDataTableToSql exporter = new ExportDataTableToSql(cnx);
			((IExportDataTableToSql)exporter).MaxExportedRows = this.MaxExportedRows;
			return exporter;
		}
	}
}
