/*
 * Wraps an existing provider so that entity, field and row lookups can go through caching layers,
 * chosen per feature by flags. Identity, configuration, credentials and quiet-mode values are read
 * straight from the wrapped provider on every access. The constructor refuses to wrap another
 * instance of this class. Then, for each flag, it either builds a caching layer around the wrapped
 * sub-provider or passes the wrapped sub-provider through. The field layer receives this wrapper's
 * entities provider, so with entity caching on, field lookups see the cached entities. Dispose
 * disposes the wrapped provider once and clears the reference.
 */
using System;
using ZalviRo.TabularData.Provider;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Credentials;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Common;
using ZalviRo.TabularData.Caching.Metadata;

namespace ZalviRo.TabularData.Caching.Provider
{
    public class Provider : IProvider, ICachingProvider
    {
        /// <summary>
        /// Factory that returns the wrapper typed as its caching interface, with the same default
        /// flags as the constructor.
        /// </summary>
        public static ICachingProvider FromIProvider(IProvider provider, CachingFeatures cachingFeatures = CachingFeatures.MetadataAndData)
        {
            return new Provider(provider, cachingFeatures);
        }

        
        IProvider _provider;
        bool _disposed = false;
        public Provider(IProvider provider, CachingFeatures cachingFeatures = CachingFeatures.MetadataAndData)
        {
            this.CachingFeatures = cachingFeatures;

            // Rejects wrapping itself or any other instance of this class, so caching layers are
            // never stacked on one another.
            if (this == provider)
                throw new ArgumentException("this == provider (ZalviRo.TabularData.Caching.Provider.Provider cannot use itself).");
            else if (provider is Provider)
                throw new ArgumentException("provider (provider is a ZalviRo.TabularData.Caching.Provider.Provider; a new instance of ZalviRo.TabularData.Caching.Provider.Provider can not use another ZalviRo.TabularData.Caching.Provider.Provider)");
            _provider = provider;

            // Each flag is tested on its own with HasFlag, so any mix of entity, field and data
            // caching can be built. A cleared flag passes the wrapped sub-provider through
            // unchanged.
            if (cachingFeatures.HasFlag(CachingFeatures.Entities))
                this.EntitiesProvider = new Caching.Metadata.EntitiesProvider(this, provider.EntitiesProvider);
            else
                this.EntitiesProvider = provider.EntitiesProvider;

            // The field layer is given this.EntitiesProvider, which the block above has already
            // set, so these two blocks must stay in this order or it would receive null.
            if (cachingFeatures.HasFlag(CachingFeatures.Fields))
                this.FieldsProvider = new Caching.Metadata.FieldInfoProvider(this, provider.FieldsProvider, this.EntitiesProvider);
            else
                this.FieldsProvider = provider.FieldsProvider;

            if (cachingFeatures.HasFlag(CachingFeatures.Data))
                this.RowsProviderProvider = new Caching.Data.RowsProviderProvider(this, provider.RowsProviderProvider);
            else
                this.RowsProviderProvider = provider.RowsProviderProvider;
        }

        public Guid Guid { get { return _provider.Guid; } }
        public Config.IConfiguration Config { get { return _provider.Config; } }
        public ICredentialsProvider CredentialsProvider { get { return _provider.CredentialsProvider; } }
        public bool QuietMode { get { return _provider.QuietMode; } }

        public IEntitiesProvider EntitiesProvider { get; private set; }
        public IFieldInfoProvider FieldsProvider { get; private set; }
        /// <summary>
        /// Unlike the private setters above, the protected setter lets a subclass replace the rows
        /// layer after construction.
        /// </summary>
        public IRowsProviderProvider RowsProviderProvider { get; protected set; }

        /// <summary>
        /// The _disposed guard makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                if (_provider != null)
                {
                    _provider.Dispose();
                    _provider = null;
                }
            }
        }

        public IProvider UnderlyingProvider
        {
            get
            {
                return _provider;
            }
        }

        public CachingFeatures CachingFeatures
        {
            get;
            private set;
        }


        /// <summary>
        /// Replaces the entities layer after construction and accepts only an
        /// ICachingEntitiesProvider. FieldsProvider is not rebuilt here.
        /// </summary>
        public void SetEntitiesProvider(IEntitiesProvider entitiesProvider)
        {
            if (!(entitiesProvider is ICachingEntitiesProvider))
                throw new ArgumentException("The provided entitiesProvider must be of type ICachingEntitiesProvider", nameof(entitiesProvider));
            this.EntitiesProvider = entitiesProvider;
        }

    }
}
