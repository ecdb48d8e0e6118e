/*
 * Decides, per request, whether rows come straight from the source or through the ORM cache, based
 * on the <scope>, <caching>, <index> and <synonym> parameters. When caching applies, it builds a
 * cache helper, may expire the existing entry, looks the entry up in the provider's Cache and
 * wraps the returned DbDataReader as a rows provider. A null result tells the caller that caching
 * is off for this request.
 */
using ZalviRo.TabularData.Caching.Provider;
using ZalviRo.TabularData.Caching.Provider.Orm;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.OrmCache;
using ZalviRo.TabularData.OrmCache.Indexes;
using System;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    internal class OrmDataCache : IDataCache
    {
        private IOrmProvider _provider;

        public OrmDataCache(IOrmProvider provider)
        {
            EntityDataTTLInMinutes = 5;
            _provider = provider;
        }

        public double EntityDataTTLInMinutes { get; set; }

        public IRowsProvider GetEntityData(IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider)
        {
            // Working on a clone keeps the key removals below from changing the caller's parameter
            // values.
            parametersValues = parametersValues.Clone() as IParametersEntityValues;

            Scope scope = Common.GetScope(parametersValues);
            if (scope == ZalviRo.TabularData.OrmCache.Scope.NoCaching)
                return null;

            int? cachingMode = Common.GetCachingMode(parametersValues);


            IIndexesDefinition indexes;
            if (_provider.CachingFeatures.HasFlag(CachingFeatures.Indexes))
                indexes = Common.GetIndexes(parametersValues);
            else
            {
                // Without index support the parameter is dropped, so it reaches neither the cache
                // helper nor the rows provider.
                parametersValues.Values.Remove("<index>");
                indexes = null;
            }

            string synonym;
            if (_provider.CachingFeatures.HasFlag(CachingFeatures.Synonyms))
                synonym = Common.GetSynonym(parametersValues);
            else
            {
                parametersValues.Values.Remove("<synonym>");
                synonym = null;
            }

            // Synonyms require a negative caching value; for example, <caching> = -60 passes,
            // while a missing value or 30 throws.
            if (!string.IsNullOrWhiteSpace(synonym) && (cachingMode == null || cachingMode >= 0))
            {
                throw new Exception("The <caching> parameter value should be defined (usually Permanent - or a negative value) and the <scope> parameter must be defined (usually Global) when the <synonym> parameter is defined.");
            }


            IRowsProvider rowsProvider;
            if (cachingMode == 0)
                rowsProvider = rowsProviderProvider.GetRowsProvider(entity, parametersValues);
            else
            {
                // A null mode uses the default TTL cut to an integer (5 by default, and 7.9
                // becomes 7); otherwise the magnitude is used, so 30 and -30 both give 30 minutes.
                int ttlInMinutes = cachingMode == null ? (int)EntityDataTTLInMinutes : Math.Abs(cachingMode.Value);
                IOrmCacheHelper cacheHelper = _provider.OrmCacheHelperProvider.GetCacheHelper(entity, parametersValues, rowsProviderProvider, ttlInMinutes, scope);

                // A negative value forces a refresh by expiring the entry before the lookup. A
                // null mode compares false here.
                if (cachingMode < 0)
                {
                    if (scope == Scope.Process)
                        throw new Exception("<scope> must be explicitely specified for a negative value of <caching>.");

                    _provider.Cache.ExpireEntityData(cacheHelper);
                }

                System.Data.Common.DbDataReader dataReader = _provider.Cache.LookupEntityData(cacheHelper, indexes, synonym);

                if (dataReader == null)
                    throw new Exception("GetEntityData: unexpected behavior.");

                rowsProvider = new RowsProviderWithDbDataReader(entity, dataReader);
            }

            return rowsProvider;
        }
    }
}
