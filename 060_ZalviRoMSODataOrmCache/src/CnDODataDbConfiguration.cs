using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace ZalviRo.MS.OData.OrmCache
{
    /// <summary>
    /// EF6 configuration of the cache context: the SQLite providers its store model (CnDOData.ssdl) names.
    /// Named on the context, so EF does not search this assembly's types for a configuration.
    /// </summary>
    public class CnDODataDbConfiguration : DbConfiguration
    {
        public CnDODataDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // the provider's own instance, as EF takes it from a config file's provider entry
            var services = (DbProviderServices)typeof(SQLiteProviderFactory).Assembly
                .GetType("System.Data.SQLite.EF6.SQLiteProviderServices").GetField("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            SetProviderServices("System.Data.SQLite.EF6", services);
            SetProviderServices("System.Data.SQLite", services);
        }
    }
}
