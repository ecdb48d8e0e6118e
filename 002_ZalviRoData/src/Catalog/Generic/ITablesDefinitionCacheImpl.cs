/*
 * A table definition cache backed by a dictionary keyed by path. On a miss it runs the base
 * class's full search, which throws if nothing is found and stores the result.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Catalog.Generic
{
    public class ITablesDefinitionCacheImpl : ITablesDefinitionCacheImplBase
    {
        private Dictionary<String, IOneTableDefinition> mapPath2TableDefinition = new Dictionary<String, IOneTableDefinition>();

        public override IOneTableDefinition GetTableDefinition(string path, ITablesBrowser tablesBrowser)
        {
            // A stored null counts as a hit, so a path cached as not found returns null without a
            // new search.
            if (mapPath2TableDefinition.ContainsKey(path))
                return mapPath2TableDefinition[path];
            // A null browser makes the lookup cache-only; the base search relies on this when it
            // probes ancestor paths.
            if (tablesBrowser == null)
                return null;
            return SearchOneTableDefinition(path, tablesBrowser);
        }

        public override void StoreTableDefinition(string path, IOneTableDefinition oneTableDefinition)
        {
            mapPath2TableDefinition[path] = oneTableDefinition;
        }

        public override void RemoveTableDefinition(string path)
        {
            mapPath2TableDefinition.Remove(path);
        }
    }
}
