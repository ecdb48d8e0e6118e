/*
 * Builds the tabular data provider for projects and, depending on the caching flags, wraps it in a
 * caching or ORM caching provider. The inner provider carries the client process id, thread id and
 * impersonation switch into a project provider. It also links its entities, field info and rows
 * providers back to itself. It holds an alias-to-project-path map that the caching entities
 * provider reads. When caching is used, the wrapper's entities provider is replaced by one that
 * drops cached entity lists after a project file changes.
 */
using System;
using System.Collections.Generic;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.TabularData.Caching.Provider;
using ZalviRo.TabularData.Caching.Provider.Orm;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Credentials;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.OrmCache.Config;
using ZalviRo.TabularData.Provider;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider
{
    /// <summary>ZalviRo's Tabular Data implementation of a TabularData Provider.</summary>
    internal class Provider : ZalviRo.TabularData.Provider.Provider<Metadata.EntitiesProvider, Metadata.FieldInfoProvider, Data.RowsProviderProvider>, IProvider
    {
        /// <summary>
        /// Shared by all instances and computed once, on first use.
        /// </summary>
        private static Guid? _assemblyGuid;

        private       bool         _disposed;
        internal      IProjectProvider                             ProjectProvider { get; set; }
        /// <summary>
        /// RENRINOCachingEntitiesProvider looks up project paths here by alias.
        /// </summary>
        internal      Dictionary<string, string>                   MapAliasToProjectPath = new Dictionary<string, string>();
        internal      Metadata.Caching.CacheWFVToDisplayName       CacheWFVToDisplayName = new Metadata.Caching.CacheWFVToDisplayName();
        private       d7vnrtEXLib.ICnDvnrt                         _d7vnrt = new d7vnrtEXLib.CnDvnrtEXO();
        public uint ClientProcessId { get; set; }

        public uint ClientThreadId { get; set; }

        public bool DisableAutomaticImpersonationAccordingToCurrentUser { get; set; }


        public Provider(IConfiguration config, ICredentialsProvider credentialsProvider, bool quietMode,
                        uint clientProcessID, uint clientThreadID, bool disableAutomaticImpersonationAccordingToCurrentUser)
            : base(GetAssemblyGuid(), config, credentialsProvider, quietMode)
        {
            ClientProcessId = clientProcessID;
            ClientThreadId  = clientThreadID;
            DisableAutomaticImpersonationAccordingToCurrentUser = disableAutomaticImpersonationAccordingToCurrentUser;
            // The same credentials provider serves the base class and the project logins.
            ProjectProvider = new ProjectProvider(credentialsProvider, DisableAutomaticImpersonationAccordingToCurrentUser) { ClientProcessID = clientProcessID, ClientThreadID = clientThreadID };
            // Each sub-provider gets a back reference to this instance.
            _entitiesProvider.Provider = this;
            _fieldInfoProvider.Provider = this;
            _rowsProviderProvider.Provider = this;
        }

        private static Guid GetAssemblyGuid()
        {
            if (!_assemblyGuid.HasValue)
            {
                // Reads the executing assembly's GuidAttribute; without such an attribute,
                // indexing [0] throws.
                string guidStr = ((System.Runtime.InteropServices.GuidAttribute) System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true)[0]).Value;
                _assemblyGuid = new Guid(guidStr);
            }

            return _assemblyGuid.Value;
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Base disposal runs on every call, while the COM object below is released only once.
            base.Dispose();

            if (!_disposed)
            {
                _disposed = true;

                if (_d7vnrt != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(_d7vnrt)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_d7vnrt);
                    _d7vnrt = null;
                }
            }
        }
    }

    // <summary>Proxy for the creation of Provider objects.</summary>
    public class ProviderProvider : IProviderProvider, IOrmProviderProvider
    {
        /// <inheritdoc/>
        public uint ClientProcessId { get; set; }

        public uint ClientThreadId { get; set; }

        public bool DisableAutomaticImpersonationAccordingToCurrentUser { get; set; }


        public ProviderProvider()
        {
            // By default every flag checked in GetProvider is on, so GetProvider returns the ORM
            // caching provider unless the flags are changed.
            CachingFeatures = CachingFeatures.Entities | CachingFeatures.Entities | CachingFeatures.Fields | CachingFeatures.Data;
        }

        /// <inheritdoc />
        public CachingFeatures CachingFeatures { get; set; }

        /// <inheritdoc/>
        public IProvider GetProvider(IConfiguration config, ICredentialsProvider credentialsProvider, bool quietMode = false)
        {
            // A null credentials provider is rejected in both quiet and non-quiet mode; only the
            // message differs.
            if (credentialsProvider == null)
            {
                if (quietMode)
                    throw new ArgumentNullException("credentialsProvider is null and quiet mode is enabled; can't go on.");
                else
                    throw new ArgumentNullException("only quiet mode is currently supported and credentialsProvider is null.");
            }

            Provider provider = new Provider(config, credentialsProvider, quietMode, ClientProcessId, ClientThreadId, DisableAutomaticImpersonationAccordingToCurrentUser);

            // Caching is used only when Fields or Entities is set; Data alone is not enough.
            // Example: Data alone returns the bare provider, while Fields with Data gives the ORM
            // provider.
            if (CachingFeatures.HasFlag(CachingFeatures.Fields) ||
                CachingFeatures.HasFlag(CachingFeatures.Entities) ||
                CachingFeatures.HasFlag(CachingFeatures.Entities))
            {
                // Whichever wrapper is chosen, its entities provider is then wrapped in a
                // RENRINOCachingEntitiesProvider, whose constructor throws unless that provider
                // implements ICachingEntitiesProvider.
                IProvider cachingProvider;
                
                if (CachingFeatures.HasFlag(CachingFeatures.Data))
                {
                    OrmProvider                               ormProvider = new OrmProvider(provider, CachingFeatures);
                    cachingProvider = ormProvider;
                    // Without a config, the ORM cache keeps its own settings.
                    if (OrmCacheConfig != null)
                    {
                        ormProvider.Cache.SetConfig(OrmCacheConfig);
                    }
                }
                else
                {
                    cachingProvider = new ZalviRo.TabularData.Caching.Provider.Provider(provider, CachingFeatures);
                }

                ((ICachingProvider) cachingProvider).SetEntitiesProvider(new RENRINOCachingEntitiesProvider(provider, cachingProvider.EntitiesProvider));
                return cachingProvider;
            }
            else
            {
                return provider;
            }
        }

        public OrmCacheConfig OrmCacheConfig { get; set; }
    }
}
