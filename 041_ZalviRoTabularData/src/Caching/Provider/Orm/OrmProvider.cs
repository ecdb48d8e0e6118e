/*
 * A caching provider variant that adds an ORM cache helper, built from the wrapped provider's Guid
 * and the configuration, and an OrmCache.Cache instance. When the Data caching flag is set, it
 * installs an ORM rows provider factory over the wrapped one.
 */
using System;

namespace ZalviRo.TabularData.Caching.Provider.Orm
{
    public class OrmProvider : Provider, IOrmProvider
    {
        public OrmProvider(ZalviRo.TabularData.Provider.IProvider provider, CachingFeatures cachingFeatures = CachingFeatures.MetadataAndDataDB) : base(provider, cachingFeatures)
        {
            OrmCacheHelperProvider = new Data.Orm.OrmCacheHelperProvider(provider.Guid, Config);
            Cache = new OrmCache.Cache();
            if (cachingFeatures.HasFlag(CachingFeatures.Data)) RowsProviderProvider = new Data.Orm.OrmRowsProviderProvider(this, provider.RowsProviderProvider);
        }

        public Data.Orm.IOrmCacheHelperProvider OrmCacheHelperProvider { get; set; }

        public OrmCache.Cache Cache { get; set; }
    }
}
