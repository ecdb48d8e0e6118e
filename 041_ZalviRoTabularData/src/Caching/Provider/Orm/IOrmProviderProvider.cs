using ZalviRo.TabularData.OrmCache.Config;
using ZalviRo.TabularData.Provider;

namespace ZalviRo.TabularData.Caching.Provider.Orm
{
    /// <summary>
    /// Interface for any provider factory [meaning an object that can create instance of providers]
    /// that supports caching using an ORM.
    /// </summary>
    public interface IOrmProviderProvider : IProviderProvider
    {
        // Configuration of the ORM cache for this provider
        OrmCacheConfig OrmCacheConfig { get; set; }
    }
}
