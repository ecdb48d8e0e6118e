/*
 * Stages the result sets of an SQL execution into a database and records how staged table and
 * column names map back to the originals. Executor.Go resets the per-run collections and runs the
 * base executor. On each data-set event, the override builds a RenameTablesAndExportToDatabase on
 * the helper's connection, gives it a per-level name prefix and runs it. It then stores the
 * resulting PathMaps both on that level's TablesFieldsAndCriterias and in MapLevelTree2PathMaps.
 * Cancel flows from Executor to the active renamer and from there to its active exporter, each
 * handoff guarded by a lock on the owning object.
 */
using System;
using System.Collections.Generic;
using ZalviRo.D7Sql.Arguments.Execute;
using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.Data;
using ZalviRo.Data.Reader.Reusable;
using System.Data;
using System.Data.Common;
using ZalviRo.D7Sql.Arguments.Paths;

namespace ZalviRo.D7Sql.Arguments.Execute.Export
{
    public class Executor: ZalviRo.D7Sql.Arguments.Execute.Executor
    {
        public Executor(IExecutorHelper executorHelper)
        {
            this.executorHelper = executorHelper;
        }
        IExecutorHelper executorHelper;

        /// <summary>
        /// Not null only while a level is being exported. Reads and writes happen under lock(this),
        /// so the Cancel setter can forward the flag to it.
        /// </summary>
        private RenameTablesAndExportToDatabase currentRenameTablesAndExportToDatabase = null;

        private bool cancel = false;
        public bool Cancel
        {
            get { return cancel; }
            set
            {
                cancel = value;
                lock (this)
                {
                    if (currentRenameTablesAndExportToDatabase!=null)
                        currentRenameTablesAndExportToDatabase.Cancel = cancel;
                }
            }
        }

        /// <summary>
        /// Keyed by level in SQL. A level exported twice in one run keeps only its last PathMaps.
        /// </summary>
        MapLevelTree2PathMaps mapLevelTree2PathMaps;

        public MapLevelTree2PathMaps MapLevelTree2PathMaps
        {
            get { return mapLevelTree2PathMaps; }
        }

        /// <summary>
        /// One entry per level whose export produced a holder. Entries are added in a finally
        /// block, so levels that failed mid-export are listed too.
        /// </summary>
        IList<TempTablesHolderAndCleaner> tempTablesHolderAndCleanerList;

        public IList<TempTablesHolderAndCleaner> TempTablesHolderAndCleanerList
        {
            get { return tempTablesHolderAndCleanerList; }
        }


        /// <summary>
        /// Both collections are replaced before the base run, so after Go they describe only this
        /// run.
        /// </summary>
        public override
        IMapLevelInSqlToTablesFieldsAndCriterias Go(IExecuteImpl executor, object extraForExecutor, IExtractData extractData,ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias parametersMapLevelInSqlToTablesFieldsAndCriterias
            )
        {
            mapLevelTree2PathMaps = new MapLevelTree2PathMaps();
            tempTablesHolderAndCleanerList = new List<TempTablesHolderAndCleaner>();

            return base.Go(executor, extraForExecutor, extractData, parametersMapLevelInSqlToTablesFieldsAndCriterias);

        }

        protected override MapLevelInSqlToTablesFieldsAndCriterias allocateMapLevelInSqlToTablesFieldsAndCriterias()
        {
            return new MapLevelInSqlToT_F_And_C();
        }

        protected override void manageOnDataSetEvent(DataReaderSet ds, string levelInSql,
            ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias,
            IDictionary<string, IReusableDataReader> mapTableAliasInFieldsAndCriterias2GeneratedDataTable,
                object extra)
        {
            // The base handling runs first; the staging below happens after it.
            base.manageOnDataSetEvent(ds, levelInSql, tablesFieldsAndCriterias, mapTableAliasInFieldsAndCriterias2GeneratedDataTable, extra);
            TablesFieldsAndCriterias tfc = (TablesFieldsAndCriterias) ((MapLevelInSqlToTablesFieldsAndCriterias)
                executionMapLevelInSqlToTablesFieldsAndCriterias).GetTablesFieldsAndCriterias(levelInSql,
                        tablesFieldsAndCriterias);
            MapLevelTree2PathMaps m = (MapLevelTree2PathMaps) extra;
            // Timestamp to the millisecond plus thread id keeps staged table names distinct
            // between concurrent runs, the level between levels exported in the same millisecond,
            // e.g. "id_2024_01_31_13_05_09_123_42_1_2_T" followed by "1".
            String postFix = DateTime.Now.ToString("\\i\\d_yyyy_MM_dd_HH_mm_ss_fff_") + System.AppDomain.GetCurrentThreadId().ToString() + "_" + levelInSql.Replace(',', '_') + "_T";

            DbConnection cnx = executorHelper.GetConnection();
            
            // Bulk copy is SQL Server's; any other staging database gets plain inserts.
            RenameTablesAndExportToDatabase r2s = new RenameTablesAndExportToDatabase(cnx,executorHelper.GetPathPrefixForExportedTable(),!(cnx is System.Data.SqlClient.SqlConnection));

            // Suffixing the per-level postfix makes the name-listing table unique per level as
            // well, not only the data tables.
            r2s.TablesTableName = postFix+"<tables>";
            r2s.Prefix = postFix;
            r2s.MaxExportedRows = 0;
            lock (this)
            {
                currentRenameTablesAndExportToDatabase = r2s;
            }
            r2s.Cancel = cancel;
            TempTablesHolderAndCleaner cnxTempTablesHolderAndCleaner = null;
            try
            {
                // The false argument is the willReuseReaders flag. It is passed to each per-table
                // export helper.
                r2s.Go(ds, false, out cnxTempTablesHolderAndCleaner);
            }
            finally
            {
                // Clearing in finally keeps Cancel from reaching a finished renamer, even when the
                // export throws.
                lock (this)
                {
                    currentRenameTablesAndExportToDatabase = null;
                }
                if (cnxTempTablesHolderAndCleaner != null)
                    tempTablesHolderAndCleanerList.Add(cnxTempTablesHolderAndCleaner);
            }
            // The renamer's maps hold both the staged tables and any tables mapped in place
            // because they already sat on the staging server.
            PathMaps pathMaps = r2s.RenameInfos;
            tfc.PathMaps = pathMaps;
            mapLevelTree2PathMaps[levelInSql] = pathMaps;
        }

    }

    /// <summary>
    /// Creates the entry for a level on first request and returns that same instance on later
    /// requests for the level.
    /// </summary>
    class MapLevelInSqlToT_F_And_C : MapLevelInSqlToTablesFieldsAndCriterias
    {
        public override ZalviRo.D7Sql.Arguments.Execute.TablesFieldsAndCriterias GetTablesFieldsAndCriterias(string levelInSQl, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias)
        {
            if (!ContainsKey(levelInSQl))
                this[levelInSQl] = new TablesFieldsAndCriterias(tablesFieldsAndCriterias);
            return this[levelInSQl];
        }
    }

    /// <summary>
    /// Level data extended with the PathMaps that Executor assigns after staging the level.
    /// </summary>
    class TablesFieldsAndCriterias: ZalviRo.D7Sql.Arguments.Execute.TablesFieldsAndCriterias
    {
        PathMaps pathMaps;

        public TablesFieldsAndCriterias(ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias):base(tablesFieldsAndCriterias)
        {
        }

        public PathMaps PathMaps
        {
            get { return pathMaps; }
            set { pathMaps = value; }
        }

    }
    /// <summary>
    /// Assigns a destination name to each reader in a data set and exports the renamed readers
    /// through one connection. It can also export a table listing destination names against
    /// original names. All name and column mappings accumulate in RenameInfos.
    /// </summary>
    public class RenameTablesAndExportToDatabase
    {
        ZalviRo.D7Sql.Arguments.Paths.PathMaps renameInfos = new ZalviRo.D7Sql.Arguments.Paths.PathMaps();

        public ZalviRo.D7Sql.Arguments.Paths.PathMaps RenameInfos
        {
            get { return renameInfos; }
        }

        DbConnection cnx;

        /// <summary>
        /// When true, the first choice of name is Prefix + "_" + original name with dots replaced
        /// by underscores. It falls back to the numbered name when that exceeds 128 characters.
        /// </summary>
        bool tryRenameWithInitialName = false;



        public bool TryRenameWithInitialName
        {
            get { return tryRenameWithInitialName; }
            set { tryRenameWithInitialName = value; }
        }

        string pathPrefix;
        /// <summary>
        /// Selects the plain exporter instead of the SQL Server bulk-copy exporter.
        /// </summary>
        bool dontUseBulkCopy;

        /// <summary>
        /// if true, add the table containing renamed table names (TABLES table) even if nothing was exported
        /// </summary>
        public bool SendTablesTableEvenIfNothingWasExported { get; set; }

        /// <summary>
        /// name of the table containing the renamed tables.
        /// if not null, add a table named TABLES containing:
        ///   table name in the destination database,
        ///   original full table name as actually defined in the data source
        /// </summary>
        /// <example>
        /// table_id;table_name
        /// T1;OriginalDatabaseName.OriginalOwner.OriginalTableName
        /// T2;MyCrazyTableName5123
        /// </example>
        public String TablesTableName { get; set; }

        /// <summary>
        /// Null exports every reader. Otherwise only readers whose TableName is a key are exported,
        /// and the int values are not read here.
        /// </summary>
        public Dictionary<String, int> NeededTables { get; set; }

        Dictionary<string, IExportToSqlHelperImpl> mapTableNameToExportToSqlHelper =              new Dictionary<string, IExportToSqlHelperImpl>();

        public string Prefix { get; set; }

        public ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options OptionForTablesTable { get; set; }


        /// <summary>
        /// The numbered name is Prefix plus the reader's position plus StartIndex. For example,
        /// Prefix "T", position 2 and StartIndex 1 give "T3". Skipped readers still use up their
        /// position.
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// The defaults give names such as T1, T2 and a listing table named "&lt;TABLES&gt;". The
        /// Executor overrides the prefix and listing name.
        /// </summary>
        public RenameTablesAndExportToDatabase(DbConnection cnx, string pathPrefix, bool dontUseBulkCopy)
        {
            this.cnx = cnx;
            this.pathPrefix = pathPrefix;
            this.dontUseBulkCopy = dontUseBulkCopy;
            TablesTableName= "<TABLES>";
            NeededTables = null;
            Prefix = "T";
            OptionForTablesTable = ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options.Default;
            StartIndex = 1;

        }

        ExportIDataReaderSetToSql currentExporter = null;
        bool cancel;

        public bool Cancel
        {
            get { return cancel; }
            set
            {
                cancel = value;
                lock (this)
                {
                    if (currentExporter!=null)
                        currentExporter.Cancel = cancel;
                }
            }
        }


        /// <summary>
        /// The exporter is registered for cancellation only while Export runs. It is cleared in
        /// finally, even on failure.
        /// </summary>
        private void exportToDatabase(DataReaderSet ds, ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options options) 
        {
            ExportIDataReaderSetToSql r2s;
            if (dontUseBulkCopy)
                r2s = new ExportIDataReaderSetToSql(cnx);
            else 
                r2s=new ExportIDataReaderSetToSqlServer(cnx);
            lock (this)
            {
                currentExporter = r2s;
            }
            r2s.Cancel = cancel;
            r2s.MaxExportedRows = this.MaxExportedRows;
            try
            {
                r2s.Export(ds, false, pathPrefix, options);
            }
            finally
            {
                lock (this)
                {
                    currentExporter = null;
                }

            }
        }


        /// <returns>a map from database table name to real table name</returns>
        public IDictionary<string, string> Go(DataReaderSet ds, bool willReuseReaders, out TempTablesHolderAndCleaner tempTablesHolderAndCleaner)
        {
            // The holder is created even when nothing is exported. It records the staged data
            // tables and the listing table, but not tables mapped in place.
            tempTablesHolderAndCleaner = new TempTablesHolderAndCleaner(cnx, pathPrefix);
            IDictionary<string, string> mapDatabaseName2RealName = renameInfos.MapDatabaseName2RealName;
            IDictionary<string, string> mapRealName2DatabaseName = renameInfos.MapRealName2DatabaseName;
            IDictionary<string, string> mapRealName2DatabasePath = renameInfos.MapRealName2DatabasePath;
            string tableNameOfTableNameTable;
            // With no listing-table name, a table is still built under "dummy" but never exported.
            bool tableNameOfTableNameTableIsDummy = false;
            if (TablesTableName == null)
            {
                tableNameOfTableNameTable = "dummy";
                tableNameOfTableNameTableIsDummy = true;
            }
            else
                tableNameOfTableNameTable = TablesTableName;
            DataTable tableNameTable = new DataTable(tableNameOfTableNameTable);
            tableNameTable.Columns.Add("table_id", typeof(String));
            tableNameTable.Columns.Add("table_name", typeof(String));

            DataReaderSet ds2 = new DataReaderSet();
            for (int i=0;i<ds.Readers.Count;i++)
            {
                IReusableDataReader dt=ds.Readers[i];
                
                bool export = true;
                if (NeededTables!=null)
                    export=NeededTables.ContainsKey(dt.TableName);
                if (export)
                {
                    // In-place case: the last segment of TablePath, split on '.' with '"'
                    // delimiters removed, becomes the database name. The reader is neither copied
                    // nor added to the holder.
                    if ((dt is IAlreadyExportedInSqlServer) && (StagingDatabaseIsSameAsExistingTableDatabase((IAlreadyExportedInSqlServer)dt)))
                    {
                        IAlreadyExportedInSqlServer alreadyExportedInSqlServer = (IAlreadyExportedInSqlServer)dt;
                        String tableNameInSourceDatabase = dt.TableName;
                        String tablePath = alreadyExportedInSqlServer.TablePath;
                        string[] tablePathTokens = ZalviRo.Data.Helper.SplitPath(tablePath, '.', '"');
                        String[] tablePathTokens2 = ZalviRo.Data.Helper.RemoveDelimiter(tablePathTokens);
                        String tableNameInDatabase = tablePathTokens2[tablePathTokens2.Length - 1];
                        mapDatabaseName2RealName[tableNameInDatabase] = tableNameInSourceDatabase;
                        mapRealName2DatabaseName[tableNameInSourceDatabase] = tableNameInDatabase;
                        mapRealName2DatabasePath[tableNameInSourceDatabase] = tablePath;
                        
                    }
                    else
                    {
                        IExportToSqlHelperImpl hlp = new IExportToSqlHelperImpl(dt, willReuseReaders);
                        mapTableNameToExportToSqlHelper[dt.TableName] = hlp;

                        // Runs before renaming the table. The helper's column list is what gets
                        // exported, so renaming it changes the staged column names.
                        renameTooLongColumns(dt, hlp);

                        String tableNameInSourceDatabase = dt.TableName;

                        String tableNameInDatabase = null;

                        if (tryRenameWithInitialName)
                        {
                            // Example: Prefix "T" and "db.Orders" give "T_db_Orders".
                            tableNameInDatabase = Prefix + "_" + tableNameInSourceDatabase.Replace('.', '_');

                            // le nom initial de la table, précédé du préfixe,
                            // est proposé en premier choix,
                            // seulement s'il n'est pas trop long.
                            if (tableNameInDatabase.Length>128)
                                tableNameInDatabase = null;
                        }

                        if (tableNameInDatabase == null)
                            tableNameInDatabase = Prefix + (i + StartIndex).ToString();

                        tempTablesHolderAndCleaner.Add(tableNameInDatabase);

                        mapDatabaseName2RealName[tableNameInDatabase] = tableNameInSourceDatabase;
                        mapRealName2DatabaseName[tableNameInSourceDatabase] = tableNameInDatabase;

                        // The caller's reader is renamed in place, so the exporter creates the
                        // staged name. Afterwards the original name survives only in the maps.
                        dt.TableName = tableNameInDatabase;
                        ds2.Readers.Add(dt);
                    }
                }

            }

            // Called even when ds2 is empty.
            exportToDatabase(ds2, ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options.Default);
            if ((ds2.Readers.Count > 0 || SendTablesTableEvenIfNothingWasExported) && !tableNameOfTableNameTableIsDummy)
            {
                // une requete permettant de reconstituer le vrai chemin de chaque table renommée
                // TABLES(table_id,table_name)

                DataReaderSet ds3 = new DataReaderSet();
                // Rows come from the shared map, so in-place tables are listed too, alongside
                // staged ones.
                foreach (KeyValuePair<string, string> p in mapDatabaseName2RealName)
                    tableNameTable.Rows.Add(new object[] { p.Key, p.Value });
                IReusableDataReader drTableNameTable = new ZalviRo.Data.Reader.Reusable.DataTableDataReader(tableNameTable);
                ds3.Readers.Add(drTableNameTable);
                tempTablesHolderAndCleaner.Add( tableNameTable.TableName);

                // Goes through the static overload, whose exporter is not stored in
                // currentExporter, so Cancel does not reach it.
                exportToDatabase(cnx, pathPrefix, ds3, OptionForTablesTable, dontUseBulkCopy, MaxExportedRows);
            }
            return mapDatabaseName2RealName;
        }

        /// <summary>
        /// The comparison is case-insensitive on the raw DataSource strings. An alias and a full
        /// server name for the same server count as different.
        /// </summary>
        private bool StagingDatabaseIsSameAsExistingTableDatabase(IAlreadyExportedInSqlServer I)
        {
            String ds1 = I.DataSource;
            String ds2 = cnx.DataSource;
            return String.Compare(ds1, ds2,true)==0;
        }

        /// <summary>
        /// column names in SQL Server can be longer than in Oracle
        /// so to be able to transfer data from SQL Server to Oracle
        /// if a column name is too long we need to rename it.
        /// </summary>
        private string renameTooLongColumn(string s)
        {
            // Keeps the last 128 characters. For example, a 130-character name loses its first 2.
            string renamedTableColumnName;
            if (s.Length > 128)
                renamedTableColumnName = s.Substring(s.Length - 128, 128);
            else
                renamedTableColumnName = s;
            renameInfos.MapColRealName2ColDatabaseName[s] = renamedTableColumnName;
            return renamedTableColumnName;

        }

        private void renameTooLongColumns(IReusableDataReader dt, IExportToSqlHelperImpl hlp)
        {
            // Only names over 128 characters are renamed, so the column map records just those.
            foreach (DataColumn dc in hlp.Columns)
            {
                String n = dc.ColumnName;
                if (n.Length > 128)
                {
                    n = renameTooLongColumn(n);
                    dc.ColumnName = n;
                }

            }
        }


        /// <summary>
        /// Same exporter choice as the instance method, but without cancellation tracking.
        /// </summary>
        private static void exportToDatabase(DbConnection cnx,string prefix, DataReaderSet ds, ZalviRo.Data.ExportToSqlTemplateBase<IDbConnection, IDbCommand>.Options options,
            bool dontUseBulkCopy,int maxExportedRows)
        {
            ZalviRo.Data.Reader.Reusable.ExportIDataReaderSetToSql r2s;
            if (dontUseBulkCopy)
                r2s = new ZalviRo.Data.Reader.Reusable.ExportIDataReaderSetToSql(cnx);
            else
                r2s = new ZalviRo.Data.Reader.Reusable.ExportIDataReaderSetToSqlServer(cnx);
            r2s.MaxExportedRows = maxExportedRows;
            r2s.Export(ds, false, prefix, options);
        }

        /// <summary>
        /// Passed to every exporter this instance creates, the listing-table export included.
        /// </summary>
        public int MaxExportedRows
        {
            get;
            set;
        }
    }

    
}
