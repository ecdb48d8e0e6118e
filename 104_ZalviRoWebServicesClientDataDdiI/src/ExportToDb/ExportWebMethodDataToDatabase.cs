using ZalviRo.Data;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Misc;
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Data.Common;
using Options = ZalviRo.Data.ExportToSqlTemplateBase<System.Data.IDbConnection, System.Data.IDbCommand>.Options;



namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.ExportToDb
{
    /// <summary>
    /// export web method dataset to database
    /// </summary>
    public class ExportWebMethodDataToDatabase
    {
        // base name of the table containing the tables returned as ref parameters
        public const string TablesTableNameBase = "<TABLES>";

        // base name of the table containing the tables names with rows
        public const string TablesTableWithRowsNameBase = "<TABLES_WITH_ROWS>";

        // unique id
        private string uniqueID;

        // helper
        private RenameTablesAndExportToDatabase helperExport;

        // names infos
        private D7Sql.Paths.PathMaps renameInfos;

        // name of the table containing tables of the return value
        private string tablesTableName;

        // name of the table containing all tables with row in the return value
        private string tablesWithRowTableName;

        // a last datatable containing table name with none empty rows
        private DataTable tableWithRowsDt = new DataTable(TablesTableWithRowsNameBase);

        /// <summary>
        /// constructor
        /// export everything
        /// </summary>
        /// <param name="uniqueID">unique id</param>
        /// <param name="cnx">db connexion used for export</param>
        /// <param name="prefix">prefix used  for all parameter tables when export to db</param>
        public ExportWebMethodDataToDatabase(string uniqueID, DbConnection cnx, string prefix, bool dontUseBulkCopy)
        {
            this.helperExport = new RenameTablesAndExportToDatabase(cnx, prefix, dontUseBulkCopy);
            // MaxExportedRows is still its default here; Go copies the current value again before
            // exporting.
            this.helperExport.MaxExportedRows = this.MaxExportedRows;
            this.uniqueID = uniqueID;

        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="tryRenameWithInitialName"></param>
        /// <param name="uniqueID"></param>
        /// <param name="cnx"></param>
        /// <param name="prefix"></param>
        public ExportWebMethodDataToDatabase(bool tryRenameWithInitialName, string uniqueID, DbConnection cnx, string prefix, bool dontUseBulkCopy)
        {
            this.helperExport = new RenameTablesAndExportToDatabase(cnx, prefix, dontUseBulkCopy);
            this.helperExport.TryRenameWithInitialName = tryRenameWithInitialName;
            this.uniqueID = uniqueID;
        }
        
        
        /// <summary>
        /// performs export
        /// </summary>
        /// <param name="parametersDs">parameter dataset</param>
        /// <param name="neededParamTables"></param>
        /// <param name="returnValueDs">return value dataset</param>
        /// <param name="neededTables"></param>
        public void Go(DataSet parametersDs, System.Collections.Generic.Dictionary<string, int> neededParamTables, DataSet returnValueDs, System.Collections.Generic.Dictionary<string, int> neededTables)
        {
            // Copied at each call so a value set after construction reaches the export helper.
            this.helperExport.MaxExportedRows = this.MaxExportedRows;

            // create the final datatable whith tables with non empty rows releaded
            // info
            this.tableWithRowsDt.Columns.Add("table", typeof(System.String));
            // Columns are added on every call, so Go can run only once per instance; a second call
            // throws on the duplicate column.
            this.tableWithRowsDt.Columns.Add("count", typeof(System.Int32));


            // gets names info
            this.renameInfos = this.helperExport.RenameInfos;

            // build the name of the  table containing tables of the return value
            tablesTableName = buildTablesTableName();

            // export parameters
            helperExport.TablesTableName = null;
            // A null TablesTableName keeps the helper from exporting a table list for the
            // parameters.
            exportParameters(parametersDs, neededParamTables);

            // export returnValue
            helperExport.TablesTableName = tablesTableName;
            // Must follow the parameters: both share one rename map, and this call also exports
            // the list of tables, including those of the parameters.
            exportReturnValue(returnValueDs, neededTables);

            // update final datatable with info about tables having non empty rows
            updateDataTableWithTableWithNonEmptyRows(parametersDs);
            updateDataTableWithTableWithNonEmptyRows(returnValueDs);

            // exports this datatable
            exportTablesWithRows();
        }

        /// <summary>
        /// exports parameters
        /// </summary>
        /// <param name="parametersDs"></param>
        private void exportParameters(DataSet parametersDs, System.Collections.Generic.Dictionary<string, int> neededParamTables)
        {
            {
                // X_P1, X_P2...
                helperExport.NeededTables = neededParamTables;
                helperExport.StartIndex = 1;
                // With uniqueID "42" the parameter tables become 42_P1, 42_P2 and so on.
                helperExport.Prefix = buildParameterTablePrefix();
                helperExport.Go(parametersDs);
            }
        }

        /// <summary>
        /// builds parameter table prefix
        /// </summary>
        /// <returns></returns>
        private string buildParameterTablePrefix()
        {
            return this.uniqueID + "_P";
        }

        /// <summary>
        /// build the name of the table containing tables of the return value
        /// </summary>
        /// <returns></returns>
        private string buildTablesTableName()
        {
            // For example "42_<TABLES>"; the same id keeps names of different calls apart.
            return this.uniqueID + "_" + TablesTableNameBase;
        }

        /// <summary>
        /// exports returned value
        /// </summary>
        /// <param name="returnValueDs"></param>
        private void exportReturnValue(DataSet returnValueDs, System.Collections.Generic.Dictionary<string, int> neededTables)
        {
            helperExport.NeededTables = neededTables;
            // The list of returned tables is exported without an id column.
            helperExport.OptionForTablesTable = Options.Default;
            helperExport.StartIndex = 1;
            helperExport.Prefix = buildValueTablePrefix();
            helperExport.Go(returnValueDs);

            // store alias of final table containing tables of the return value
            renameInfos.MapRealName2DatabaseName[TablesTableNameBase] = helperExport.TablesTableName;
            // Both directions are mapped so the list table can be found by its base name or its
            // database name.
            renameInfos.MapDatabaseName2RealName[helperExport.TablesTableName] = TablesTableNameBase;
        }

        /// <summary>
        /// builds value table prefix
        /// </summary>
        /// <returns></returns>
        private string buildValueTablePrefix()
        {
            // With uniqueID "42" the returned tables become 42_T1, 42_T2 and so on.
            return this.uniqueID + "_T";
        }

        /// <summary>
        /// the datatable listing tables with non empty rows is currently not exported
        /// </summary>
        private void exportTablesWithRows()
        {
        }

        /// <summary>
        /// update final datatable with info about tables having non empty rows
        /// </summary>
        /// <param name="ds"></param>
        private void updateDataTableWithTableWithNonEmptyRows(DataSet ds)
        {
            // Only tables with at least one row are listed, with their row count.
            foreach (DataTable dt in ds.Tables)
                if (dt.Rows.Count > 0)
                    tableWithRowsDt.Rows.Add(new object[] { dt.TableName, dt.Rows.Count });
        }
        
        /// <summary>
        /// property
        /// </summary>
        public string UniqueID { get { return this.uniqueID; } }
        
        /// <summary>
        /// property
        /// </summary>
        public string TablesTableName { get { return this.tablesTableName; } }
        
        /// <summary>
        /// property
        /// </summary>
        public string TablesWithRowTableName { get { return this.tablesWithRowTableName; } }
        
        /// <summary>
        /// property
        /// </summary>
        public D7Sql.Paths.PathMaps RenameInfos { get { return renameInfos; } }
        
        /// <summary>
        /// property
        /// </summary>
        public int MaxExportedRows { get; set; }

    }
}
