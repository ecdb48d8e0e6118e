/*
 * Keys PathMaps by SQL level path; GetPathMap creates an empty PathMaps the first time a level is
 * requested.
 */
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Paths
{
    public class MapLevelTree2PathMaps : Dictionary<string, PathMaps>
    {
        public PathMaps GetPathMap(string levelInSql)
        {
            if (!ContainsKey(levelInSql))
            {
                this[levelInSql] = new PathMaps();
            }
            return this[levelInSql];
        }
    }
}
