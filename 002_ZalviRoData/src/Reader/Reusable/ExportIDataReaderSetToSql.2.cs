/*
 * Exports each reader of a DataReaderSet as one SQL table over a shared connection, creating a
 * fresh exporter for each reader. The exporter in use is kept in currentExporter under a lock, so
 * setting Cancel during an export reaches the export in progress as well as every later one.
 */
using System;
using System.Data;

namespace ZalviRo.Data.Reader.Reusable {
	public class ExportIDataReaderSetToSql : IExportIDataReaderSetToSql {
		private IExportToSql currentExporter = null;

		private bool cancel;
		public bool Cancel {
			get {
				return cancel;
			}
			set {
				cancel = value;
				lock(this) {
					if(currentExporter != null) {
						currentExporter.Cancel = cancel;
					}
				}
			}
		}

		protected IDbConnection cnx;

		public ExportIDataReaderSetToSql(IDbConnection cnx) {
			this.cnx = cnx;
		}

		public void Export(DataReaderSet ds, bool willReuseReaders, string prefix, Enum options_enum) {
			ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options options = (ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options)(object)options_enum;

			foreach(IReusableDataReader dt in ds.Readers) {
				IExportToSql exporter = createSqlExporter();
				exporter.Cancel = cancel;
				lock(this) {
					currentExporter = exporter;
				}
				try {
					// The table name is quoted before any prefix is joined on, so the prefix stays
					// outside the quotes.
					string tableName = Helper.QuoteSqlServerIdentifier(dt.TableName);
					if(prefix != null && "" != prefix) {
						tableName = Helper.BuildPath(prefix, tableName, '.', true);
					}

					IExportToSqlHelper helper = new IExportToSqlHelperImpl(dt, willReuseReaders);

					exporter.Export(helper, tableName, (Enum)options);
				}
				finally {
					lock(this) {
						currentExporter = null;
					}
				}
			}
		}

		public int MaxExportedRows { get; set; }

		protected virtual IExportToSql createSqlExporter() {
			return new ExportToSql(cnx) { MaxExportedRows = MaxExportedRows };
		}
	}
}
