/*
 * Walks a parsed SQL SELECT cell tree and records, for each query level, the tables, aliases and
 * selected fields in TablesFieldsAndCriterias objects kept in a shared map. Browse starts the walk
 * with a SqlBrowserEnv that carries that map. Whenever the base browser builds an env for a level
 * through createNewEnv, a fresh TablesFieldsAndCriterias is registered under the level's full path
 * and becomes the current one. ManageD7SQLCell fills the current object from FROM lists itself,
 * passes select lists to SqlSelectListBrowser and WHERE conditions and predicates to
 * SqlWhereBrowser, and then stops the default descent into those subtrees.
 */
using System;
using ZalviRo.D7Sql;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    internal class SqlBrowser : ZalviRo.D7Sql.SqlBrowser
    {
        /// <summary>
        /// Argument helper given to each env this browser creates in Browse and createNewEnv.
        /// </summary>
        protected IArgumentsHelper argumentHlp = null;

        public SqlBrowser(IArgumentsHelper argumentHlp)
        {
            this.argumentHlp = argumentHlp;
        }

        /// <summary>
        /// Per-cell hook of the base browser. It returns the cell to keep, which is the
        /// sub-browser's result where one ran, and sets ProcessSubCells to false once a sub-browser
        /// has handled the subtree. Unmatched kinds are returned unchanged.
        /// </summary>
        protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            // The cast relies on the env coming from Browse or createNewEnv, which both build this
            // derived type.
            SqlBrowserEnv parentEnv = (SqlBrowserEnv)browserEnv;
            TablesFieldsAndCriterias parent = parentEnv.CurrentFieldsAndCriterias;

            if (cell.IsNull()) return cell;

            if (
                cell.IsKindOf("CCellSelectStatement") ||
                cell.IsKindOf("clSQLSelect") ||
                cell.IsKindOf("clD7SQLSelectStatement") ||
                cell.IsKindOf("clSQLSelectClause") ||
                cell.IsKindOf("clSQLUniqueNull") ||
                false
            )
            {
                // Nothing to do just let process subcells
            }
            else if (
                cell.IsKindOf("clSQLSelectList")
                )
            {
                // A new SqlSelectListBrowser is made for each select list, so its pending alias
                // starts empty. It records the fields into the same current level.
                cell = new SqlSelectListBrowser().Browse(cell, browserEnv, false);
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (
                cell.IsKindOf("clSQLSelectElement") ||
                cell.IsKindOf("clSQLColumnPath") ||
                cell.IsKindOf("clSQLPathElementList") ||
                cell.IsKindOf("clSQLIdentifier2") ||
                cell.IsKindOf("clSQLIdentifier2") ||
                cell.IsKindOf("clSQLSelectElement") ||
                cell.IsKindOf("clSQLColumnPath") ||
                cell.IsKindOf("clSQLPathElementList") ||
                cell.IsKindOf("clSQLIdentifier2") ||
                cell.IsKindOf("clSQLIdentifier2") ||
                cell.IsKindOf("clSQLSelectElement") ||
                cell.IsKindOf("clSQLColumnPath") ||
                cell.IsKindOf("clSQLPathElementList") ||
                cell.IsKindOf("clSQLIdentifier2") ||
                cell.IsKindOf("clSQLIdentifier2") ||
                false
            )
            {
                // Nothing to do just let process subcells
            }
            else if (cell.IsKindOf("clSQLFromList"))
            {
                // Each FROM entry adds one table name and one alias, so TableNames and
                // TableAliases stay parallel. For example, FROM Orders o, Customers gives names
                // [Orders, Customers] and aliases [o, Customers].
                foreach (CellHolder cell2 in cell.GetSubCells())
                {
                    // Any FROM entry that is not a table path stops the walk with an exception.
                    if (!cell2.IsKindOf("clSQLTablePath")) throw new Exception("Unsupported cell type " + cell2.GetClassName() + " in FROM.");
                    SubCellsHolder subCells2 = cell2.GetSubCells();
                    // The text of the first subcell is taken as the table name.
                    parent.TableNames.Add(subCells2[0].ToString());
                    if (cell2.IsKindOf("clSQLTablePathWithAlias"))
                    {
                        parent.TableAliases.Add(cell2.clSQLTablePathBase_GetAliasAsString());
                    }
                    else
                    {
                        // Without an alias, the table name is stored as its alias.
                        parent.TableAliases.Add(subCells2[0].ToString());
                    }
                }
            }
            else if (
                cell.IsKindOf("clSQLTablePathWithAlias") ||
                cell.IsKindOf("clSQLTablePathBase") ||
                cell.IsKindOf("clSQLPathElementList") ||
                cell.IsKindOf("clSQLSelectOptions") ||
                false
            )
            {
                // Nothing to do just let process subcells
                    }
            else if (cell.IsKindOf("clSQLSearchCondition"))
            {
                // The root tree node and this env are passed to SqlWhereBrowser. Its result
                // replaces the cell, and the subtree is not walked again here.
                cell = SqlWhereBrowser.CreateNewBrowser(parentEnv.RootTreeNode, parentEnv).Browse(cell, browserEnv);
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (cell.IsKindOf("clSQLPredicatBinaryOperator"))
            {
                // Binary, IN and BETWEEN predicates are sent to SqlWhereBrowser in the same way as
                // a search condition.
                cell = SqlWhereBrowser.CreateNewBrowser(parentEnv.RootTreeNode, parentEnv).Browse(cell, browserEnv);
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (cell.IsKindOf("clSQLPredicatIn"))
            {
                cell = SqlWhereBrowser.CreateNewBrowser(parentEnv.RootTreeNode, parentEnv).Browse(cell, browserEnv);
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (cell.IsKindOf("clSQLPredicatBetween"))
            {
                cell = SqlWhereBrowser.CreateNewBrowser(parentEnv.RootTreeNode, parentEnv).Browse(cell, browserEnv);
                oneCellHolderData.ProcessSubCells = false;
            }

            return cell;
        }

        public CellHolder Browse(CellHolder cell, MapLevelInSqlToTablesFieldsAndCriterias mapLevel2FieldsAndCriterias)
        {
            // The caller's map receives one TablesFieldsAndCriterias per level through
            // createNewEnv, so the results are read from it after the walk.
            SqlBrowserEnv browserEnv = new SqlBrowserEnv(this.argumentHlp) { MapLevel2FieldsAndCriterias = mapLevel2FieldsAndCriterias };

            cell = base.Browse(cell, browserEnv);

            return cell;
        }

        protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            // The nested browser reuses the argument helper carried by the env.
            return new SqlBrowser(((SqlBrowserEnv)env).ArgumentHlp);
        }

        protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
        {
            SqlBrowserEnv sqlBrowserEnv = (SqlBrowserEnv)browserEnv;
            // The new env shares the same map object, so every level writes into the one map given
            // to Browse.
            SqlBrowserEnv newBrowserEnv = new SqlBrowserEnv(this.argumentHlp) { MapLevel2FieldsAndCriterias = sqlBrowserEnv.MapLevel2FieldsAndCriterias };
            TablesFieldsAndCriterias newFieldsAndCriterias = new TablesFieldsAndCriterias();
            // The level's full path is the key that identifies this query level in the map.
            string key = levelTreeNode.FullPath;
            sqlBrowserEnv.MapLevel2FieldsAndCriterias[key] = newFieldsAndCriterias;
            newBrowserEnv.CurrentFieldsAndCriterias = newFieldsAndCriterias;
            return newBrowserEnv;
        }


    }
}
