/*
 * Creates a new OrmRowsProvider per request. All of them share one OrmDataCache built over the
 * given ORM provider and one in-memory DataCache backed by MemoryDataRowStore.
 */
using ZalviRo.TabularData.Caching.Provider.Orm;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    internal class OrmRowsProviderProvider : IRowsProviderProvider
    {
        private IOrmProvider _provider;
        private IRowsProviderProvider _rowsProviderProvider;

        /// <summary>
        /// Reads and writes the TTL of the shared OrmDataCache, so a change affects every rows
        /// provider already created here.
        /// </summary>
        public double EntityDataTTLInMinutes
        {
            get => _dataCache.EntityDataTTLInMinutes;
            set => _dataCache.EntityDataTTLInMinutes = value;
        }

        private IDataCache _dataCache;
        /// <summary>
        /// This is an instance field, so separate instances do not share the memory cache.
        /// </summary>
        protected IDataCache _memoryDataCache = new DataCache<Infrastructure.MemoryDataRowStore>();

        public OrmRowsProviderProvider(IOrmProvider provider, IRowsProviderProvider rowsProviderProvider)
        {
            _provider = provider;
            _dataCache = new OrmDataCache(provider);
            _rowsProviderProvider = rowsProviderProvider;
        }

        public IRowsProvider GetRowsProvider(IEntity entity, IParametersEntityValues parametersValues)
        {
            return new OrmRowsProvider(entity, parametersValues, _rowsProviderProvider, _dataCache, _memoryDataCache);
        }

        public void Dispose()
        {
        }
    }
}
