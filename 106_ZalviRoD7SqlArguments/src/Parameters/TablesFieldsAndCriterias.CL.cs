/*
 * Gathers what a walk over one SQL level records, all in parallel lists: FROM tables with their
 * aliases, SELECT fields with their path prefixes and aliases, and equality predicates split into
 * a left field and a right value. ReworkData regroups these per table into OneTableData objects
 * reachable both by alias and by table path. Each field or predicate goes to the table its prefix
 * names, and repeated predicates on one field are merged. FROM tables that received nothing are
 * added last. Tables that the arguments helper treats as argument tables are folded onto a parent
 * path, which is created under its FROM alias or a generated one. Entries at the same index of the
 * parallel lists must describe the same item.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;
using System.Threading;
using ZalviRo.Data;
using ZalviRo.D7Sql.Arguments.Parameters;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    public partial class TablesFieldsAndCriterias : IDisposable
    {

        public TablesFieldsAndCriterias()
        {
            TableNames = new List<string>();
            TableAliases = new List<string>();

            SelectedFieldsPrefix = new List<SubCellsHolder>();
            // SelectedFields[i] can be "blah.field" or "a" if there is no prefix in SelectedFieldsPrefix[i]
            SelectedFields = new List<string>();
            SelectedFieldsAliases = new List<string>();


            LeftFieldEqualPredicatPrefix = new List<SubCellsHolder>();
            // LeftFieldEqualPredicat[i] can be "blah.field" or "a" if there is no prefix in LeftFieldEqualPredicatPrefix[i]
            LeftFieldEqualPredicatTable = new List<string>();
            LeftFieldEqualPredicat = new List<string>();
            RightFieldEqualPredicat = new List<IValue>();




        }

        public virtual void Dispose()
        {
        }


        // in From
        public List<string> TableNames { get; set; }
        public List<string> TableAliases { get; set; }  // if not set will be the same as TableNames[i]

        // in SELECT
        public List<SubCellsHolder> SelectedFieldsPrefix { get; set; }  // if not there, then SelectedFields[i] is the name of the table holding it
        public List<string> SelectedFields { get; set; }
        public List<string> SelectedFieldsAliases { get; set; }  // if not set will be the same as SelectedFields[i]

        // in WHERE or things like this
        public List<SubCellsHolder> LeftFieldEqualPredicatPrefix { get; set; }  // if not there, then LeftFieldEqualPredicat[i] is the name of the table holding it
        public List<string> LeftFieldEqualPredicatTable { get; set; }
        public List<string> LeftFieldEqualPredicat { get; set; }
        public List<IValue> RightFieldEqualPredicat { get; set; }

        /// <summary>
        /// Result for one table; the explicit IOneTableDataCOM members hand out arrays built by
        /// ToArray, so changing those arrays does not change these lists.
        /// </summary>
        public class OneTableData : IOneTableDataCOM
        {
            public string TablePath { get; set; }
            public string Alias { get; set; }
            public List<string> SelectedFields { get; set; }
            public List<string> LeftFieldEqualPredicat { get; set; }
            public List<IValue> RightFieldEqualPredicat { get; set; }


            public OneTableData(string tablePath, string alias)
            {
                this.TablePath = tablePath;
                this.Alias = alias;
                this.SelectedFields = new List<string>();
                this.LeftFieldEqualPredicat = new List<string>();
                this.RightFieldEqualPredicat = new List<IValue>();
            }

            /// <summary>
            /// A null argument is accepted and returns at once.
            /// </summary>
            public static void CheckContraints(OneTableData tableData)
            {
                if (tableData == null)
                    return;

                // Index i of the left list and index i of the right list form one predicate, so
                // the counts must match.
                if (tableData.LeftFieldEqualPredicat.Count != tableData.RightFieldEqualPredicat.Count)
                    throw new Exception("OneTableData.LeftFieldEqualPredicat.Count != OneTableData.RightFieldEqualPredicat.Count");

                Dictionary<string, int> map = new Dictionary<string, int>();

                foreach (string fieldName in tableData.SelectedFields)
                {
                    if (map.ContainsKey(fieldName))
                        throw new Exception("[" + fieldName + "] appears twice in OneTableData.SelectedFields");
                }
            }

            string IOneTableDataCOM.TablePath
            {
                get
                {
                    return TablePath;
                }
            }
            
            string IOneTableDataCOM.Alias
            {
                get
                {
                    return Alias;
                }
            }
            
            string[] IOneTableDataCOM.SelectedFields
            {
                get
                {
                    return SelectedFields.ToArray();
                }
            }
            
            string[] IOneTableDataCOM.LeftFieldEqualPredicat
            {
                get
                {
                    return LeftFieldEqualPredicat.ToArray();
                }
            }
            
            IValue[] IOneTableDataCOM.RightFieldEqualPredicat
            {
                get
                {
                    return RightFieldEqualPredicat.ToArray();
                }
            }

        }

        /// <summary>
        /// Both maps hold the same OneTableData instances, so a change made through one map is
        /// visible through the other.
        /// </summary>
        public class ReworkedData  
        {
            public Dictionary<string, OneTableData> MapAlias2OneTableData { get; set; }
            public Dictionary<string, OneTableData> MapTablePathToOneTableData { get; set; }

            public ReworkedData()
            {
                this.MapAlias2OneTableData = new Dictionary<string, OneTableData>();
                this.MapTablePathToOneTableData = new Dictionary<string, OneTableData>();
            }
        }

        public ReworkedData Data { get; set; }

        /// <summary>
        /// Data is replaced on every call, but the input lists are not, so a second call rebuilds
        /// from the same inputs.
        /// </summary>
        public void ReworkData(IArgumentsHelper argumentHlp, bool ignoreFieldsWithoutPrefix)
        {
            this.Data = new ReworkedData();
            createTableMaps(argumentHlp, ignoreFieldsWithoutPrefix);
        }

        private void createTableMaps(IArgumentsHelper argumentHlp, bool ignoreFieldsWithoutPrefix)
        {
            Dictionary<string, int> mapAlreadySeenFields = new Dictionary<string, int>();
            // The loop is bounded by the alias count but also reads SelectedFieldsPrefix[i] and
            // SelectedFields[i], so those lists must be at least as long.
            for (int i = 0; i < SelectedFieldsAliases.Count; i++)
            {
                // For prefix cells s and t this gives "s.t"; an empty prefix gives "", which only
                // matches a FROM alias that is itself empty.
                string alias = buildPath(SelectedFieldsPrefix[i]);    // use SelectedFieldsPrefix[i] to determine the alias
                // With ignoreFieldsWithoutPrefix set, any alias missing from FROM yields null and
                // the field is skipped instead of throwing.
                bool bThrow = !ignoreFieldsWithoutPrefix;

                OneTableData tableData = getOneTableDataForAlias(argumentHlp, alias, bThrow);
                if (tableData != null)
                {
                    string fieldname = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(SelectedFields[i], '"');
                    // Two spellings that reduce to the same name under one alias are added once,
                    // and the spelling seen first is the one stored.
                    string key = alias + "_" + fieldname; // avoid multiple adds of one column
                    if (!mapAlreadySeenFields.ContainsKey(key))
                    {
                        tableData.SelectedFields.Add(SelectedFields[i]);
                        mapAlreadySeenFields[key] = 1;
                    }
                    OneTableData.CheckContraints(tableData);
                }
            }

            // Predicates always throw on an unknown alias, and the Left and Right lists must be at
            // least as long as the prefix list.
            for (int i = 0; i < LeftFieldEqualPredicatPrefix.Count; i++)
            {
                string alias = buildPath(LeftFieldEqualPredicatPrefix[i]);
                OneTableData tableData = getOneTableDataForAlias(argumentHlp, alias, true);
                tableData.LeftFieldEqualPredicat.Add(LeftFieldEqualPredicat[i]);
                tableData.RightFieldEqualPredicat.Add(RightFieldEqualPredicat[i]);

            }

            // needed because of literals/expressions that may appear as equality -> and we want (say) A == 1 AND A == 2 (the same field and different literals) to be merge as A == 1 OR 2 
            foreach (var keyValue in Data.MapAlias2OneTableData)
            {
                mergeCriterias(keyValue.Value);
            }

            // register tables in FROM without criterias, since left over
            addMissingTables(argumentHlp);
        }

        /// <summary>
        /// A FROM entry whose table path has no data yet gets an empty OneTableData through its
        /// alias. TableNames must be at least as long as TableAliases.
        /// </summary>
        private void addMissingTables(IArgumentsHelper argumentHlp)
        {
            for (int i = 0; i < TableAliases.Count; i++)
            {
                string alias = TableAliases[i];
                string tablePath = TableNames[i];
                if (!this.Data.MapTablePathToOneTableData.ContainsKey(tablePath))
                {
                    getOneTableDataForAlias(argumentHlp, alias, true);
                    continue;
                }
            }
        }

        /// <summary>
        /// For A == 1, B == x, A == 2 the map ends with A mapped to Merge2ArgumentsValues(1, 2) and
        /// B mapped to x, so the lists shrink to two entries. The left names written back are the
        /// reduced keys, not the original spellings.
        /// </summary>
        private void mergeCriterias(OneTableData tableData)
        {
            OneTableData.CheckContraints(tableData);

            var map = new Dictionary<string, IValue>();

            for (int i = 0; i < tableData.LeftFieldEqualPredicat.Count; i++)
            {
                string key = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(tableData.LeftFieldEqualPredicat[i], '"');
                IValue value = tableData.RightFieldEqualPredicat[i];
                if (map.ContainsKey(key))
                {
                    value = ZalviRo.D7Sql.Arguments.Values.Helper.Merge2ArgumentsValues(map[key], value);
                }
                map[key] = value;
            }

            tableData.LeftFieldEqualPredicat.Clear();
            tableData.RightFieldEqualPredicat.Clear();

            foreach (var keyValue in map)
            {
                tableData.LeftFieldEqualPredicat.Add(keyValue.Key);
                tableData.RightFieldEqualPredicat.Add(keyValue.Value);
            }
        }




        /// <summary>
        /// Cached aliases are returned directly. Otherwise the alias is resolved through FROM, and
        /// an unknown alias gives null or throws, depending on bThrow.
        /// </summary>
        private OneTableData getOneTableDataForAlias(IArgumentsHelper argumentHlp, string alias, bool bThrow)
        {
            OneTableData tableData;

            if (!Data.MapAlias2OneTableData.ContainsKey(alias))
            {
                string tablePath = getTablePathForAlias(alias, bThrow);
                if (tablePath == null)
                    return null;
                Debug.Assert(tablePath != null);

                // The path is split and rebuilt from index 0 to Length - 2; fields and predicates
                // then land on that parent table's data. The argument table's own alias is not
                // cached, so the lookup repeats on every call.
                if (argumentHlp.IsArgumentTable(tablePath))
                {
                    string[] splittedTablePath = ZalviRo.Data.Helper.SplitPath(tablePath);
                    string tablePathWithoutArgumentElement = ZalviRo.Data.Helper.BuildPath(splittedTablePath, 0, splittedTablePath.Length - 2);

                    addNeededTableIfRequired(tablePathWithoutArgumentElement);
                    tableData = this.Data.MapTablePathToOneTableData[tablePathWithoutArgumentElement];
                }
                else
                {
                    // A non-argument table path already registered, for example under another
                    // alias, is rejected.
                    if (Data.MapTablePathToOneTableData.ContainsKey(tablePath))
                        throw new Exception("[" + tablePath + "] can not be used twice in the query at the same level");

                    tableData = new OneTableData(tablePath, alias);

                    this.Data.MapAlias2OneTableData[alias] = tableData;
                    this.Data.MapTablePathToOneTableData[tableData.TablePath] = tableData;
                }
            }
            else
                tableData = Data.MapAlias2OneTableData[alias];

            OneTableData.CheckContraints(tableData);

            return tableData;
        }

        /// <summary>
        /// Uses the alias of the first FROM entry with this exact path; if none exists, a generated
        /// alias is used.
        /// </summary>
        private void addNeededTableIfRequired(string tablePath)
        {
            if (!this.Data.MapTablePathToOneTableData.ContainsKey(tablePath))
            {
                // look if the table is aliased the fly
                for (int i = 0; i < TableNames.Count; i++)
                {
                    if (TableNames[i] == tablePath)
                    {
                        string alias = TableAliases[i];
                        OneTableData tableData = new OneTableData(tablePath, alias);

                        Data.MapAlias2OneTableData[alias] = tableData;
                        Data.MapTablePathToOneTableData[tablePath] = tableData;

                        return;
                    }
                }
                // The counter is static and incremented atomically, so generated aliases such as
                // generated_alias_1 and generated_alias_2 are distinct across instances and
                // threads.
                int id = Interlocked.Increment(ref aliasID);
                string key = string.Format("generated_alias_{0}", id);

                OneTableData tableData2 = new OneTableData(tablePath, key);

                Data.MapAlias2OneTableData[key] = tableData2;
                Data.MapTablePathToOneTableData[tablePath] = tableData2;
            }
        }

        private static int aliasID;

       

        private string buildPath(SubCellsHolder lst)
        {
            string r = string.Empty;
            // Joins the prefix cells with ".", with no separator before the first cell.
            foreach (var c in lst.ToArray())
            {
                if (r != string.Empty)
                    r += ".";
                r += c;
            }
            return r;
        }

        private string getTablePathForAlias(string alias, bool bThrow)
        {
            // The first matching alias wins, and its TableNames entry at the same index is
            // returned.
            for (int i = 0; i < this.TableAliases.Count; i++)
            {
                if (this.TableAliases[i] == alias)
                    return TableNames[i];
            }
            if (!bThrow)
                return null;

            throw new Exception("No table matches the [" + alias + "] alias.");
        }
    }

}
