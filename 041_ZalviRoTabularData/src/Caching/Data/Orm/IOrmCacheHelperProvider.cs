/*
 * Factory contract for cache helpers. OrmCacheHelperProvider creates a new OrmCacheHelper carrying
 * these arguments on every call.
 */
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.OrmCache;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    public interface IOrmCacheHelperProvider
    {
        IOrmCacheHelper GetCacheHelper(IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider, int ttlInMinutes, Scope scope);
    }
}
