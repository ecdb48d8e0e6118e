/*
 * Caching provider that also supplies the cache-helper factory and the Cache that OrmDataCache
 * queries and expires.
 */
using ZalviRo.TabularData.Caching.Data.Orm;
using ZalviRo.TabularData.OrmCache;

namespace ZalviRo.TabularData.Caching.Provider.Orm
{
    public interface IOrmProvider : ICachingProvider
    {
        IOrmCacheHelperProvider OrmCacheHelperProvider { get; }
        Cache Cache { get; }
    }
}
