/*
 * Collects the fields of one SELECT list into the current level's TablesFieldsAndCriterias,
 * appending to SelectedFields, SelectedFieldsAliases and SelectedFieldsPrefix in step. An aliased
 * select element only remembers its alias in lastAlias. The path element list found beneath it
 * then uses and clears that alias when the field is recorded. ContainsPath decides beforehand
 * whether an alias has a field path to attach to.
 */
using System;
using System.Linq;
using ZalviRo.D7Sql;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    internal class SqlSelectListBrowser : CellHolderBrowser
    {
        /// <summary>
        /// Holds the alias waiting for the next field path, or null when none is pending.
        /// </summary>
        private string lastAlias;

        protected override CellHolder ManageCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            SqlBrowserEnv parentEnv = (SqlBrowserEnv)browserEnv;
            TablesFieldsAndCriterias parent = parentEnv.CurrentFieldsAndCriterias;

            if (cell.IsKindOf("clSQLSelectElementWithAlias"))
            {
                string alias = cell.clSQLSelectElementWithAlias_GetAlias();
                // An aliased element with no field path in its subtree stores null, so its alias
                // cannot attach to a later field.
                lastAlias = ContainsPath(cell) ? alias : null;
            }
            else if (
                cell.IsKindOf("clSQLSelectElement") ||
                cell.IsKindOf("clSQLColumnPath") ||
                false
            )
            {
                // Nothing to do just let process subcells
            }
            else if (cell.IsKindOf("clSQLPathElementList"))
            {
                // The sub cells of this cell contain the path to the field name or alias.
                // The elements are the steps to the field or alias name.
                // Let's manage the field

                SubCellsHolder subCells = cell.GetSubCells();
                // The last subcell is read below, so an empty path would fail there.
                if (subCells.Count < 1) throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node.");

                // The whole path text is checked, so selecting an argument is rejected.
                if (parentEnv.ArgumentHlp.IsArgument(cell.ToString())) throw new Exception("can't select an argument [" + cell.ToString() + "] node.");

                // For t.Amount AS total, Amount is recorded as the field, total as its alias, and
                // a copy of t as its prefix. Without AS, the alias is Amount.
                CellHolder lastPart = subCells[subCells.Count - 1];
                parent.SelectedFields.Add(lastPart.ToString());
                if (lastAlias != null)
                {
                    parent.SelectedFieldsAliases.Add(lastAlias);
                    lastAlias = null;
                }
                else
                {
                    parent.SelectedFieldsAliases.Add(lastPart.ToString());
                }
                // The prefix holds copies of every part except the last. One list is added per
                // field, and it is empty for a bare column name.
                SubCellsHolder listPart = new SubCellsHolder();
                parent.SelectedFieldsPrefix.Add(listPart);
                for (int i = 0; i < subCells.Count - 1;i ++ )
                {
                    listPart.Add(subCells[i].CreateCopy());
                };
                // The path has been handled completely, so its subcells are not visited.
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (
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
            else if (
                cell.IsKindOf("clSQLCellInParenthesis") ||
                false
            )
            {
                // Nothing to do just let process subcells
            }
            return cell;
        }

        /// <summary>
        /// Depth-first search that returns true when the cell or any of its descendants is a path
        /// element list.
        /// </summary>
        private static bool ContainsPath(CellHolder cell)
        {
            if (cell.IsKindOf("clSQLPathElementList")) return true;
            SubCellsHolder subCells = cell.GetSubCells();
            for (int i = 0; i < subCells.Count; i++)
            {
                if (ContainsPath(subCells[i])) return true;
            }
            return false;
        }
    }
}
