/*
 * Rows provider that first asks the database cache for the entity's data and falls back to the
 * base RowsProvider behaviour when caching is off for the request. It passes itself to the cache
 * as the source of fresh rows. Any rows provider the cache creates through GetRowsProvider is
 * therefore recorded in _currentRowsProviderUsedByCache during the call.
 */
using ZalviRo.TabularData.Caching.Data.Infrastructure;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    internal class OrmRowsProvider : RowsProvider, IOrmRowsProvider, ICachingRowsProvider, IDisposable
    {
        private IDataCache _dataCache;
        private bool _disposed = false;

        public OrmRowsProvider(IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider, IDataCache databaseCache, IDataCache memoryDataCache) : base(entity, parametersValues, rowsProviderProvider, memoryDataCache)
        {
            _dataCache = databaseCache;
        }

        public override IEnumerable<DataRow> AsEnumerable()
        {
            try
            {
                IRowsProvider rowsProvider = _dataCache.GetEntityData(Entity, _parametersValues, this);

                if (rowsProvider == null) // caching mode = NoCaching
                    return base.AsEnumerable();

                lock (this)
                {
                    // The cached source is exposed as UnderlyingRowsProvider before its rows are
                    // returned.
                    UnderlyingRowsProvider = rowsProvider;
                    return rowsProvider.AsEnumerable();
                }
            }
            finally
            {
                lock (this)
                {
                    // The field is cleared when this method returns, which can be before the
                    // returned rows have been enumerated.
                    _currentRowsProviderUsedByCache = null;
                }
            }
        }

        public override IRowsProvider GetRowsProvider(IEntity entity, IParametersEntityValues parametersValues)
        {
            lock (this)
            {
                // Uses the base class's RowsProviderProvider, so the cache's callback reaches the
                // real data source rather than this object.
                _currentRowsProviderUsedByCache = RowsProviderProvider.GetRowsProvider(entity, parametersValues);
                return _currentRowsProviderUsedByCache;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (!_disposed)
            {
                _disposed = true;
            }
        }
    }
}
