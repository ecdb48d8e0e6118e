/*
 * Rewrites table and column names in a D7SQL cell tree to their database names, using per-level
 * PathMaps and an optional tables prefix. It works on the cell returned by CreateCopy, not on the
 * argument.
 */
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Paths
{
    public class PathReplacer
    {
        MapLevelTree2PathMaps mapLevelTree2PathMaps;
        string tablesPrefix;

        public PathReplacer(MapLevelTree2PathMaps mapLevelTree2PathMaps, string tablesPrefix)
        {
            this.mapLevelTree2PathMaps = mapLevelTree2PathMaps;
            this.tablesPrefix = tablesPrefix;
        }

        public CellHolder Browse(CellHolder cell)
        {
            var newCell = cell.CreateCopy();
            SqlBrowser sqlBrowser = new SqlBrowser();
            newCell = sqlBrowser.Browse(newCell, mapLevelTree2PathMaps, tablesPrefix);
            return newCell;
        }
    }
}
