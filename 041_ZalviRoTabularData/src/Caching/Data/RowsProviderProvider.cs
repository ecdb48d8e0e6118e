/*
 * Hands out caching RowsProvider instances that wrap the given provider factory. All of them share
 * the one DataCache created here, backed by in-memory row storage, so rows fetched for one request
 * can serve later requests with the same key.
 */
using ZalviRo.TabularData.Caching.Data.Infrastructure;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Data
{
    class RowsProviderProvider : IRowsProviderProvider
    {
        private Provider.Provider _provider;
        private IRowsProviderProvider _rowsProviderProvider;

        /// <summary>
        /// Forwards to the shared cache's default TTL.
        /// </summary>
        public double EntityDataTTLInMinutes { get => _dataCache.EntityDataTTLInMinutes; set => _dataCache.EntityDataTTLInMinutes = value; }
        protected IDataCache _dataCache = new DataCache<MemoryDataRowStore>();

        public RowsProviderProvider(Provider.Provider provider, IRowsProviderProvider rowsProviderProvider)
        {
            _provider = provider;
            _rowsProviderProvider = rowsProviderProvider;
        }

        public IRowsProvider GetRowsProvider(IEntity entity, IParametersEntityValues parametersValues)
        {
            return new RowsProvider(entity, parametersValues, _rowsProviderProvider, _dataCache);
        }

        public void Dispose()
        {
        }
    }
}
