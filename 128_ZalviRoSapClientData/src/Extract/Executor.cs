/*
 * Runs extraction through the export Executor base and makes sure the IExecuteImpl it uses is the
 * one declared here, bound back to this Executor. That binding lets IExecuteImpl reach the
 * Executor's level definitions when the base asks for the list of tables to read. IExecuteImpl
 * finds the tables whose paths resolve to an RFC level and works out the path prefix in front of
 * each RFC name. It puts one entry per RFC name at the head of the list, then appends the other
 * tables from the base list in their base order. The Executor also owns one MapExecutedRfcs,
 * created with it and exposed through a property.
 */
using System;
using System.Collections.Generic;

using Enum = System.Enum;

using You = ZalviRo.Sap.Client.Data.Extract.Executor;

using Helper = ZalviRo.Data.Helper;

using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

using ZalviRo.Data.Reader.Reusable;

using ZalviRo.D7Sql.Arguments.Execute.Export;

using OneTableData = ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData;
using ReworkedData = ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.ReworkedData;

using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;

using ZalviRo.D7Sql.Arguments.Execute;

using ZalviRo.Sap.Client.Data.Rfc.Extract;

namespace ZalviRo.Sap.Client.Data.Extract
{
    public class Executor : ZalviRo.D7Sql.Arguments.Execute.Export.Executor
    {
        ILevelsDefinitions levelsDefinitions;
        public ILevelsDefinitions LevelsDefinitions
        {
            get { return levelsDefinitions; }
        }


        /// <summary>
        /// One instance per Executor, created together with it.
        /// </summary>
        MapExecutedRfcs mapExecutedRfcs = new MapExecutedRfcs();


        public Executor(ILevelsDefinitions levelsDefinitions
                              , ZalviRo.D7Sql.Arguments.Execute.Export.IExecutorHelper executorHelper
                             )
            : base(executorHelper)
        {
            this.levelsDefinitions = levelsDefinitions;
        }

        public override ZalviRo.D7Sql.Arguments.Execute.IMapLevelInSqlToTablesFieldsAndCriterias
        Go(ZalviRo.D7Sql.Arguments.Execute.IExecuteImpl executor, object extraForExecutor, ZalviRo.D7Sql.Arguments.Execute.IExtractData extractData, ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias parametersMapLevelInSqlToTablesFieldsAndCriterias)
        {
          // Inside this namespace the name IExecuteImpl resolves to the class declared below, so
          // any other implementation is rejected before the base runs.
          if (!(executor is IExecuteImpl))
          {
            throw new ZalviRoSapClientDataException("executor must be a ZalviRo.Sap.Client.Data.Extract.IExecuteImpl");
          }
          return base.Go(executor, extraForExecutor, extractData, parametersMapLevelInSqlToTablesFieldsAndCriterias);        
        }

        public override ZalviRo.D7Sql.Arguments.Execute.IMapLevelInSqlToTablesFieldsAndCriterias
          Go(object extraForExecutor, ZalviRo.D7Sql.Arguments.Execute.IExtractData extractData, ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias parametersMapLevelInSqlToTablesFieldsAndCriterias)
        {
          // Binding the new IExecuteImpl to this Executor gives prepareListOfTablesToReadDataFrom
          // access to LevelsDefinitions.
          IExecuteImpl executor = new IExecuteImpl(this);
          return base.Go(executor, extraForExecutor, extractData, parametersMapLevelInSqlToTablesFieldsAndCriterias);
        }

        /// <summary>
        /// This overload takes the local IExecuteImpl type, so it is chosen when a caller passes
        /// one statically typed as that class; it goes straight to the base.
        /// </summary>
        public IMapLevelInSqlToTablesFieldsAndCriterias
        Go(IExecuteImpl executor, object extraForExecutor, ZalviRo.D7Sql.Arguments.Execute.IExtractData extractData, ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias parametersMapLevelInSqlToTablesFieldsAndCriterias)
        {
            return base.Go(executor, extraForExecutor, extractData, parametersMapLevelInSqlToTablesFieldsAndCriterias);
        }

        protected override void manageOnDataSetEvent(DataReaderSet ds, string levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias, System.Collections.Generic.IDictionary<string, ZalviRo.Data.Reader.Reusable.IReusableDataReader> mapTableAliasInFieldsAndCriterias2GeneratedDataTable, object extra)
        {
            base.manageOnDataSetEvent(
                ds,
                levelInSql,
                tablesFieldsAndCriterias,
                mapTableAliasInFieldsAndCriterias2GeneratedDataTable,
                extra);
        }


        public MapExecutedRfcs MapExecutedRfcs
        {
            get { return mapExecutedRfcs; }
        }
    }


    public class IExecuteImpl : ZalviRo.D7Sql.Arguments.Execute.IExecuteImpl
    {
        Executor queryExecutor;
        public IExecuteImpl(Executor queryExecutor)
        {
            this.queryExecutor = queryExecutor;
        }

        protected override IList<KeyValuePair<string, OneTableData>> prepareListOfTablesToReadDataFrom(ReworkedData data)
        {
            // The base list gives the default reading order, which is kept for every table that is
            // not moved to the head.
            IList<KeyValuePair<string, OneTableData>> parentResult = base.prepareListOfTablesToReadDataFrom(data);

            Dictionary<string, OneTableData> mapAlias2OneTableData = data.MapAlias2OneTableData;
            Dictionary<string, OneTableData> mapTablePathToOneTableData = data.MapTablePathToOneTableData;

            // create a list of rfc name to tablepath

            // rfcName = tablePath
            Dictionary<string, string> mapRfcName2TablePathToPutInListHead = makeListOfRfcToInsertInTheBeginningOfTheList(parentResult);

            IList<KeyValuePair<string, OneTableData>> result = new List<KeyValuePair<string, OneTableData>>();
            // RFC entries go in first, and their aliases come back as a set used to skip them
            // below.
            Dictionary<string, int> theAliasesOfRfc = insertRequiredRfcsInTheBeginningOfList(result, mapRfcName2TablePathToPutInListHead, data);


            // Base items are appended in their original order unless their alias was already
            // inserted. For example, base [T1 alias a, R alias r] with r inserted becomes [R, T1].
            // If the map is empty, the result equals the base list.
            foreach (KeyValuePair<string, OneTableData> item in parentResult)
            {
                string alias = item.Value.Alias;
                if (!theAliasesOfRfc.ContainsKey(alias))
                {
                    result.Add(item);
                }
            }


            return result;
        }

        /// <summary>
        /// Maps each RFC name to the table path prefix that stands in front of it. Only tables
        /// whose path resolves to an RFC level are added.
        /// </summary>
        Dictionary<string, string> makeListOfRfcToInsertInTheBeginningOfTheList(IList<KeyValuePair<string, OneTableData>> lst)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();

            IOneTableDefinition tableDef = null; // unused
            string resultPath = null;

            foreach (KeyValuePair<string, OneTableData> kvp in lst)
            {
                OneTableData tableData = kvp.Value;
                string tablePath = tableData.TablePath;
                ILevelsDefinitions levelsDefinitions_ = queryExecutor.LevelsDefinitions;

                // With any other kind of levels definitions nothing is added, and the returned map
                // stays empty.
                if (levelsDefinitions_ is ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelsDefinitions)
                {
                    ILevelDefinition levelDef;

                    // A null level definition means the path did not resolve to an RFC level, and
                    // the table is left out. On success resultPath holds the remaining part of the
                    // path, starting with the RFC name.
                    levelDef = ((ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelsDefinitions)levelsDefinitions_).FindLevelDefinitionForPath(tablePath, ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Rfc, out tableDef, out resultPath, 0, false);

                    if (levelDef != null)
                    {
                        // The RFC name is the first component of resultPath with its double quotes
                        // removed.
                        string rfcName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(
                          ZalviRo.Data.Helper.SplitPath(resultPath, '.', '\"')[0], '\"');

                        // Only the first table path seen for an RFC name is kept; later tables
                        // with the same RFC name are skipped.
                        if (!d.ContainsKey(rfcName)) // duplicates are welcomed
                        {
                            string[] splittedPartialPath = ZalviRo.Data.Helper.SplitPath(tablePath, '.', '\"');
                            string[] splittedResultPath = ZalviRo.Data.Helper.SplitPath(resultPath, '.', '\"');

                            // the expected partial path is everything in 'tablePath' before what remained in 'resultPath'
                            string expectedPartialPath = ZalviRo.Data.Helper.BuildPath(splittedPartialPath, 0, splittedPartialPath.Length - 1 - (splittedResultPath.Length - 1), '.');

                            d[rfcName] = expectedPartialPath;
                        }
                    }
                }
            }
            return d;
        }

        /// <summary>
        /// Appends one entry per RFC name to lst2 and returns the aliases it used, with the
        /// dictionary serving only as a set.
        /// </summary>
        Dictionary<string, int> insertRequiredRfcsInTheBeginningOfList(
          IList<KeyValuePair<string, OneTableData>> lst2,
          Dictionary<string, string> mapRfcName2TablePathToPutInListHead, ReworkedData data)
        {
            Dictionary<string, int> d = new Dictionary<string, int>();

            Dictionary<string, OneTableData> m = data.MapTablePathToOneTableData;
            foreach (KeyValuePair<string, string> kvp in mapRfcName2TablePathToPutInListHead)
            {
                string tablePath = kvp.Value;

                OneTableData tableData;

                // If the prefix path is already part of the request, its existing entry and alias
                // are reused.
                if (m.ContainsKey(tablePath))
                {
                    tableData = m[tablePath];
                }
                else
                {
                    // Otherwise a placeholder with empty predicate and field lists is created.
                    // Every placeholder has the same alias, so the returned set holds that alias
                    // only once.
                    tableData = new OneTableData(tablePath, "__zalviro_dummy_alias");
                    tableData.LeftFieldEqualPredicat = new List<string>();
                    tableData.RightFieldEqualPredicat = new List<ZalviRo.D7Sql.Arguments.Values.IValue>();
                    tableData.SelectedFields = new List<string>();
                }

                KeyValuePair<string, OneTableData> kvp2 = new KeyValuePair<string, OneTableData>(tableData.Alias, tableData);
                lst2.Add(kvp2);
                // The stored value 1 carries no meaning; only the key is read.
                d[tableData.Alias] = 1;
            }

            return d;
        }
    }
}
