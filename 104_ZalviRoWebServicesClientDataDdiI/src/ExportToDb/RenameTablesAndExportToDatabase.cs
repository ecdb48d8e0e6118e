using ZalviRo.Data;
using ZalviRo.dordelix.Misc;


using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Data.Common;
using Options = ZalviRo.Data.ExportToSqlTemplateBase<System.Data.IDbConnection, System.Data.IDbCommand>.Options;




namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.ExportToDb
{
    /// <summary>
    /// renames tables and columns if necessary, exports it to database then
    /// </summary>
    public class RenameTablesAndExportToDatabase
    {
        /// <summary>
        /// name of the table to export, with null it is not exported
        /// </summary>
        public string TablesTableName { get; set; }

        /// <summary>
        /// dictionary of tables to export: &lt;table, 0|1|2|null&gt;
        /// 0 : table must be export
        /// 1 : table can be export
        /// 2 : table must never be export
        /// null : take parameter value into account
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> NeededTables { get; set; }

        // renamed datatable name begin with this prefix
        public string Prefix { get; set; }

        // handles the "xxxId" column of expotted datatables
        public Options OptionForTablesTable { get; set; }

        // counter variable with a default to 1
        public int StartIndex { get; set; }

        private D7Sql.Paths.PathMaps renameInfos;

        /// <summary>
        /// max number of row exported by datatable
        /// </summary>
        public int MaxExportedRows { get; set; }
        
        /// <summary>
        /// property
        /// </summary>
        public D7Sql.Paths.PathMaps RenameInfos { get { return renameInfos; } }
        
        /// <summary>
        /// task9112.begin
        /// if true, try a base name that includes the full path used to build db name
        /// </summary>
        private bool tryRenameWithInitialName = false;
        
        /// <summary>
        /// property
        /// </summary>
        public bool TryRenameWithInitialName { get { return this.tryRenameWithInitialName; } set { this.tryRenameWithInitialName = value;  } }
        //task9112.end
        
        private DbConnection cnx;
        
        /// <summary>
        /// pathPrefix used for real name 
        /// </summary>
        private string pathPrefix;
        
        /// <summary>
        /// task9354.begin
        /// </summary>
        private bool dontUseBulkCopy;
        //task9354.end
        
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="cnx">db connection used for export</param>
        /// <param name="pathPrefix">prefix used for all exported tables</param>
        /// <param name="dontUseBulkCopy">when true, bulk copy is not used</param>
        public RenameTablesAndExportToDatabase(DbConnection cnx, string pathPrefix, bool dontUseBulkCopy)
        {
            // One rename map is kept for all calls of Go, so names from earlier exports stay
            // mapped.
            this.renameInfos = new D7Sql.Paths.PathMaps();
            this.cnx = cnx;
            this.pathPrefix = pathPrefix;
            this.dontUseBulkCopy = dontUseBulkCopy;

            // default
            TablesTableName = "<TABLES>";
            NeededTables = null;
            Prefix = "T";
            OptionForTablesTable = Options.Default;
            StartIndex = 1;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ds"></param>
        /// <returns>dictionary &lt;dbName, realName&gt; dataset table names</returns>
        public System.Collections.Generic.Dictionary<string, string> Go(DataSet ds)
        {
            // maps of datatables names
            System.Collections.Generic.Dictionary<string, string> mapDbName2RealName = this.renameInfos.MapDatabaseName2RealName; // : key=new name, value=old name
            System.Collections.Generic.Dictionary<string, string> mapRealName2DbName = this.renameInfos.MapRealName2DatabaseName; // : key=old name, value=new name

            // create a datatable listing all new datatable names
            string tableTableName;
            // nothing to export
            bool dontExport = false;
            if (TablesTableName == null)
            {
                // A table is still built under a placeholder name but never exported.
                tableTableName = "dummy";
                dontExport = true;
            }
            else
                tableTableName = TablesTableName;

            DataTable dt = new DataTable(tableTableName);
            dt.Columns.Add("table_id", typeof(System.String));
            dt.Columns.Add("table_name", typeof(System.String));

            // export new datatables to database
            DataSet exportDs = new DataSet();
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable t = ds.Tables[i];
                bool theConditionn = true;
                if (NeededTables != null)
                    theConditionn = NeededTables.ContainsKey(t.TableName) && NeededTables[t.TableName] != 2;
                if (theConditionn)
                {

                    // clone original datatable
                    DataTable clone = t.Copy();

                    // handle tooLong columns
                    renameTooLongColumns(clone);

                    // get name
                    string realName = clone.TableName;

                    // build unique nhibernate db name
                    string nhName = null;
                    if (this.tryRenameWithInitialName)
                    {
                        // Dots are not kept in database names; for example prefix "42_T" and "a.b"
                        // give "42_T_a_b".
                        nhName = Prefix + "_" + realName.Replace('.', '_');
                        // Names above 128 characters fall back to the numbered form.
                        if (nhName.Length > 128)
                            nhName = null;
                    }
                    if (nhName == null)
                        nhName = Prefix + (i + this.StartIndex).ToString();

                    // save it for further use
                    mapDbName2RealName[nhName] = realName;
                    // A later table with the same real name replaces the earlier mapping.
                    mapRealName2DbName[realName] = nhName;

                    // assign it to cloned datatable
                    clone.TableName = nhName;

                    // add cloned datatable to the dataset that is going to be exported
                    exportDs.Tables.Add(clone);
                }
            }

            // export it
            exportToDatabase(this.cnx, this.pathPrefix, exportDs, Options.Default, this.dontUseBulkCopy, this.MaxExportedRows);

            // export datatable listing new datatable names
            if (!dontExport)
            {
                DataSet listDs = new DataSet();

                // add all rows to this table
                foreach (System.Collections.Generic.KeyValuePair<string, string> pair in mapDbName2RealName)
                    dt.Rows.Add(new object[] { pair.Key, pair.Value });

                // add this table to the dataset
                listDs.Tables.Add(dt);

                // export dataset
                exportToDatabase(this.cnx, this.pathPrefix, listDs, OptionForTablesTable, this.dontUseBulkCopy, this.MaxExportedRows);
            }
            // The returned dictionary is the shared map, not a copy.
            return mapDbName2RealName;
        }

        /// <summary>
        /// RealName is related to the table name by nhibernate rules
        /// </summary>
        /// <param name="s">table name to build real name for</param>
        private string renameTooLongColumn(string s)
        {
            string sRet;
            if (s.Length > 128)
                sRet = s.Substring(s.Length - 128, 128);
            else
                sRet = s;
            this.renameInfos.MapColRealName2ColDatabaseName[s] = sRet;
            return sRet;
        }

        /// <summary>
        /// check is a column name is too long for nhibernate standid(name greater than 128 bytes)
        /// and replace the name with the last 128 bytes if necessary
        /// </summary>
        /// <param name="dt">datatable whose columns are checked</param>
        private void renameTooLongColumns(DataTable dt)
        {
            foreach (DataColumn column in dt.Columns)
            {
                // handle tooLong column names
                string name = column.ColumnName;
                // Names of 128 characters or fewer are left as they are and are not recorded in
                // the map.
                if (name.Length > 128)
                {
                    name = renameTooLongColumn(name);
                    column.ColumnName = name;
                }
            }
        }
        
        /// <summary>
        /// exports dataset
        /// </summary>
        /// <param name="cnx">db connection</param>
        /// <param name="prefix">All datatable alias will be prefixed by this string</param>
        /// <param name="ds">data set to export with renamed datatables</param>
        private static void exportToDatabase(DbConnection cnx, string prefix, DataSet ds, Options options, bool dontUseBulkCopy, int maxExportedRows)
        {
            // task9354.begin
            IExportDataSetToSql exporter;
            // Bulk copy is used through the SQL Server exporter unless it is turned off.
            if (dontUseBulkCopy)
                exporter = new ExportDataSetToSql(cnx);
            else
                exporter = new ExportDataSetToSqlServer(cnx);
            //task9354.end
            exporter.MaxExportedRows = maxExportedRows;
            exporter.Export(ds, prefix, options);
        }

    }
}
