/*
 * Declares the contract for storing the items of one project item type as entities in an OData
 * metadata store, and for removing them by name. In Store, entitiesFlags and cachingBehaviors run
 * in parallel with items. A null oDataStartNameSpace makes the shown implementation use the
 * project's own start namespace.
 */
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using d7vnrtEXLib;

namespace ZalviRo.MS.OData.Provider.RENRINO.Metadata
{
    public interface ISchema
    {
        void Store(
            ISchemas schemas,
            IZalviRoProject project,
            tagZalviRoProjectItemType itemType,
            string[] items,
            EntityFlags[] entitiesFlags,
            ICachingBehavior[] cachingBehaviors,
            string oDataStartNameSpace = null);

        void Remove(
            ISchemas schemas, 
            IZalviRoProject project,
            tagZalviRoProjectItemType itemType,
            string[] items,
            string oDataStartNameSpace = null);

    }
}
