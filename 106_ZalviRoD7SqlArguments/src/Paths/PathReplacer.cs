/*
 * Rewrites table and column paths in a cell tree from their real names to database names, level by
 * level, and removes parameter tables from FROM lists. PathReplacer.Browse copies the tree and
 * hands it to the internal SqlBrowser, together with the per-level MapLevelTree2PathMaps and an
 * optional tables prefix. Its environment passes these three to nested levels through
 * createNewEnv. The base browser calls ManageD7SQLCell on cells, which looks up the PathMaps of
 * the current level by the root tree node's full path.
 */
using ZalviRo.D7Sql.Arguments.Paths;
using ZalviRo.Data;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;

namespace ZalviRo.D7Sql.Arguments.Paths
{
    public class PathReplacer
    {

        private MapLevelTree2PathMaps mapLevelTree2PathMaps;
        private string tablesPrefix;
        private IArgumentsHelper argumentHlp;

        public PathReplacer(IArgumentsHelper argumentHlp, MapLevelTree2PathMaps mapLevelTree2PathMaps, string tablesPrefix)
        {
            this.argumentHlp = argumentHlp;
            this.mapLevelTree2PathMaps = mapLevelTree2PathMaps;
            this.tablesPrefix = tablesPrefix;
        }

        public CellHolder Browse(CellHolder cell)
        {
            // The caller's tree is never modified; the rewrite happens on the copy, and whatever
            // the base browser returns is handed back.
            CellHolder newHolder = cell.CreateCopy();
            SqlBrowser browser = new SqlBrowser(argumentHlp);
            newHolder = browser.Browse(newHolder, mapLevelTree2PathMaps, tablesPrefix);
            return newHolder;
        }
    }

    // -----------------------------------
    // --- Class SqlBrowser
    // -----------------------------------

    internal class SqlBrowser : ZalviRo.D7Sql.SqlBrowser
    {
        private IArgumentsHelper argumentHlp;

        public SqlBrowser(IArgumentsHelper argumentHlp)
        {
            this.argumentHlp = argumentHlp;
        }

        protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {

            SqlBrowserEnv env = (SqlBrowserEnv)browserEnv;

            PathMaps pathMaps = null;
            // The key is the full path of the current level's root node, so each nested query
            // level uses its own PathMaps. When there is no entry, pathMaps stays null, table and
            // column cells keep their names, and only the FROM-list filtering below still applies.
            if (env.MapLevelTree2PathMaps.ContainsKey(env.RootTreeNode.FullPath))
            {
                pathMaps = env.MapLevelTree2PathMaps[env.RootTreeNode.FullPath];
            }

            if (cell.IsNull())
            {
                return cell;
            }

            if (cell.IsKindOf("clSQLTablePathBase"))
            {
                if (pathMaps != null)
                {
                    string name = cell.clSQLTablePathBase_GetAliasAsString();

                    SubCellsHolder subcells = cell.GetSubCells();
                    // The first sub-cell holds the table's path text, and its delimiters are
                    // stripped so it can be matched against the real-name keys.
                    string initName = subcells[0].ToString();
                    initName = ZalviRo.Data.Helper.RemoveDelimitersFromPath(initName, '.', '\"');
                    string newName;
                    // A mapped full database path is used as it is. Otherwise the name must be a
                    // key of MapRealName2DatabaseName, because the indexer throws
                    // KeyNotFoundException for an unknown table; the result is then quoted and
                    // placed under TablesPrefix when one is set.
                    if (!pathMaps.MapRealName2DatabasePath.TryGetValue(initName, out newName))
                    {
                        newName = pathMaps.MapRealName2DatabaseName[initName];
                        newName = ZalviRo.Data.Helper.AddDelimiter(newName, '\"');

                        if (env.TablesPrefix != null)
                        {
                            newName = ZalviRo.Data.Helper.BuildPath(env.TablesPrefix, newName, '.', true);
                        }
                    }
                    CellHolder listOfElements = CellHolder.CreateCell("clSQLPathElementList");
                    // The new path is split on dots outside double quotes, and any element not
                    // already quoted is quoted. The resulting clSQLPathElementList of identifier
                    // cells replaces only the first sub-cell, so the other sub-cells are kept.
                    string[] elt = ZalviRo.Data.Helper.SplitPath(newName, '.', '\"', true);
                    foreach (string one in elt)
                    {
                        string elem = one;
                        if (!ZalviRo.Data.Helper.IsDelimited(elem, '\"'))
                        {
                            elem = ZalviRo.Data.Helper.AddDelimiter(elem, '\"');
                        }


                        CellHolder newCell = CellHolder.CreateCellIdentifier2(elem);
                        listOfElements.clSQLCellList_Add(newCell);
                    }
                    subcells[0] = listOfElements;

                    cell.SetSubCells(subcells);
                }
            }
            else if (cell.IsKindOf("clSQLColumnPath"))
            {
                if (pathMaps != null)
                {
                    SubCellsHolder subcellFirst = cell.GetSubCells();
                    SubCellsHolder subcells = subcellFirst[0].GetSubCells();
                    // Only paths with more than one element, a table part plus the column name,
                    // are rewritten; a bare column keeps its text.
                    if (subcells.Count > 1)
                    {
                        ZalviRo.D7Sql.SqlBrowserEnv.OneTableAndOneAlias tableName = env.FindTableOwningColumn(cell, true);
                        string initName = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tableName.Name, '.', '\"');

                        // When the owning table is aliased, the column path is left as written;
                        // only qualifiers that name the table itself are rewritten.
                        if (!tableName.IsAliased)
                        {
                            CellHolder newCell = CellHolder.CreateCell("clSQLPathElementList");
                            SubCellsHolder listOfElements = new SubCellsHolder();
                            // Unlike the table case, MapRealName2DatabasePath is not consulted
                            // here, and the name must be a key of MapRealName2DatabaseName or the
                            // indexer throws.
                            string newName = pathMaps.MapRealName2DatabaseName[initName];
                            newName = ZalviRo.Data.Helper.AddDelimiter(newName, '\"');

                            if (env.TablesPrefix != null)
                            {
                                newName = ZalviRo.Data.Helper.BuildPath(env.TablesPrefix, newName, '.', true);
                            }
                            string[] elt = ZalviRo.Data.Helper.SplitPath(newName, '.', '\"', true);
                            foreach (string one in elt)
                            {
                                string elem = one;
                                if (!ZalviRo.Data.Helper.IsDelimited(elem, '\"'))
                                {
                                    elem = ZalviRo.Data.Helper.AddDelimiter(elem, '\"');
                                }

                                CellHolder cell1 = CellHolder.CreateCellIdentifier2(elem);
                                listOfElements.Add(cell1);
                            }
                            // Only the last original element, the column name, is carried over.
                            // For orders.amount, the table part orders becomes its quoted and
                            // prefixed database path, while amount stays as written.
                            listOfElements.Add(subcells[subcells.Count - 1]);
                            newCell.SetSubCells(listOfElements);
                            subcellFirst[0] = newCell;
                            cell.SetSubCells(subcellFirst);
                        }
                    }
                }
            }
            else if (cell.IsKindOf("clSQLFromList"))
            {
                // Remove all tables which are Arguments (with. param sentence)
                SubCellsHolder subcells = cell.GetSubCells();
                SubCellsHolder subcellsNew = new SubCellsHolder();
                foreach (CellHolder oneFrom in subcells)
                {
                    // Every FROM entry must be a clSQLTablePath; any other kind aborts the whole
                    // browse with an exception.
                    if (!oneFrom.IsKindOf("clSQLTablePath"))
                    {
                        throw new Exception("Unsupported cell type " + oneFrom.GetClassName() + " in FROM.");
                    }
                    string s1 = oneFrom.GetSubCells()[0].ToString();
                    // Entries whose path ends in a parameters segment are dropped and all others
                    // keep their order. This happens even when the level has no PathMaps.
                    if (!env.ArgumentHlp.IsArgumentTable(s1))
                    {
                        subcellsNew.Add(oneFrom);
                    }
                }
                cell.SetSubCells(subcellsNew);
            }

            return cell;
        }


        public CellHolder Browse(CellHolder cell, MapLevelTree2PathMaps mapLevelTree2PathMaps, string tablesPrefix)
        {
            // The root environment is built from the helper given at construction plus the map and
            // prefix, and the traversal is then delegated to the base browser.
            SqlBrowserEnv env = new SqlBrowserEnv(argumentHlp) { MapLevelTree2PathMaps = mapLevelTree2PathMaps, TablesPrefix = tablesPrefix };

            cell = base.Browse(cell, env);


            return cell;
        }


        /// <summary>
        /// Create a new browser
        /// </summary>
        protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            // Nested levels get a new browser that shares the environment's helper, so argument
            // detection is the same at every depth.
            return new SqlBrowser(((SqlBrowserEnv)env).ArgumentHlp);
        }

        protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
        {
            SqlBrowserEnv env = (SqlBrowserEnv)browserEnv;
            // The new environment shares the same map instance and prefix, so every nested level
            // looks up its PathMaps in one dictionary.
            return new SqlBrowserEnv(env.ArgumentHlp) { MapLevelTree2PathMaps = env.MapLevelTree2PathMaps, TablesPrefix = env.TablesPrefix };
        }


    }

    // -----------------------------------
    // --- Class SqlBrowserEnv
    // -----------------------------------

    internal class SqlBrowserEnv : ZalviRo.D7Sql.SqlBrowserEnv
    {

        private IArgumentsHelper argumentHlp;

        public SqlBrowserEnv(IArgumentsHelper argumentHlp)
        {
            this.argumentHlp = argumentHlp;
        }

        public MapLevelTree2PathMaps MapLevelTree2PathMaps { get; set; }
        /// <summary>
        /// Null means table names are placed under no prefix.
        /// </summary>
        public string TablesPrefix { get; set; }

        public IArgumentsHelper ArgumentHlp
        {
            get
            {
                return argumentHlp;
            }
        }
    }
}
