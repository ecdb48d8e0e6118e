/*
 * Generic provider that builds its entity, field and row sub-providers through the parameterless
 * constructors of the given type arguments. Identity, configuration, credentials and quiet mode
 * are fixed at construction and exposed read-only. The sub-providers are exposed through their
 * interfaces. Dispose runs once: it disposes the entity and field providers and resets the
 * sub-provider fields to their defaults.
 */
using System;
using ZalviRo.TabularData.Provider;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Credentials;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Common;

namespace ZalviRo.TabularData.Provider
{
    public class Provider<TEntitiesProvider, TFieldInfoProvider, TRowsProviderProvider> : IProvider
        where TEntitiesProvider : IEntitiesProvider, new()
        where TFieldInfoProvider : IFieldInfoProvider, new()
        where TRowsProviderProvider : IRowsProviderProvider, new()

    {

        protected TEntitiesProvider _entitiesProvider = default(TEntitiesProvider);
        protected TFieldInfoProvider _fieldInfoProvider = default(TFieldInfoProvider);
        protected TRowsProviderProvider _rowsProviderProvider = default(TRowsProviderProvider);


        private bool _disposed = false;

        public Provider(Guid guid, IConfiguration config, ICredentialsProvider credentialsProvider, bool quietMode)
        {
            this.Guid = guid;
            this.Config = config;
            this.CredentialsProvider = credentialsProvider;
            this.QuietMode = quietMode;
            // Each provider instance gets its own fresh sub-providers. They receive no reference
            // to this provider.
            _entitiesProvider = new TEntitiesProvider();
            _fieldInfoProvider = new TFieldInfoProvider();
            _rowsProviderProvider = new TRowsProviderProvider();
        }

        public Guid Guid { get; private set; }
        public IConfiguration Config { get; private set; }
        public ICredentialsProvider CredentialsProvider { get; private set; }
        public bool QuietMode { get; private set; }

        public IEntitiesProvider EntitiesProvider { get { return _entitiesProvider; } }
        public IFieldInfoProvider FieldsProvider { get { return _fieldInfoProvider; } }
        public IRowsProviderProvider RowsProviderProvider { get { return _rowsProviderProvider; } }

        public virtual void Dispose()
        {
            if (!_disposed)
            {
                // The flag is set before disposing, so a repeated call returns at once.
                _disposed = true;

                if (_entitiesProvider != null)
                {
                    _entitiesProvider.Dispose();
                    _entitiesProvider = default(TEntitiesProvider);
                }

                if (_fieldInfoProvider != null)
                {
                    _fieldInfoProvider.Dispose();
                    _fieldInfoProvider = default(TFieldInfoProvider);
                }

                if (_rowsProviderProvider != null)
                    _rowsProviderProvider = default(TRowsProviderProvider);
            }
        }


    }
}
