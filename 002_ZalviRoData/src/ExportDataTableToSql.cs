/*
 * Writes a DataTable into a SQL table one row at a time with a parameterized insert, inside
 * SetResetCultureInfo. startExport runs before the empty check, so its setup happens even for a
 * table with no rows. The statement names every column once, as in insert into T (a, b) values
 * (@param1, @param2), with each column name quoted by Helper. The parameters are created once and
 * then refilled by position for each row.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ZalviRo.dordelix.Globalization;

namespace ZalviRo.Data {
        public class ExportDataTableToSql : ExportDataTableToSqlTemplateBase<IDbConnection, IDbCommand>, IExportDataTableToSql {

        public ExportDataTableToSql(IDbConnection cnx) : base(cnx) {
        }

        public void Export(DataTable dt, string sqlTableName, Enum options_enum) {
            Options options = (Options)(object)options_enum;

            using (new SetResetCultureInfo()) {
                startExport(dt, sqlTableName, options);

                if (dt.Rows.Count == 0) {
                    return;
                }

                StringBuilder sbInsert = new StringBuilder();
                sbInsert.Append("insert into " + sqlTableName + " (");

                StringBuilder sbFields = new StringBuilder();
                StringBuilder sbParams = new StringBuilder();

				int indexParam = 1;
                foreach (DataColumn column in dt.Columns) {
                    string quotedColName = Helper.QuoteSqlServerIdentifier(column.ColumnName);
                    sbFields.Append(quotedColName);

					string paramName = "param" + indexParam++;
                    sbParams.Append("@" + paramName);

					IDbDataParameter param = cmd.CreateParameter();
					param.ParameterName = "@" + paramName;

					cmd.Parameters.Add(param);

                    // Separators go after every column except the one whose name equals the last
                    // column's name.
                    if (column.ColumnName != dt.Columns[dt.Columns.Count - 1].ColumnName) {
                        sbFields.Append(", ");
                        sbParams.Append(", ");
                    }
                }
                sbInsert.Append(sbFields.ToString() + ") ");

                sbInsert.Append("values (");
                sbInsert.Append(sbParams.ToString() + ") ");

                int totalCount = 0;
                int totalRows = dt.Rows.Count;
                String totalRowsAsString = totalRows.ToString();
                int exportedRows = 0;
                foreach (DataRow row in dt.Rows) {
                    // A positive MaxExportedRows caps the rows inserted: with 2 and five rows, two
                    // inserts run; zero or less exports every row.
                    if (MaxExportedRows > 0) {
                        if (exportedRows >= MaxExportedRows) {
                            break;
                        }
                        exportedRows++;
                    }

                    int i = 0;
					int indexPParam = 1;
					cmd.CommandText = sbInsert.ToString();
					// Value i goes to @param(i+1), the same order in which the statement listed
					// the columns.
					foreach (DataColumn column in dt.Columns) {
						string paramName = "param" + indexPParam++;

					    ((IDbDataParameter)cmd.Parameters["@"+paramName]).Value =
					        convertDataTableValueToObjectForParameter(row[i], i);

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
