using System;
using System.Linq;
using d7vnrtEXLib;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Provider.RENRINO;
using ZalviRo.MS.OData.Provider.RENRINO.Metadata;

namespace ZalviRo.SechlpSX.OData
{
    /// <summary>
    /// The part of ProjectInfo that brings the OData cache database in line with the project: the queries the
    /// project marks as OData enabled are stored (entity, fields, caching), the others are removed.
    /// </summary>
    partial class ProjectInfo
    {
        /// <summary>
        /// An entity is OData enabled while the project holds its query and marks it so; its caching follows the query.
        /// </summary>
        void UpdateODataEnabledFlags()
        {
            var queries = Project.Queries.AsEnumerable().ToDictionary(q => q.Name);
            foreach (var entity in _entities)
            {
                IZalviRoPrjItemQueryBase query;
                entity.ODataEnabled = queries.TryGetValue(entity.Name, out query) && query.ODataEnabled;
                if (entity.ODataEnabled)
                {
                    entity.CachingBehavior = query.GetCachingBehavior();
                    entity.EntityFlags = query.ODataGlobalCache ? EntityFlags.GloballyCachedData : 0;
                }
            }
        }

        /// <summary>
        /// Stores the enabled queries and removes the entities no longer enabled; returns one line per entity.
        /// </summary>
        public string UpdateCnDODataDB()
        {
            var schemas = new ZalviRo.MS.OData.OrmCache.Schemas();
            ISchema schema = new Schema { EnableAssociations = EnableAssociations };

            var enabled = _entities.Where(e => e.ODataEnabled).ToArray();
            var removed = _entitiesCurrentlyInODataDB.Where(e => !_mapNameToEntity[e.Name].ODataEnabled).Select(e => e.Name).ToArray();
            if (removed.Length > 0)
            {
                schema.Remove(schemas, Project, tagZalviRoProjectItemType.ZalviRoPrjItemQuery, removed, ODataStartNameSpace);
            }
            if (enabled.Length > 0)
            {
                schema.Store(schemas, Project, tagZalviRoProjectItemType.ZalviRoPrjItemQuery, enabled.Select(e => e.Name).ToArray(),
                             enabled.Select(e => e.EntityFlags).ToArray(), enabled.Select(e => e.CachingBehavior).ToArray(), ODataStartNameSpace);
            }
            return string.Join(System.Environment.NewLine, _entities.Select(e => e.ToString()));
        }

        public Uri BuildODataURI(bool metadata = false,
            string scheme = "http", string host = "localhost", int port = -1,
            string root = "CnDOData", tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery)
        {
            return Provider.BuildODataURI(metadata, MenuAlias, MenuItemId, RelativePath, scheme, host, port, root, itemType);
        }
    }
}
