/*
 * Walks a D7SQL cell tree level by level, renaming table references and table-qualified columns
 * from real names to the database names in the current level's PathMaps, optionally behind the
 * tables prefix. PathReplacer calls Browse, which puts the map and prefix in the root environment.
 * createNewEnv copies both into each nested environment. Each ManageD7SQLCell call looks up
 * PathMaps under the full path of its environment's root tree node. Levels without an entry keep
 * their names, but FROM items naming arguments are still removed.
 */
using ZalviRo.D7Sql;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;
using System.Collections.Generic;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Paths
{
    class SqlBrowser : ZalviRo.D7Sql.SqlBrowser
    {
        protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            SqlBrowserEnv sqlBrowserEnv = (SqlBrowserEnv)browserEnv;
            PathMaps pathMaps = null;

            // The lookup runs on every cell. A level with no PathMaps entry leaves pathMaps null,
            // which turns off both renaming branches below.
            if (sqlBrowserEnv.MapLevelTree2PathMaps.ContainsKey(sqlBrowserEnv.RootTreeNode.FullPath))
            {
                //For specific level we can find PathMaps
                pathMaps = sqlBrowserEnv.MapLevelTree2PathMaps[sqlBrowserEnv.RootTreeNode.FullPath];
            }

            if (cell.IsNull())
            {
                return cell;
            }

            if (cell.IsKindOf("clSQLTablePathBase"))
            {
                if (pathMaps!=null)
                {
                    string Alias = cell.clSQLTablePathBase_GetAliasAsString();
                    SubCellsHolder subcells = cell.GetSubCells();
                    CellHolder CellBase = subcells[0];
                    // The base name is looked up without quote delimiters; the indexer throws
                    // KeyNotFoundException when the map has no entry for it.
                    string sBase = ZalviRo.Data.Helper.RemoveDelimitersFromPath(CellBase.ToString(), '.', '\"');
                    string newBase = pathMaps.MapRealName2DatabaseName[sBase];
                    newBase = ZalviRo.Data.Helper.AddDelimiter(newBase, '\"');
                    // With a prefix, the mapped name is placed after it in one dotted path, so
                    // prefix SCH and a mapping from T to DBT give identifiers SCH and DBT after
                    // the split.
                    if (sqlBrowserEnv.TablesPrefix != null) newBase = ZalviRo.Data.Helper.BuildPath(sqlBrowserEnv.TablesPrefix, newBase, '.', true);

                    string[] identifiers = ZalviRo.Data.Helper.SplitPath(newBase, '.', '\"', true);
                    CellHolder pathlist = CellHolder.CreateCell("clSQLPathElementList");
                    // Each part is quoted if it is not already. The parts form a new path element
                    // list that replaces only the table-name sub-cell, leaving the other sub-cells
                    // in place.
                    foreach (string path in identifiers)
                    {
                        string newPath = path;
                        if (!ZalviRo.Data.Helper.IsDelimited(newPath, '\"'))
                        {
                            newPath = ZalviRo.Data.Helper.AddDelimiter(newPath, '\"');
                        }
                        CellHolder OneCell = CellHolder.CreateCellIdentifier2(newPath);
                        pathlist.clSQLCellList_Add(OneCell);
                    }
                    subcells[0] = pathlist;
                    cell.SetSubCells(subcells);
                }
            }
            else if (cell.IsKindOf("clSQLColumnPath"))
            {
                if (pathMaps!=null)
                {
                    SubCellsHolder Arguments = cell.GetSubCells();
                    SubCellsHolder Subtable = Arguments[0].GetSubCells();
                    // Only qualified columns are renamed; a bare column has a single element and
                    // is left as written.
                    if (Subtable.Count > 1)
                    {
                        // The owning table comes from the environment; a qualified column whose
                        // table cannot be found aborts the browse.
                        SqlBrowserEnv.OneTableAndOneAlias tableOwnedByThisColumn = sqlBrowserEnv.FindTableOwningColumn(cell);
                        if (tableOwnedByThisColumn != null)
                        {
                            string tableName = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tableOwnedByThisColumn.Name, '.', '\"');
                            // Aliased owner tables are skipped, leaving the qualifier as written;
                            // only unaliased ones get the mapped table path.
                            if (!tableOwnedByThisColumn.IsAliased)
                            {
                                CellHolder pathlist = CellHolder.CreateCell("clSQLPathElementList");
                                    
                                SubCellsHolder newSubTables = new SubCellsHolder();
                                string newTable = pathMaps.MapRealName2DatabaseName[tableName];
                                newTable = ZalviRo.Data.Helper.AddDelimiter(newTable, '\"');
                                if (sqlBrowserEnv.TablesPrefix != null) newTable = ZalviRo.Data.Helper.BuildPath(sqlBrowserEnv.TablesPrefix, newTable, '.', true);
                                string[] newIdentifiers = ZalviRo.Data.Helper.SplitPath(newTable, '.', '\"', true);
                                foreach (string path in newIdentifiers)
                                {
                                    string newPath = path;
                                    if (!ZalviRo.Data.Helper.IsDelimited(newPath, '\"'))
                                    {
                                        newPath = ZalviRo.Data.Helper.AddDelimiter(newPath, '\"');
                                    }
                                    CellHolder OneCell = CellHolder.CreateCellIdentifier2(newPath);
                                    newSubTables.Add(OneCell);
                                }
                                // Only the last element, the column name, is kept from the old
                                // path, and it is not mapped. Every qualifier element before it is
                                // replaced, so T.COL with T mapped to DBT and prefix SCH becomes
                                // SCH, DBT, COL.
                                newSubTables.Add(Subtable[Subtable.Count - 1]);
                                pathlist.SetSubCells(newSubTables);
                                Arguments[0] = pathlist;
                                cell.SetSubCells(Arguments);
                            }
                        }
                        else
                        {
                            throw new Exception("Owner table not found for [" + cell.ToString() + "]");
                        }
                    }
                }
            }
            else if (cell.IsKindOf("clSQLFromList"))
            {
                // FROM items whose table text plus a trailing dot is an argument for
                // Helper.IsArgument are dropped; every other item is kept in order. An item that
                // is not a table path aborts the browse.
                SubCellsHolder oldSubCells = cell.GetSubCells();
                // we removed the tables  whose names are Arguments
                SubCellsHolder newSubCells = new SubCellsHolder();
                foreach (CellHolder cell2 in oldSubCells)
                {
                    if (!cell2.IsKindOf("clSQLTablePath"))
                    {
                        throw new Exception("Unsupported cell type " + cell2.GetClassName() + " in FROM.");
                    }
                    if (!Helper.IsArgument(cell2.GetSubCells()[0].ToString() + "."))
                    {
                        newSubCells.Add(cell2);
                    }
                }
                cell.SetSubCells(newSubCells);
            }
            return cell;
        }

        /// <summary>
        /// Seeds the root environment with the map and prefix; a null prefix means table names get
        /// no prefix.
        /// </summary>
        public CellHolder Browse(CellHolder cell, MapLevelTree2PathMaps mapLevelTree2PathMaps, string tablesPrefix)
        {
            SqlBrowserEnv sqlBrowserEnv = new SqlBrowserEnv() { MapLevelTree2PathMaps = mapLevelTree2PathMaps, TablesPrefix = tablesPrefix };
            cell = base.Browse(cell, sqlBrowserEnv);
            return cell;
        }

        /// <summary>
        /// Nested levels are browsed by a fresh instance of this class, so the renaming applies at
        /// every depth.
        /// </summary>
        protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            return new SqlBrowser();
        }

        /// <summary>
        /// Each nested environment carries the same map and prefix. The PathMaps used there are
        /// looked up from that environment's RootTreeNode path in ManageD7SQLCell, not inherited
        /// from the parent.
        /// </summary>
        protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
        {
            SqlBrowserEnv oldSqlBrowserEnv = (SqlBrowserEnv)browserEnv;
            return new SqlBrowserEnv() { MapLevelTree2PathMaps = oldSqlBrowserEnv.MapLevelTree2PathMaps, TablesPrefix = oldSqlBrowserEnv.TablesPrefix };
        }

    }
}
