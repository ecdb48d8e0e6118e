/*
 * Reads one SELECT list and, for every column path, appends its final name, its alias and the path
 * elements before the name to the current level's TableFieldsAndCriterias. The alias sits on the
 * select element, which is reached before its column path. lastAlias therefore carries it from one
 * managed cell to the next in browse order.
 */
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;
using System.Linq;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Parameters
{
    class SqlSelectListBrowser : ZalviRo.SqlCells.CellHolderBrowser
    {
        /// <summary>
        /// Holds an alias from an aliased select element that no column has taken yet. The
        /// parameter browser creates a new instance for each select list, so this starts null.
        /// </summary>
        String lastAlias;

        protected override CellHolder ManageCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder oldCell)
        {
            //Récupération du TableFieldsAndCriterias
            SqlBrowserEnv sqlBrowserEnv = (SqlBrowserEnv)browserEnv;
            TableFieldsAndCriterias CurrentFieldsAndCriterias = sqlBrowserEnv.CurrentFieldsAndCriterias;

            // This branch is tested before the plain select-element one, so a cell matching both
            // kinds keeps its alias instead of clearing it.
            if (oldCell.IsKindOf("clSQLSelectElementWithAlias"))
            {
                //Sauvegarde de l'alias en cours
                lastAlias = oldCell.clSQLSelectElementWithAlias_GetAlias();
            }
            else if (oldCell.IsKindOf("clSQLSelectElement"))
            {
                // An element without an alias drops one that no column path took.
                lastAlias = null;
            }
            else if (
                oldCell.IsKindOf("clSQLColumnPath")
                )
            {
                //Rien pour le moment	
            }
            else if (oldCell.IsKindOf("clSQLPathElementList"))
            {
                SubCellsHolder params2 = oldCell.GetSubCells();
                // A path with no elements aborts the browse, because the last element is needed as
                // the field name.
                if (params2.Count < 1)
                {
                    throw new Exception("Unexpected number of subcells in " + oldCell.GetClassName() + " node.");
                }
                if (SqlBrowser.IsArgument(oldCell))
                {
                    throw new Exception("can't select an argument [" + oldCell.ToString() + "] node.");
                }
                else
                {
                    // Each column adds exactly one entry to SelectedFields, SelectedFieldsAliases
                    // and SelectedFieldsPrefix, keeping the three lists index-aligned. For a.b.COL
                    // under alias X they get COL, X and a copied prefix a, b; without an alias,
                    // the alias is COL.
                    CellHolder name = params2[params2.Count - 1];
                    CurrentFieldsAndCriterias.SelectedFields.Add(name.ToString());
                    if (lastAlias != null)
                    {
                        CurrentFieldsAndCriterias.SelectedFieldsAliases.Add(lastAlias);
                        // The alias is consumed so it cannot attach to a later column.
                        lastAlias = null;
                    }
                    else
                    {
                        CurrentFieldsAndCriterias.SelectedFieldsAliases.Add(name.ToString());
                    }
                    SubCellsHolder prefix = new SubCellsHolder();
                    CurrentFieldsAndCriterias.SelectedFieldsPrefix.Add(prefix);
                    for (int iSub = 0; iSub < params2.Count - 1; iSub++)
                    {
                        prefix.Add(params2[iSub].CreateCopy());
                    }
                }
                // This branch already handled the path's identifiers, so the walker does not
                // descend into them.
                oneCellHolderData.ProcessSubCells = false;
            }
            else if (
                oldCell.IsKindOf("clSQLIdentifier2") ||
                oldCell.IsKindOf("clSQLIdentifier2") ||
                oldCell.IsKindOf("clSQLSelectElement") ||
                oldCell.IsKindOf("clSQLColumnPath") ||
                oldCell.IsKindOf("clSQLPathElementList") ||
                oldCell.IsKindOf("clSQLIdentifier2") ||
                oldCell.IsKindOf("clSQLIdentifier2") ||
                oldCell.IsKindOf("clSQLSelectElement") ||
                oldCell.IsKindOf("clSQLColumnPath") ||
                oldCell.IsKindOf("clSQLPathElementList") ||
                oldCell.IsKindOf("clSQLIdentifier2") ||
                oldCell.IsKindOf("clSQLIdentifier2"))
            {
                //Rien à faire
            }
            else if (oldCell.IsKindOf("clSQLCellInParenthesis"))
            {
                //A priori on ne retrace pas les parenthèses
            }
            // The original cell is always returned; this browser only records and never rewrites
            // the tree.
            return oldCell;
        }
    }
}
