/*
 * Serves an entity's rows through the shared data cache while staying cancelable and disposable.
 * AsEnumerable passes this object as the provider factory, so on a cache miss the cache calls back
 * into GetRowsProvider. That call records the underlying provider in
 * _currentRowsProviderUsedByCache while rows are pulled. The provider the cache returns is kept in
 * _rowsProvider for Cancel and Dispose, and shared fields are read and written under lock(this).
 */
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System.Collections.Generic;
using System.Data;

namespace ZalviRo.TabularData.Caching.Data
{
    class RowsProvider : ZalviRo.TabularData.Data.RowsProvider, IRowsProviderProvider, ICachingRowsProvider
    {
        private IRowsProviderProvider _rowsProviderProvider;
        IDataCache _dataCache;

        IRowsProvider _rowsProvider;
        /// <summary>
        /// Set only while the cache fetches through GetRowsProvider and cleared in AsEnumerable's
        /// finally, so Cancel can reach a fetch still in progress.
        /// </summary>
        protected IRowsProvider _currentRowsProviderUsedByCache;

        internal IRowsProviderProvider RowsProviderProvider
        {
            get { lock (this) return _rowsProviderProvider; }
            set { lock (this) _rowsProviderProvider = value; }
        }

        public RowsProvider(IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider, IDataCache dataCache) : base(entity, parametersValues)
        {
            _rowsProviderProvider = rowsProviderProvider;
            _dataCache = dataCache;
            Entity = entity; _parametersValues = parametersValues;
        }

        protected override void ResetParameters() { }

        public override IEnumerable<DataRow> AsEnumerable()
        {
            try
            {
                // Called outside the lock, so Cancel can take the lock and reach the in-progress
                // fetch meanwhile.
                IRowsProvider rowsProvider = _dataCache.GetEntityData(Entity, _parametersValues, this);

                lock (this)
                {
                    _rowsProvider = rowsProvider;
                    return rowsProvider.AsEnumerable();
                }
            }
            finally { lock (this) _currentRowsProviderUsedByCache = null; }
        }

        bool _disposed = false;
        public override void Dispose()
        {
            base.Dispose();
            // The flag makes repeated Dispose calls release the stored provider only once.
            if (!_disposed)
            {
                _disposed = true;
                lock (this)
                {
                    if (_rowsProvider != null)
                    {
                        _rowsProvider.Dispose(); _rowsProvider = null;
                    }
                }
            }
        }
        public override void Cancel()
        {
            IRowsProvider rowsProvider, cachingRowsProvider;

            // Both fields are copied under the lock. If no result is stored yet, the provider the
            // cache is still pulling from is canceled instead.
            lock (this) { rowsProvider = _rowsProvider; cachingRowsProvider = _currentRowsProviderUsedByCache; }
            if (rowsProvider == null)
            {
                if (cachingRowsProvider is ICancelableRowsProvider) ((ICancelableRowsProvider)cachingRowsProvider).Cancel();
            }
            else
            {
                if (_rowsProvider is ICancelableRowsProvider) ((ICancelableRowsProvider)_rowsProvider).Cancel();
            }
        }

        public virtual IRowsProvider GetRowsProvider(IEntity entity, IParametersEntityValues parametersValues)
        {
            lock (this)
            {
                // Delegates to the wrapped provider factory; GetEntityData calls this on a cache
                // miss or when caching is off.
                _currentRowsProviderUsedByCache = _rowsProviderProvider.GetRowsProvider(entity, parametersValues);
                return _currentRowsProviderUsedByCache;
            }
        }

        public IRowsProvider UnderlyingRowsProvider
        {
            get { lock (this) return _rowsProvider; }
            internal set { lock (this) _rowsProvider = value; }
        }
    }
}
