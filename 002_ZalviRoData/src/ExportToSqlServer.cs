/*
 * Loads data into a SQL Server table with SqlBulkCopy, reading rows from the helper's data reader.
 * With the LockTable option, one transaction covers both the table setup done by startExport and
 * the copy, and it is committed or rolled back at the end; TableLock instead asks bulk copy for a
 * table lock. A SqlRowsCopied handler records progress and aborts the copy for a row limit or
 * Cancel. The abort then becomes a quiet end, a cancel exception or a rethrow. CreateTable adds
 * column captions as MS_Description properties, and the error-number checks tell the base class
 * when a database or object is missing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Globalization;
using ZalviRo.Data.SqlServer;
using ZalviRo.Data.Reader;

namespace ZalviRo.Data {
    public class ExportToSqlServer : ExportToSqlTemplateBase<SqlConnection, SqlCommand>, IExportToSql {
		public ExportToSqlServer(SqlConnection cnx) : base(cnx) {
			BatchSize = 100;
		}

		public long LastTotalRowsCopied { get; private set; }
		public string LastExportedTable { get; private set; }

		/// <summary>
		/// Rows per bulk-copy batch; 100 unless it is set after construction.
		/// </summary>
		public int BatchSize { get; set; }

		/// <summary>
		/// Exports data to a Sql table using Bulk-Copy (super fast).
		/// </summary>
		/// <param name="exportToSqlHelper">
		/// Object that encapsulates the data to export and other information
		/// </param>
		/// <param name="sqlTableName">
		/// Name of the SQL table to export to. It's of the format [schemaName].[tableName] (i.e. it includes the schema)
		/// </param>
		/// <param name="options_enum">
		/// Given flags on how to perform the export
		/// </param>
		public void Export(IExportToSqlHelper exportToSqlHelper,
			string sqlTableName,
			Enum options_enum) {

	        // Reset on each call so the properties describe only this export.
	        LastTotalRowsCopied = 0;
			LastExportedTable = sqlTableName;

			ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options options = (ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options)(object)options_enum;

			using (new SetResetCultureInfo()) {
				SqlTransaction tr = null;
				if (((System.Enum)options).HasFlag((Enum)ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options.LockTable)) {
					tr = cnx.BeginTransaction("SampleTransaction");
				}

				try {
					if (!startExport(exportToSqlHelper, sqlTableName, (ExportToSqlOptions)options, tr)) {
						return;
					}

					IDataReader rdr = exportToSqlHelper.GetDataReader(iDataColumnsExtraInfos);

					// A non-blank source comment from the reader becomes the table's
					// MS_Description extended property.
					if (rdr is IDataReaderExtensions) {
						string comment = ((IDataReaderExtensions)rdr).SourceObjectComment;
						if (!string.IsNullOrWhiteSpace(comment)) {
							ZalviRo.Data.SqlServer.Helper.SetObjectExtendedProperty(
								cmd,
								"Table",
								sqlTableName,
								comment,
								"MS_Description"
								);
						}
					}

					try {
						SqlBulkCopyOptions sqlBulkCopyOptions = SqlBulkCopyOptions.Default;
						if (((Enum)options).HasFlag((Enum)ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options.TableLock)) {
							sqlBulkCopyOptions |= SqlBulkCopyOptions.TableLock;
						}


						SqlBulkCopy bulkData = new SqlBulkCopy(cnx, sqlBulkCopyOptions, tr);
						bulkData.SqlRowsCopied += new SqlRowsCopiedEventHandler(bulkData_SqlRowsCopied);
						bulkData.NotifyAfter = MaxExportedRows;
						// The handler runs every 100 rows, so the limit is checked in steps of
						// 100: with MaxExportedRows 250, the abort comes at the notification for
						// 300 rows.
						bulkData.NotifyAfter = 100;

						bulkData.BatchSize = BatchSize;
						bulkData.BulkCopyTimeout = 300;
						bulkData.DestinationTableName = sqlTableName;
						bulkData.WriteToServer(rdr);
						bulkData.Close();
						// tr is set to null once committed, so the outer handler does not roll it
						// back.
						if (tr != null) {
							tr.Commit();
							tr = null;
						}
						// After a full copy, the count comes from the bulk copy itself rather than
						// from the last notification.
						LastTotalRowsCopied = ZalviRo.Data.SqlServer.Helper.RowsCopiedCount(bulkData);
					}
					catch (OperationAbortedException) {
						if (tr != null) {
							// A reached row limit keeps the table setup and the rows copied so far,
							// as an export without LockTable does; a cancel or other abort rolls back.
							if (MaxExportedRows > 0 && !Cancel) {
								tr.Commit();
							}
							else {
								tr.Rollback();
							}
							tr = null;
						}
						// When a row limit is set, an abort without Cancel is taken as reaching the
						// limit and ends quietly; otherwise it becomes a cancel exception, or is rethrown.
						if (MaxExportedRows <= 0 || Cancel) {
							if (Cancel) {
								throw new ZalviRoDataException("Export of [" + sqlTableName + "] cancelled", ZalviRoDataExceptionEnum.ExportToSqlCancelled);
							}
							throw;
						}

						//DO NOTHING
					}
					catch (Exception ex) {
						throw;
					}
					finally {
						rdr.Close();
					}
				}
				catch (Exception ex) {
					// Any failure in setup, copy or abort handling rolls back a transaction that
					// is still open, then rethrows.
					if (tr != null) {
						tr.Rollback();
						tr = null;
					}
					throw;
				}
			}
		}

		void bulkData_SqlRowsCopied(object sender, SqlRowsCopiedEventArgs e) {
			// The limit is checked before Cancel. Setting Abort makes WriteToServer stop with
			// OperationAbortedException, and LastTotalRowsCopied keeps the value recorded before
			// the abort.
			if (MaxExportedRows > 0 && e.RowsCopied > MaxExportedRows) {
				e.Abort = true;
				return;
			}
			if (Cancel) {
				e.Abort = true;
				return;
			}
			LastTotalRowsCopied = e.RowsCopied;
		}

	    public override bool CreateTable(IExportToSqlHelper exportToSqlHelper, string sqlTableName) {
	        return CreateTable(exportToSqlHelper, sqlTableName, null);
	    }

        /// <summary>
        /// When the base call returns true, each column with a non-blank Caption gets that caption
        /// as its MS_Description, inside the same transaction.
        /// </summary>
        public override bool CreateTable(IExportToSqlHelper exportToSqlHelper, string sqlTableName, IDbTransaction transaction) {
            bool willDropObject = base.CreateTable(exportToSqlHelper, sqlTableName, transaction);
            if (willDropObject) {
                using (var cmd = cnx.CreateCommand()) {
                    cmd.Transaction = (SqlTransaction)transaction;
                    for (var i = 0; i < exportToSqlHelper.Columns.Count; i++) {
                        var column = exportToSqlHelper.Columns[i];
                        if (!String.IsNullOrWhiteSpace(column.Caption)) {
                            ZalviRo.Data.SqlServer.Helper.SetObjectOrColumnExtendedProperty(
                                cmd,
                                "Table",
                                sqlTableName,
                                column.ColumnName,
                                column.Caption,
                                "MS_Description"
                                );
                        }
                    }
                }
            }
            return willDropObject;
        }

	    protected override bool IsNonExistingDatabaseException(Exception ex) {
            return ex.IsOrContainsSqlExceptionAndSpecificErrorNumber(SqlServer.ErrorNumber.NonExistingDatabase, true);
        }

        /// <summary>
        /// A missing object, missing permissions on it and an invalid object name all count as
        /// non-existing.
        /// </summary>
        protected override bool IsNonExistingObjectException(Exception ex) {
            return 
                ex.IsOrContainsSqlExceptionAndSpecificErrorNumber(SqlServer.ErrorNumber.NonExistingObjectOrNoPermissionsOnObject, true) ||
                ex.IsOrContainsSqlExceptionAndSpecificErrorNumber(SqlServer.ErrorNumber.InvalidObjectName, true);
        }

        protected override bool IsNOTNonExistingDatabaseException(Exception ex) {
            return !IsNonExistingDatabaseException(ex);
        }

        protected override bool IsNOTNonExistingObjectException(Exception ex) {
            return !IsNonExistingObjectException(ex);
        }
    }
}
