/*
 * Contracts for caching entity rows keyed by user, namespace, entity name and a parameter-values
 * object; StoreEntityData saves a rows provider that GetEntityData returns.
 */
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.Data.Caching
{
    public interface IEntityParametersValues
    {
        string ToString();
    }

    public interface IDataCache
    {
        void StoreEntityData(IRowsProvider rowsProvider, string user, string nameSpace, string entityName, IEntityParametersValues entityParametersValues);
        IRowsProvider GetEntityData(string user, string nameSpace, string entityName, IEntityParametersValues entityParametersValue);
    }
}
