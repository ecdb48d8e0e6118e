/*
 * Walks a D7SQL cell tree level by level and records, for each level tree node path, the tables,
 * aliases and selected fields the query uses. ParametersExtractor starts it through Browse, which
 * puts the caller's dictionary in the root environment. Whenever the base browser opens a level,
 * createNewEnv adds a fresh TableFieldsAndCriterias under that level's full path and makes it
 * current. ManageD7SQLCell then writes FROM tables into the current entry and hands select lists
 * to SqlSelectListBrowser and WHERE conditions to SqlWhereBrowser. For cells those browsers
 * already covered, it stops the base walker from descending.
 */
using ZalviRo.D7Sql;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;
using System.Collections.Generic;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Parameters
{
    /// <summary>
    /// Replaces each cell it manages with a new cell built as-is from a fixed text, and stops
    /// descent into that cell's sub-cells.
    /// </summary>
    class TESTBROWSER : ZalviRo.SqlCells.CellHolderBrowser
    {
        protected override CellHolder ManageCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            oneCellHolderData.ProcessSubCells = false;
            var newCell = CellHolder.CreateCellAsIs("NEW RETCELL IN TESTBROWSER");
            return newCell;
        }
    }

    class SqlBrowser : ZalviRo.D7Sql.SqlBrowser
    {
        protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            // The cast succeeds for environments built by Browse and createNewEnv below; any other
            // environment type throws InvalidCastException here.
            SqlBrowserEnv sqlBrowserEnv = (SqlBrowserEnv)browserEnv;
            TableFieldsAndCriterias CurrentFieldsAndCriterias = sqlBrowserEnv.CurrentFieldsAndCriterias;

            if (cell.IsNull())
            {
                return cell;
            }
            if (cell.IsKindOf("CCellSelectStatement") || cell.IsKindOf("clSQLSelect") || cell.IsKindOf("clD7SQLSelectStatement") || cell.IsKindOf("clSQLSelectClause") || cell.IsKindOf("clSQLUniqueNull"))
            {
                //rien pour le moment
            }
            else if (cell.IsKindOf("clSQLSelectList"))
            {
                // SqlSelectListBrowser browses the select list as a whole and appends fields,
                // aliases and prefixes to the current entry. Clearing ProcessSubCells keeps the
                // base walker from visiting the same elements again.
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
                cell.IsKindOf("clSQLIdentifier2"))
            {
                //a priori rien à faire
            }
            else if (cell.IsKindOf("clSQLFromList"))
            {
                // Each FROM item adds one table name and one alias, so TableNames and TableAliases
                // stay index-paired. For example, FROM T1 a, T2 gives names T1, T2 and aliases a,
                // T2. Any item that is not a table path aborts the whole browse.
                foreach (CellHolder cell2 in cell.GetSubCells())
                {
                    TableFieldsAndCriterias tableFieldsAndCriterias = CurrentFieldsAndCriterias;
                    if (!cell2.IsKindOf("clSQLTablePath"))
                    {
                        throw new Exception("Unsupported cell type " + cell2.GetClassName() + " in FROM.");
                    }
                    SubCellsHolder subSubCells = cell2.GetSubCells();
                    // The first sub-cell of the table path supplies the table name text.
                    tableFieldsAndCriterias.TableNames.Add(subSubCells[0].ToString());
                    if (cell2.IsKindOf("clSQLTablePathWithAlias"))
                    {
                        tableFieldsAndCriterias.TableAliases.Add(cell2.clSQLTablePathBase_GetAliasAsString());
                    }
                    else
                    {
                        //Pas d'alias on met directement un alias comme le table name
                        tableFieldsAndCriterias.TableAliases.Add(subSubCells[0].ToString());
                    }
                }
            }
            else if (
                cell.IsKindOf("clSQLTablePathWithAlias") ||
                cell.IsKindOf("clSQLTablePathBase") ||
                cell.IsKindOf("clSQLPathElementList") ||
                cell.IsKindOf("clSQLSelectOptions"))
            {
                //a priori rien à faire

            }
            else if (cell.IsKindOf("clSQLSearchCondition"))
            {
                // Search conditions, binary predicates and IN predicates each get a new
                // SqlWhereBrowser rooted at the current level node. That browser handles the whole
                // condition subtree, so sub-cell processing is switched off afterwards.
                cell = SqlWhereBrowser.CreateNewBrowser(sqlBrowserEnv.RootTreeNode, sqlBrowserEnv).Browse(cell, browserEnv);
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (cell.IsKindOf("clSQLPredicatBinaryOperator"))
            {
                cell = SqlWhereBrowser.CreateNewBrowser(sqlBrowserEnv.RootTreeNode, sqlBrowserEnv).Browse(cell, browserEnv);
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (cell.IsKindOf("clSQLPredicatIn"))
            {
                cell = SqlWhereBrowser.CreateNewBrowser(sqlBrowserEnv.RootTreeNode, sqlBrowserEnv).Browse(cell, browserEnv);
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (cell.IsKindOf("clModelJoinList"))
            {
                //rien pour le moment car les ModelJoin sont parsé dans un autre browser
            }

            // The cell is returned unchanged unless one of the sub-browsers above returned a
            // replacement.
            return cell;
        }

        /// <summary>
        /// On valide qu'une string est en fait un nom d'argument lorsqu'elle commence par "@"
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static bool IsArgument(CellHolder cell)
        {
            // A null cell never counts as an argument; otherwise Helper.IsArgument decides on the
            // cell's text.
            if (cell.IsNull())
            {
                return false;
            }
            return Helper.IsArgument(cell.ToString());
        }

        /// <summary>
        /// Seeds the root environment with the caller's dictionary, which every nested environment
        /// shares, so entries for all levels end up in that one dictionary.
        /// </summary>
        public CellHolder Browse(CellHolder cell, Dictionary<string, TableFieldsAndCriterias> mapLevel2FieldsAndCriterias)
        {
            SqlBrowserEnv sqlBrowserEnv = new SqlBrowserEnv() { MapLevel2FieldsAndCriterias = mapLevel2FieldsAndCriterias };
            cell = base.Browse(cell, sqlBrowserEnv);
            return cell;
        }


        /// <summary>
        /// Every nested level gets a fresh browser of this class, so the same cell handling applies
        /// at every depth; the node and environment arguments are not used.
        /// </summary>
        protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            SqlBrowser newSqlBrowser = new SqlBrowser();
            return newSqlBrowser;
        }

        /// <summary>
        /// Builds the environment for a nested level. It shares the map, registers a new empty
        /// TableFieldsAndCriterias under the node's FullPath and makes it current, so this level's
        /// FROM and select list fill it. An earlier entry with the same path is replaced.
        /// </summary>
        protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
        {
            SqlBrowserEnv oldSqlBrowserEnv = (SqlBrowserEnv)browserEnv;
            SqlBrowserEnv newSqlBrowserEnv = new SqlBrowserEnv() { MapLevel2FieldsAndCriterias = oldSqlBrowserEnv.MapLevel2FieldsAndCriterias };
            TableFieldsAndCriterias newTableFieldsAndCriterias = new TableFieldsAndCriterias();
            string fullPath = levelTreeNode.FullPath;
            oldSqlBrowserEnv.MapLevel2FieldsAndCriterias[fullPath] = newTableFieldsAndCriterias;
            newSqlBrowserEnv.CurrentFieldsAndCriterias = newTableFieldsAndCriterias;
            return newSqlBrowserEnv;
        }

    }

}
