using ZalviRo.TabularData.Data;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    /// <summary>
    /// Rows provider that reads through the ORM (database) cache; its underlying rows provider is the
    /// one the cache handed back.
    /// </summary>
    public interface IOrmRowsProvider : IRowsProvider, ICachingRowsProvider
    {
    }
}
