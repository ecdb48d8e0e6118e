/*
 * Walks a cell tree depth-first to a depth limit, calling GetClassNameDebug on every visited cell,
 * null ones included; the subcells of null cells are never read.
 */
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.SqlCells
{
    public static class Helper
    {
        public static void ShowCell(CellHolder cell, int maxLevel, int level)
        {
            cell.GetClassNameDebug();
            // With the default maxLevel of 1, only the root at level 0 and its direct subcells at
            // level 1 are visited.
            if (cell.IsNull() == false && level < maxLevel)
            {
                SubCellsHolder subCells = cell.GetSubCells();
                foreach (CellHolder item in subCells)
                {
                    ShowCell(item, maxLevel, level + 1);
                }
            }
        }
        public static void ShowCell(CellHolder cell, int maxLevel)
        {
            ShowCell(cell, maxLevel, 0);
        }
        public static void ShowCell(CellHolder cell)
        {
            ShowCell(cell, 1, 0);
        }
    }
}
