/*
 * Carries the shared level-path map and optional tables prefix to every level.
 */
using ZalviRo.D7Sql;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Paths
{
    class SqlBrowserEnv : ZalviRo.D7Sql.SqlBrowserEnv
    {
        public MapLevelTree2PathMaps MapLevelTree2PathMaps { get; set; }
        public string TablesPrefix { get; set; }
    }
}
