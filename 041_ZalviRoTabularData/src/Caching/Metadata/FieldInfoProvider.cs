/*
 * Wraps a field-info provider with a FieldInfoCache built from the given caching provider and
 * entities provider. Both lookup methods go through that cache, which falls back to the wrapped
 * provider on a miss.
 */
using ZalviRo.TabularData.Metadata;
using System.Collections.Generic;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class FieldInfoProvider : IFieldInfoProvider
    {
        private Provider.Provider _provider;
        private IFieldInfoProvider _fieldInfoProvider;
        FieldInfoCache _fieldInfoCache;

        /// <summary>
        /// Gets and sets the field-info cache's TTL in minutes.
        /// </summary>
        public double EntitiesListTTLInMinutes { get => _fieldInfoCache.FieldInfoTTLInMinutes; set => _fieldInfoCache.FieldInfoTTLInMinutes = value; }

        public FieldInfoProvider(Provider.Provider provider, IFieldInfoProvider fieldInfoProvider, IEntitiesProvider entitiesProvider)
        {
            _provider = provider;
            _fieldInfoProvider = fieldInfoProvider;
            _fieldInfoCache = new FieldInfoCache(provider, entitiesProvider);
        }

        public IFieldInfo[] InternalGetFields(IEntity entity)
        {
            IFieldInfo[] fis = _fieldInfoCache.InternalGetFields(entity, _fieldInfoProvider);
            return fis;
        }

        public IEnumerable<IFieldInfo> GetFields(string path)
        {
            IFieldInfo[] fis = _fieldInfoCache.GetFields(path, _fieldInfoProvider);
            return fis;
        }

        public virtual void Dispose()
        {
            // Disposes only the wrapped provider; the field-info cache is left as is.
            _fieldInfoProvider.Dispose();
        }
    }
}
