/*
 * Converts between the generic tabular-data configuration and credential types and the M3 MI
 * client's connection parameters and field descriptions, and builds M3 providers from them.
 * ProviderProvider.GetProvider is the entry point: with a credentials provider it constructs
 * Provider from config and credentials, and without one it loads a GUI connection provider from a
 * side assembly and wraps that. Either way Provider creates a MetadataCache over its connection
 * provider and hands itself to its three sub-providers, which read metadata through it. Depending
 * on CachingFeatures the result is the bare Provider, a caching wrapper, or an OrmProvider with
 * optional OrmCacheConfig.
 */
using ZalviRo.Data;
using ZalviRo.M3.MI.Client;
using ZalviRo.M3.MI.Client.Data.Metadata.Caching;
using ZalviRo.M3.MI.TabularData.Provider.Data;
using ZalviRo.M3.MI.TabularData.Provider.Metadata;
using ZalviRo.TabularData.Caching.Provider;
using ZalviRo.TabularData.Caching.Provider.Orm;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Credentials;
using ZalviRo.TabularData.OrmCache;
using ZalviRo.TabularData.OrmCache.Config;
using ZalviRo.TabularData.Provider;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZalviRo.M3.MI.TabularData.Provider
{
    public static class Extensions
    {
        /// <summary>
        /// Wraps the user and password from the connection parameters into a CredentialsProvider,
        /// so an existing connection provider can feed the base provider's credentials argument in
        /// the second Provider constructor.
        /// </summary>
        public static ZalviRo.TabularData.Credentials.ICredentialsProvider AsCredentialsProvider(this IReadOnlyConnectionParameters connectionParameters)
        {
            return new CredentialsProvider(new ZalviRo.TabularData.Credentials.Credentials(connectionParameters.User, connectionParameters.Password));
        }

        /// <summary>
        /// Copies only host, port and key; user and password are left out here and supplied
        /// separately through AsCredentialsProvider.
        /// </summary>
        public static Config.IConfiguration AsIConfiguration(this IReadOnlyConnectionParameters connectionParameters)
        {
            return new Config.Configuration
            {
                Host = connectionParameters.Host,
                Port = connectionParameters.Port,
                Key = connectionParameters.Key,
            };
        }

        public static Config.IConfiguration AsIConfiguration(this ZalviRo.TabularData.Config.IConfiguration config)
        {
            // An object that already implements the M3 configuration interface is returned as is;
            // any other configuration is converted through Clone<Config.Configuration>().
            return (config is Config.IConfiguration) ? (config as Config.IConfiguration) : config.Clone<Config.Configuration>();
        }

        public static IConnectionParameters AsIConnectionParameters(this ZalviRo.TabularData.Config.IConfiguration config, ICredentialsProvider credentialsProvider)
        {
            return config.AsIConfiguration().AsIConnectionParameters(credentialsProvider);
        }

        public static IConnectionParameters ToIConnectionParameters(this ZalviRo.TabularData.Config.IConfiguration config)
        {
            return config.AsIConfiguration().ToIConnectionParameters();
        }

        /// <summary>
        /// Merges endpoint data from the configuration with the user ID and password from the
        /// credentials provider; GetCredentials() is expected to return a
        /// ZalviRo.TabularData.Credentials.Credentials, since UserID and Password are read from the
        /// cast result.
        /// </summary>
        public static IConnectionParameters AsIConnectionParameters(this Config.IConfiguration config, ICredentialsProvider credentialsProvider)
        {
            ZalviRo.TabularData.Credentials.Credentials credentials = credentialsProvider.GetCredentials() as ZalviRo.TabularData.Credentials.Credentials;

            return new ConnectionParameters
            {
                Host = config.Host,
                Port = config.Port,
                Key = config.Key,
                User = credentials.UserID,
                Password = credentials.Password,
            };
        }

        /// <summary>
        /// Builds parameters without user or password; GetGuiConnectionProvider passes this
        /// credential-free form to the GUI connection provider.
        /// </summary>
        public static IConnectionParameters ToIConnectionParameters(this Config.IConfiguration config)
        {
            return new ConnectionParameters
            {
                Host = config.Host,
                Port = config.Port,
                Key = config.Key,
            };
        }

        /// <summary>
        /// Normalizes any field description to this provider's FieldInfo, cloning other
        /// implementations, so that the typed overload below does the actual mapping.
        /// </summary>
        internal static Client.IField ToM3IField(this ZalviRo.TabularData.Metadata.IFieldInfo field)
        {
            Metadata.FieldInfo _field = field as Metadata.FieldInfo;

            if (_field is null)
            {
                _field = field.Clone<Metadata.FieldInfo>();
            }

            return _field.ToM3IField();
        }

        internal static Client.IField ToM3IField(this Metadata.FieldInfo field)
        {
            // The name loses its surrounding double quotes, e.g. "ABC" becomes ABC, and the length
            // passes through unchanged.
            Client.IField result = new Client.Field
            {
                FLNM = field.Name.RemoveDelimiterIfNeeded('"'),
                LENG = field.Length,
            };

            if (field.IsNumeric)
            {
                result.Type = Client.FieldType.Numeric;
            }
            else
            {
                // A DateTime field maps to Date only while date support is enabled; with
                // Client.Field.DateSupportDisabled set it becomes Char, matching
                // FieldInfo.FromFieldsDataTableRow, which then types date fields as string.
                if (false == Client.Field.DateSupportDisabled && typeof(DateTime) == field.Type)
                {
                    result.Type = Client.FieldType.Date;
                }
                else
                {
                    result.Type = Client.FieldType.Char;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Binds the generic provider base to this package's entity, field and rows sub-providers, and
    /// owns the M3 connection provider plus a metadata cache built on it.
    /// </summary>
    internal class Provider : ZalviRo.TabularData.Provider.Provider<Metadata.EntitiesProvider, Metadata.FieldInfoProvider, Data.RowsProviderProvider>, IM3Provider
    {
        /// <summary>
        /// Holds the assembly GUID after the first lookup, so the attribute is read once per
        /// process.
        /// </summary>
        private static Guid? _assemblyGuid = null;

        internal Client.Data.Metadata.Caching.MetadataCache MetadataCache { get; private set; }

        /// <summary>
        /// Used when explicit credentials are given: a new connection provider is built from config
        /// and credentials, and its cache is switched off when disableConnectionCache is true.
        /// </summary>
        public Provider(ZalviRo.TabularData.Config.IConfiguration config, ZalviRo.TabularData.Credentials.ICredentialsProvider credentialsProvider, bool quietMode, bool disableConnectionCache)
            : base(Provider.GetAssemblyGuid(), config, credentialsProvider, quietMode)
        {
            this.ConnectionProvider = new Client.Data.ConnectionProvider(config.AsIConnectionParameters(credentialsProvider), cache: null);
            this.ConnectionProvider.EnableCache = !disableConnectionCache;
            // The metadata cache is created after ConnectionProvider is assigned, because it is
            // constructed over that instance.
            this.MetadataCache = new Client.Data.Metadata.Caching.MetadataCache(this.ConnectionProvider);
            // Back-references let the sub-providers reach MetadataCache and the provider itself;
            // they are set last, once both the connection and the metadata cache exist.
            _entitiesProvider.Provider = this;
            _fieldInfoProvider.Provider = this;
            _rowsProviderProvider.Provider = this;
        }

        /// <summary>
        /// Wraps an existing connection provider, such as the GUI one; the base class still needs
        /// configuration and credentials, so both are derived from that provider's
        /// ConnectionParameters.
        /// </summary>
        public Provider(Client.Data.IConnectionProvider connectionProvider, bool quietMode=false)
            : base(Provider.GetAssemblyGuid(), connectionProvider.ConnectionParameters.AsIConfiguration(), connectionProvider.ConnectionParameters.AsCredentialsProvider(), quietMode)
        {
            this.ConnectionProvider = connectionProvider;
            this.MetadataCache = new Client.Data.Metadata.Caching.MetadataCache(this.ConnectionProvider);
            _entitiesProvider.Provider = this;
            _fieldInfoProvider.Provider = this;
            _rowsProviderProvider.Provider = this;
        }

        private static Guid GetAssemblyGuid()
        {
            if (false == Provider._assemblyGuid.HasValue)
            {
                // Takes the first GuidAttribute on the executing assembly, which is expected to
                // carry one.
                string assemblyGuid = (System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true)[0] as System.Runtime.InteropServices.GuidAttribute).Value;
                Provider._assemblyGuid = new Guid(assemblyGuid);
            }

            return Provider._assemblyGuid.Value;
        }

        ~Provider()
        {
            this.Dispose();
        }

        private bool _disposed = false;
        /// <summary>
        /// Base disposal runs on every call; the connection provider is disposed once, guarded by
        /// _disposed, and set to null so that later calls skip it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (false == this._disposed)
            {
                this._disposed = true;
                if (this.ConnectionProvider is not null)
                {
                    this.ConnectionProvider.Dispose();
                    this.ConnectionProvider = null;
                }
            }
        }

        /// <summary>
        /// Set by the constructors and cleared to null by Dispose.
        /// </summary>
        public Client.Data.IConnectionProvider ConnectionProvider { get; internal set; }
    }

    /// <summary>
    /// Factory that turns configuration and credentials into an M3 provider, optionally wrapped in
    /// a caching layer.
    /// </summary>
    public class ProviderProvider : ZalviRo.TabularData.Provider.IProviderProvider, IOrmProviderProvider
    {
        public bool DisableConnectionCache { get; set; } = false;
        private Client.PendingTransactionCheckMode _pendingTransactionCheckMode;
        public Client.PendingTransactionCheckMode PendingTransactionCheckMode { get { return _pendingTransactionCheckMode; } set { _pendingTransactionCheckMode = value; } }

        /// <summary>
        /// Defaults: data, entity and field caching on, without database storage, and pending
        /// transaction checks in SkipAndThrow mode.
        /// </summary>
        public ProviderProvider()
        {
            CachingFeatures = ZalviRo.TabularData.Caching.Provider.CachingFeatures.Data |
                              ZalviRo.TabularData.Caching.Provider.CachingFeatures.Entities |
                              ZalviRo.TabularData.Caching.Provider.CachingFeatures.Fields
            ;
            PendingTransactionCheckMode = Client.PendingTransactionCheckMode.SkipAndThrow;
        }

        public ProviderProvider(Client.PendingTransactionCheckMode pendingTransactionCheckMode) : this()
        {
            PendingTransactionCheckMode = pendingTransactionCheckMode;
        }

        /// <summary>
        /// Loaded GUI assembly, shared by all ProviderProvider instances and filled on first use by
        /// GetGuiConnectionProvider.
        /// </summary>
        private static Assembly _gui = null;
        public CachingFeatures CachingFeatures { get; set; }

        public ZalviRo.TabularData.Provider.IProvider GetProvider(ZalviRo.TabularData.Config.IConfiguration config, ICredentialsProvider credentialsProvider, bool quietMode=false)
        {
            Provider _provider;

            // Without credentials the GUI connection provider is used; in quiet mode that route is
            // refused with an exception.
            if (null == credentialsProvider)
            {
                if (quietMode)
                {
                    throw new ArgumentNullException("credentialsProvider is null and quiet mode is enabled; can't go on.");
                }

                Client.Data.IConnectionProvider connectionProvider = ProviderProvider.GetGuiConnectionProvider(config, this.DisableConnectionCache);
                // The configured pending transaction check mode is applied to the GUI connection
                // provider before it is wrapped.
                connectionProvider.PendingTransactionCheckMode = PendingTransactionCheckMode;

                _provider = new Provider(connectionProvider);
            }
            else
            {
                _provider = new Provider(config, credentialsProvider, quietMode, this.DisableConnectionCache);
            }
            // Metadata caching is switched on for every provider built here, regardless of
            // CachingFeatures.
            _provider.MetadataCache.EnableCache = true;

            ZalviRo.TabularData.Provider.IProvider result;
            
            // Example: the default Data|Entities|Fields without EnableDatabaseStorage yields the
            // caching Provider wrapper; adding EnableDatabaseStorage yields an OrmProvider;
            // clearing all three flags returns the bare Provider.
            if (this.CachingFeatures.HasFlag(CachingFeatures.Data) || this.CachingFeatures.HasFlag(CachingFeatures.Fields) || this.CachingFeatures.HasFlag(CachingFeatures.Entities))
            {
                if (CachingFeatures.HasFlag(ZalviRo.TabularData.Caching.Provider.CachingFeatures.EnableDatabaseStorage))
                {
                    OrmProvider ormProvider = new OrmProvider(_provider, this.CachingFeatures);
                    result = ormProvider;
                    // OrmCacheConfig is consulted only on the database-storage path.
                    if (this.OrmCacheConfig is not null)
                    {
                        ormProvider.Cache.SetConfig(this.OrmCacheConfig);
                    }
                }
                else
                {
                    result = new ZalviRo.TabularData.Caching.Provider.Provider(_provider, this.CachingFeatures);
                }
            }
            else
            {
                result = _provider;
            }
            return result;
        }

        /// <summary>
        /// If no credentials provider is supplied, the connection provider is taken
        /// from ZalviRo.M3.MI.Client.Data.Gui.dll and given the connection parameters.
        /// </summary>
        private static Client.Data.IConnectionProvider GetGuiConnectionProvider(ZalviRo.TabularData.Config.IConfiguration config, bool disableConnectionCache)
        {
            // The assembly is loaded once per process, from the directory that holds this
            // assembly.
            if (null == ProviderProvider._gui)
            {
                ProviderProvider._gui = Assembly.LoadFrom(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(ProviderProvider).Assembly.Location), "ZalviRo.M3.MI.Client.Data.Gui.dll"));
            }

            // Instantiates the exported type named
            // ZalviRo.M3.MI.Client.Data.Gui.ConnectionProvider through its parameterless
            // constructor.
            Client.Data.IConnectionProvider result = Activator.CreateInstance(ProviderProvider._gui.ExportedTypes.Where(data => data.FullName == "ZalviRo.M3.MI.Client.Data.Gui.ConnectionProvider").FirstOrDefault()) as Client.Data.IConnectionProvider;
            
            // The instance must also implement Client.IGuiConnectionProvider; it receives host,
            // port and key without credentials.
            result.EnableCache = !disableConnectionCache;
            (result as Client.IGuiConnectionProvider).SetConnectionParameters(config.ToIConnectionParameters());

            return result;
        }

        public OrmCacheConfig OrmCacheConfig
        {
            get; set;
        }
    }
}
