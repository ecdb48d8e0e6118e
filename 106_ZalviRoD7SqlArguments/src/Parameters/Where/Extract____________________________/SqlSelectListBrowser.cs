/*
 * Walks the select list of one SQL level and fills the current TablesFieldsAndCriterias with one
 * entry per selected column path. An alias element stores its alias until the next column path
 * uses it, and a plain select element clears it. For each path, the last element becomes the field
 * name, the explicit alias or the field name becomes its alias, and copies of the earlier elements
 * become its prefix. This keeps SelectedFields, SelectedFieldsAliases and SelectedFieldsPrefix the
 * same length, as ReworkData requires.
 */
using System;
using ZalviRo.D7Sql;
using ZalviRo.D7Sql.Arguments;
using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.D7Sql.Arguments.Parameters.Where.Extract____________________________;
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.Data;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using SELNENOR.Tools.CppTools.FileParser;

namespace ZalviRo.D7Sql.Arguments.Parameters.Where.Extract____________________________
{
    class SqlSelectListBrowser : CellHolderBrowser
    {
        protected override CellHolder ManageCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            // Throws InvalidCastException if the walk was not started with this namespace's
            // SqlBrowserEnv.
            SqlBrowserEnv myBrowserEnv = (SqlBrowserEnv)browserEnv;
            TablesFieldsAndCriterias me = myBrowserEnv.CurrentFieldsAndCriterias;

            if (cell.IsKindOf("clSQLSelectElementWithAlias"))
            {
                // Stored in the instance rather than the env, so the alias carries over to the
                // next path-element list this browser visits.
                string alias = cell.clSQLSelectElementWithAlias_GetAlias();
                lastAlias = alias;
            }
            else if (cell.IsKindOf("clSQLSelectElement"))
                lastAlias = null;
            else if (cell.IsKindOf("clSQLColumnPath")
                )
                ;
            else if (cell.IsKindOf("clSQLPathElementList"))    // ex: <clSQLPathElementList><id SqlColumnName="ser_u_ext__external_reference" /><id SqlColumnName="brn_dat_res_id" /></clSQLPathElementList>
            {
                SubCellsHolder cells = cell.GetSubCells();
                if (cells.Count < 1)
                    throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node.");

                // Selecting a path whose whole text is an argument is rejected.
                if (myBrowserEnv.ArgumentHlp.IsArgument(cell.ToString()))
                    throw new Exception("can't select an argument [" + cell.ToString() + "] node.");

                // For the path elements a and b, "b" becomes the field, the alias is "b" unless
                // one is pending, and the prefix holds a copy of a, which buildPath later turns
                // into "a".
                CellHolder last = cells[cells.Count - 1];

                me.SelectedFields.Add(last.ToString());

                if (lastAlias != null)
                {
                    me.SelectedFieldsAliases.Add(lastAlias);
                    // Cleared so the alias applies to one column only.
                    lastAlias = null;
                }
                else
                    me.SelectedFieldsAliases.Add(last.ToString());

                SubCellsHolder lastItemsPrefixCopy = new SubCellsHolder();
                me.SelectedFieldsPrefix.Add(lastItemsPrefixCopy);

                for (int i = 0; i < cells.Count - 1; i++)
                {
                    lastItemsPrefixCopy.Add(cells[i].CreateCopy());
                }

                // The ids inside the path were consumed here, so the walk does not visit them.
                oneCellHolderData.ProcessSubCells = false; // cut
            }
            else if (cell.IsKindOf("clSQLIdentifier2")
                || cell.IsKindOf("clSQLIdentifier2")

                || cell.IsKindOf("clSQLSelectElement")
                || cell.IsKindOf("clSQLColumnPath")
                || cell.IsKindOf("clSQLPathElementList")

                || cell.IsKindOf("clSQLIdentifier2")
                || cell.IsKindOf("clSQLIdentifier2")

                || cell.IsKindOf("clSQLSelectElement")
                || cell.IsKindOf("clSQLColumnPath")
                || cell.IsKindOf("clSQLPathElementList")

                || cell.IsKindOf("clSQLIdentifier2")
                || cell.IsKindOf("clSQLIdentifier2")
                    )
                ;
            else if (cell.IsKindOf("clSQLCellInParenthesis"))
            {
            }
            else
                ;
            // Every branch leaves the cell unchanged; this browser only records data.
            return cell;
        }

        /// <summary>
        /// This state is kept per browser instance, so an alias that no column path takes is
        /// cleared when the next select element without an alias starts.
        /// </summary>
        string lastAlias;
    }
}
