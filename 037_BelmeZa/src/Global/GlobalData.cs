/*
 * Holds the application-wide caches and schemas used by the OData actions. The static constructor
 * runs once, before the first use of any member: it applies the configured caching behavior and
 * creates the caches and the pending-execution registry. Schemas stays null until Initialize is
 * called.
 */
using ZalviRo.Configuration;
using ZalviRo.Core;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Filter.DynamicLinq;
using ZalviRo.MS.OData.OrderBy.DynamicLinq;
using BelmeZa.OData.Server.Configuration;
using ZalviRo.MS.OData.Data.Caching;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;
using System.Runtime.CompilerServices;
using ZalviRo.Configuration.v6;
using ZalviRo.Linq.Dynamic;

[assembly: ZalviRoConfiguredApplication(typeof(def6configBelmeZa))]
[assembly: ZalviRoAcceptLicenseApplication("XXXX-XXXX-XXXX-XXXX-XXXX-XXXX-XXXX-XXXX")]

namespace Global
{
    public static class GlobalData
    {
        public static Cache<string, ICachingBehavior> CachingBehaviorCache { get; private set; }
        public static Cache<string, ITypeInformation> ExecutionTypeCache { get; private set; }
        public static DynamicTypesCache DynamicTypesCache { get; private set; }
        public static ISchemas Schemas { get; private set; }
        public static IPendingExecutionsForOwner PendingExecutionsForOwner { get; private set; }

        private static readonly object schemasLock = new object();

        static GlobalData()
        {
            // The configured caching behavior is copied into the configuration section instance
            // before the caching behavior cache is initialized from the same setting.
            OdataServiceConfigurationSection.Instance.CachingBehavior = def6configBelmeZa.Instance.OdataServiceConfiguration.CachingBehavior;
            CachingBehaviorCache = CachingBehaviorProviderHlp.SessionInitialize(
                def6configBelmeZa.Instance.OdataServiceConfiguration.CachingBehavior,
                GlobalApplication.Instance
                );
            ExecutionTypeCache = new Cache<string, ITypeInformation>();
            // This is the cache the filter and order-by providers use to get the generated type
            // for an entity.
            DynamicTypesCache = new DynamicTypesCache();
            PendingExecutionsForOwner = new PendingExecutionsForOwner();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize()
        {
            // The null check is locked, so only the first request builds and initializes the
            // Schemas instance, which is published only once it is initialized.
            lock (schemasLock)
            {
                if (Schemas == null)
                {
                    var schemas = new Schemas();
                    // Initialize runs on the local instance, so if it fails, Schemas stays null
                    // and the next call tries again.
                    schemas.Initialize(def6configBelmeZa.Instance.OdataServiceConfiguration.BasePath);
                    Schemas = schemas;
                }
            }
        }
    }
}
