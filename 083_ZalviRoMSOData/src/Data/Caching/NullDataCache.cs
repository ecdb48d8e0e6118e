/*
 * Implements a data cache that keeps nothing: StoreEntityData ignores its data, and GetEntityData
 * always returns null.
 */
namespace ZalviRo.MS.OData.Data.Caching
{
    public class NullDataCache : IDataCache
    {
        public void StoreEntityData(IRowsProvider rowsProvider, string user, string nameSpace, string entityName, IEntityParametersValues entityParametersValues)
        {
            return;
        }

        public IRowsProvider GetEntityData(string user, string nameSpace, string entityName, IEntityParametersValues entityParametersValue)
        {
            return null;
        }
    }
}
