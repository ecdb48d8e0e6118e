/*
 * Walks a parsed SQL cell tree with a browser that creates a new TablesFieldsAndCriterias for each
 * level of the tree. Each one is recorded in one map shared by every level and keyed by the
 * level's full path. Select-option cells are handed to a separate where browser rather than to the
 * base walk. Go creates the empty map and starts the walk.
 */
using System;
using ZalviRo.D7Sql;
using ZalviRo.SqlCells.Wrapper;
using ZalviRo.D7Sql.Arguments.Parameters.Where.Extract____________________________;
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.D7Sql.Arguments;

namespace ZalviRo.D7Sql.Arguments.Parameters.Where.Extract
{
    public class ParametersExtractor
    {
        /// <summary>
        /// The map passed to Browse is filled as a side effect of the walk.
        /// </summary>
        public void Go(IArgumentsHelper argumentHlp, CellHolder cell, Parameters.ParametersExtractor parametersExtractor)
        {
            MapLevelInSqlToTablesFieldsAndCriterias mapLevelInSqlToFieldsAndCriterias = new MapLevelInSqlToTablesFieldsAndCriterias();
            SqlBrowser sqlBrowser = new SqlBrowser(argumentHlp);
            sqlBrowser.Browse(cell, mapLevelInSqlToFieldsAndCriterias);

            throw new Exception("*** TODO ***");
        }
    }

    internal class TESTBROWSER : CellHolderBrowser
    {
        /// <summary>
        /// Returns a fixed text cell in place of whatever cell it is given, and stops its children
        /// from being visited.
        /// </summary>
        protected override CellHolder ManageCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            oneCellHolderData.ProcessSubCells = false;

            return CellHolder.CreateCellAsIs("NEW RETCELL IN TESTBROWSER");
        }
    }


    // INHERITANCE

    internal class SqlBrowser : ZalviRo.D7Sql.Arguments.Parameters.SqlBrowser
    {
        public SqlBrowser(IArgumentsHelper argumentHlp) : base(argumentHlp)
        {
        }

        protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            // The env must be this namespace's SqlBrowserEnv, as built by Browse or createNewEnv;
            // any other type throws InvalidCastException.
            SqlBrowserEnv myBrowserEnv = (SqlBrowserEnv)browserEnv;
            TablesFieldsAndCriterias currentFieldsAndCriterias = myBrowserEnv.CurrentFieldsAndCriterias;

            // Null cells are returned unchanged, with no further handling.
            if (cell.IsNull())
            {
                return cell;
            }

            else if (cell.IsKindOf("clSQLSelectOptions"))   // shared cells with another grammar 
            {
                // make a test like: select field from table where field.col2 == * and field.col3 == 'a' and field.col4 == 4.4 and field.col5 == "optionalName"
                // grammar will say: clSQLSelectOptions __ id __ clSQLWhereOptions __ clSQLWhereClause __ clSQLWhereClauseInner __ WhereClauseOrAndArray __ __ clSQLOperand __ clSQLLiteralConstant
                SqlWhereBrowser sqlWhereBrowser = (SqlWhereBrowser)SqlWhereBrowser.CreateNewBrowser(myBrowserEnv.RootTreeNode, myBrowserEnv);
                // The where browser is built for the root tree node, and the cell it returns
                // replaces the original one.
                cell = sqlWhereBrowser.Browse(cell, browserEnv);  // "cell" holds clSQLSelectOptions which we don't want to go through since it is a grammar with a different approach

                // Stops the base walk from descending again into the cells the where browser has
                // already handled.
                oneCellHolderData.ProcessSubCells = false;
            }
            else
            {
                return base.ManageD7SQLCell(myBrowserEnv, oneCellHolderData, cell);
            }
            return cell;
        }

        /// <summary>
        /// Only this top-level env receives the map directly; nested envs copy the same reference,
        /// so every level writes into one map.
        /// </summary>
        public CellHolder Browse(CellHolder cell, MapLevelInSqlToTablesFieldsAndCriterias mapLevel2FieldsAndCriterias)
        {
            SqlBrowserEnv cellHolderBrowserEnv = new SqlBrowserEnv(argumentHlp)
            {
                MapLevel2FieldsAndCriterias = mapLevel2FieldsAndCriterias
            };

            CellHolder ret = base.Browse(cell, cellHolderBrowserEnv);
            return ret;
        }

        protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            // The env must derive from the Parameters SqlBrowserEnv, or the cast throws
            // InvalidCastException.
            return new SqlBrowser(((ZalviRo.D7Sql.Arguments.Parameters.SqlBrowserEnv)env).ArgumentHlp);
        }

        protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
        {
            SqlBrowserEnv me = (SqlBrowserEnv)browserEnv;

            SqlBrowserEnv sqlBrowserEnv = new SqlBrowserEnv(argumentHlp)
            {
                MapLevel2FieldsAndCriterias = me.MapLevel2FieldsAndCriterias
            };

            // Each level gets its own empty collector, which the nested walk then fills through
            // CurrentFieldsAndCriterias.
            TablesFieldsAndCriterias tablesFieldsAndCriterias = new TablesFieldsAndCriterias();

            string nodeFullPathDebug = levelTreeNode.FullPath;
            // Two levels with the same FullPath would share one key, and the later collector would
            // replace the earlier one.
            me.MapLevel2FieldsAndCriterias[nodeFullPathDebug] = tablesFieldsAndCriterias;
            sqlBrowserEnv.CurrentFieldsAndCriterias = tablesFieldsAndCriterias;
            return sqlBrowserEnv;
        }
    }

    // SharedDataIN

    internal class SqlBrowserEnv : ZalviRo.D7Sql.Arguments.Parameters.SqlBrowserEnv
    {
        public SqlBrowserEnv(IArgumentsHelper argumentHlp) : base(argumentHlp)
        {
        }
    }
}
