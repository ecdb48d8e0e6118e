/*
 * Streams rows from an IExportToSqlHelper into a SQL table with one parameterized insert per row,
 * inside SetResetCultureInfo. startExport prepares the target and can end the export early by
 * returning false. The statement and its @param1..@paramN parameters are built from the helper's
 * columns. The helper's reader, given the column extra infos, then supplies the values.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Globalization;


namespace ZalviRo.Data {
	public class ExportToSql : ExportToSqlTemplateBase<IDbConnection, IDbCommand>, IExportToSql {
        public ExportToSql(IDbConnection cnx) : base(cnx) {
		}

		public void Export(IExportToSqlHelper exportToSqlHelper,
			string sqlTableName,
			Enum options_enum) {
	        Options options = (Options) (object) options_enum;

            using (new SetResetCultureInfo()) {
				if (!startExport(exportToSqlHelper, sqlTableName, options)) {
					return;
				}


                StringBuilder sbInsert = new StringBuilder();
                sbInsert.Append("insert into " + sqlTableName + " (");

                StringBuilder sbFields = new StringBuilder();
                StringBuilder sbParams = new StringBuilder();

				int indexParam = 1;
				// Reader values are read by position, so the reader's columns must come in the
				// same order as Columns.
				foreach (DataColumn column in exportToSqlHelper.Columns) {
					string quotedColName = Helper.QuoteSqlServerIdentifier(column.ColumnName);
                    sbFields.Append(quotedColName);

					string paramName = "param" + indexParam++;
					sbParams.Append("@" + paramName);

					IDbDataParameter param = cmd.CreateParameter();
					param.ParameterName = "@" + paramName;
					cmd.Parameters.Add(param);


					if (column.ColumnName != exportToSqlHelper.Columns[exportToSqlHelper.Columns.Count - 1].ColumnName) {
                        sbFields.Append(", ");
                        sbParams.Append(", ");
                    }
                }
                sbInsert.Append(sbFields.ToString() + ") ");

                sbInsert.Append("values (");
                sbInsert.Append(sbParams.ToString() + ") ");

                int totalCount = 0;
                int exportedRows = 0;


                IDataReader rdr = exportToSqlHelper.GetDataReader(iDataColumnsExtraInfos);
                
                while (rdr.Read()) {
					// Cancel is checked before each row; once it is set, the next row read ends
					// the export with an ExportToSqlCancelled exception instead of being inserted.
					if (Cancel) {
						throw new ZalviRoDataException("Export of [" + sqlTableName+ "] cancelled", ZalviRoDataExceptionEnum.ExportToSqlCancelled);
					}
					 
                    // A positive MaxExportedRows stops reading after that many rows; zero or less
                    // reads to the end.
                    if (MaxExportedRows > 0) {
                        if (exportedRows >= MaxExportedRows) {
                            break;
                        }
                        exportedRows++;
                    }

                    int i = 0;
                    int indexPParam = 1;
					// The command text is set again for each row; the parameter objects stay and
					// only their values change.
					cmd.CommandText = sbInsert.ToString();
					foreach (DataColumn column in exportToSqlHelper.Columns) {
						string paramName = "param" + indexPParam++;

						((IDbDataParameter)cmd.Parameters["@" + paramName]).Value
							= convertDataTableValueToObjectForParameter(rdr[i], i);

                        i++;
                    }

					totalCount++;
					int l = totalCount % 100;
					try {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex) {
						throw ex;
                    }
                }

            }
        }
	}
}
