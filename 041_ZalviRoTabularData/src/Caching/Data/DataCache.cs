/*
 * Caches an entity query's rows under a key made from the entity path and the parameter values,
 * within a total size limit. GetEntityData strips the special entries from a copy of the
 * parameters. It then picks by caching mode whether to look up, fetch or bypass. On a fetch it
 * materialises the rows, hands them to the row store and records a DataCacheValue with a time to
 * live. LimitsExceeded and GetNumberOfElementsToKeep supply the size test and the keep count for
 * the CacheWithLimits base.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.TabularData.Caching.Data.Infrastructure;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cache = ZalviRo.Core.Collections.Generic.Cache<string, ZalviRo.TabularData.Caching.Data.DataCacheValue>;

namespace ZalviRo.TabularData.Caching.Data
{
    class DataCache<TDataRowStore> : CacheWithLimits<string, DataCacheValue>, IDataCache
        where TDataRowStore : IDataRowStore, new()
    {
        /// <summary>
        /// Holds the stored rows; cache entries keep only a locator into it.
        /// </summary>
        IDataRowStore _dataRowStore;

        public double EntityDataTTLInMinutes { get; set; }
        public long MaxSizeInKB { get; set; }


        public DataCache() : base()
        {
            // Defaults are a 5-minute TTL for the default mode and a 20480 KB total limit.
            EntityDataTTLInMinutes = 5;
            MaxSizeInKB = 20 * 1024;
            _dataRowStore = new TDataRowStore();
        }

        public override void Set(string key, DataCacheValue value)
        {
            // Items above three quarters of the limit are not stored; with the default 20480 KB,
            // that is anything over 15360 KB.
            if (value.DataRowLocator.Length / 1024d > MaxSizeInKB * 0.75) return; // Cache item too big?
            base.Set(key, value);
        }


        IEnumerable<DataRow> LookupEntityData(string key, IEntity entity)
        {
            DataCacheValue iw = Lookup(key);
            if (iw != null)
            {
                return iw.DataRowLocator.GetRows();
            }
            else return null;
        }

        IEnumerable<DataRow> LookupEntityData(IEntity entity, IParametersEntityValues parametersValues)
        {
            string key = BuildKey(entity, parametersValues);
            return LookupEntityData(key, entity);
        }

        static string BuildKey(IEntity entity, IParametersEntityValues parametersValues)
        {
            // BitConverter.ToString renders the identifier bytes as dash-separated hex, so the key
            // is the path plus a readable form of the parameter identifier.
            string key = entity.Path + "/" + BitConverter.ToString(parametersValues.GetUniqueIdentifier());
            return key;
        }



        /// <summary>
        /// Gets data from the cache or from the underlying rows provider.
        /// </summary>
        /// <param name="entity">Entity.</param>
        /// <param name="parametersValues">Parameters values.</param>
        /// <param name="rowsProviderProvider">Underlying rows provider provider.</param>
        /// <returns></returns>
        public IRowsProvider GetEntityData(IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider)
        {
            // Works on a clone so that removing the special entries does not change the caller's
            // parameter set.
            parametersValues = parametersValues.Clone() as IParametersEntityValues;

            int? cachingMode = Common.GetCachingMode(parametersValues);
            // These entries are dropped before BuildKey, so the key is computed without them; only
            // the caching mode is used here.
            parametersValues.Values.Remove("<scope>");
            parametersValues.Values.Remove("<index>");
            parametersValues.Values.Remove("<synonym>");

            string key; IEnumerable<DataRow> dtWrapper;
            if (cachingMode == 0) // Cache OFF
            {
                key = string.Empty; dtWrapper = null;
            }
            else
            {
                key = BuildKey(entity, parametersValues);

                // The default (null) and positive modes may be served from cache; negative modes
                // skip the lookup and always fetch fresh rows.
                if (cachingMode == null || cachingMode > 0) dtWrapper = LookupEntityData(key, entity);
                else dtWrapper = null;
            }

            if (dtWrapper == null)
            {
                // With caching off, the provider is returned as is, without materialising or
                // storing rows.
                if (cachingMode == 0) return rowsProviderProvider.GetRowsProvider(entity, parametersValues); // Cache OFF

                using (IRowsProvider rp = rowsProviderProvider.GetRowsProvider(entity, parametersValues))
                {
                    // Rows are copied into a list inside the using block, so they stay usable
                    // after the provider is disposed.
                    dtWrapper = rp.AsEnumerable().ToList(); // Pull data from provider
                }


                if (cachingMode != 0)
                {
                    IDataRowLocator dataRowLocator = _dataRowStore.StoreRows(entity, parametersValues, dtWrapper);

                    double ttl;
                    // TTL example: null uses EntityDataTTLInMinutes, 30 gives 30 minutes, and -30
                    // also gives 30 minutes.
                    if (cachingMode == null) ttl = EntityDataTTLInMinutes;
                    else if (cachingMode > 0) ttl = (double)cachingMode;
                    else ttl = -(double)cachingMode;


                    this[key] = new DataCacheValue(entity.Path, dataRowLocator, ttl);
                }
            }
            // Cache hits and fresh fetches both return the rows wrapped in a new provider over the
            // enumerable.
            return new RowsProviderWithEnumerable(entity, parametersValues, dtWrapper);
        }

        protected override bool LimitsExceeded()
        {
            long size = 0;
            // Sums the byte lengths of all entries over a snapshot from ToList. For example, three
            // 8 MB entries give 24576 KB, which exceeds the default 20480 KB.
            foreach (KeyValuePair<string, DataCacheValue> kvp in ToList()) size += kvp.Value.DataRowLocator.Length;

            return size / 1024d > MaxSizeInKB;
        }

        protected override int GetNumberOfElementsToKeep()
        {
            // Keeps 60% of the entries, truncated, so 7 entries keep 4.
            return (int)(Count * 0.6);
        }
    }
}
