/*
 * Holds four string-to-string name maps for one SQL level. PathReplacer reads
 * MapRealName2DatabasePath and MapRealName2DatabaseName to rewrite table paths. Merge folds
 * another instance's maps into this one, so the four maps stay in step.
 */
using System.Collections.Generic;
using ZalviRo.dordelix;

namespace ZalviRo.D7Sql.Arguments.Paths
{
    public class PathMaps
    {
        private Dictionary<string, string> mapDatabaseName2RealName = new Dictionary<string, string>();
        private Dictionary<string, string> mapRealName2DatabaseName = new Dictionary<string, string>();
        private Dictionary<string, string> mapColRealName2ColDatabaseName = new Dictionary<string, string>();
        /// <summary>
        /// PathReplacer uses entries here verbatim and adds no table prefix to them, unlike names
        /// taken from mapRealName2DatabaseName.
        /// </summary>
        private Dictionary<string, string> mapRealName2DatabasePath = new Dictionary<string, string>();

        /// <summary>
        /// Merges each of PM's four maps into the matching map of this instance. PM must not be
        /// null, and MergeDictionaries decides how key clashes are resolved.
        /// </summary>
        public void Merge(PathMaps PM)
        {
            ZalviRo.dordelix.Collections.MergeDictionaries.Merge(mapDatabaseName2RealName, PM.mapDatabaseName2RealName);
            ZalviRo.dordelix.Collections.MergeDictionaries.Merge(mapRealName2DatabaseName, PM.mapRealName2DatabaseName);
            ZalviRo.dordelix.Collections.MergeDictionaries.Merge(mapColRealName2ColDatabaseName, PM.mapColRealName2ColDatabaseName);
            ZalviRo.dordelix.Collections.MergeDictionaries.Merge(mapRealName2DatabasePath, PM.mapRealName2DatabasePath);
        }

        public Dictionary<string, string> MapDatabaseName2RealName
        {
            get { return mapDatabaseName2RealName; }
        }

        public Dictionary<string, string> MapRealName2DatabaseName
        {
            get { return mapRealName2DatabaseName; }
        }

        public Dictionary<string, string> MapColRealName2ColDatabaseName
        {
            get { return mapColRealName2ColDatabaseName; }
        }

        public Dictionary<string, string> MapRealName2DatabasePath
        {
            get { return mapRealName2DatabasePath; }
        }
    }
}
