/*
 * Maps a level key from the SQL tree to the TablesFieldsAndCriterias found at that level, and
 * creates an entry the first time a level is requested.
 */
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    public class MapLevelInSqlToTablesFieldsAndCriterias : Dictionary<string, TablesFieldsAndCriterias>, IMapLevelInSqlToTablesFieldsAndCriterias
    {

        /// <summary>
        /// Passes the same helper and flag to every level's ReworkData, visiting the levels in
        /// dictionary order.
        /// </summary>
        public void ReworkData(IArgumentsHelper argumentHlp, bool ignoreFieldsWithoutPrefix)
        {
            foreach (KeyValuePair<string, TablesFieldsAndCriterias> kvp in this)
            {
                TablesFieldsAndCriterias tmc = kvp.Value;
                tmc.ReworkData(argumentHlp, ignoreFieldsWithoutPrefix);
            }
        }

        public TablesFieldsAndCriterias GetTablesFieldsAndCriterias(string levelInSQl)
        {
            if (!ContainsKey(levelInSQl))
            {
                this[levelInSQl] = new TablesFieldsAndCriterias();
            }
            return this[levelInSQl];
        }


    }
}
