using ZalviRo.TabularData.Data;

namespace ZalviRo.TabularData.Caching.Data
{
    /// <summary>
    /// Interface for a caching rows provider = used by any caching data provider.
    /// </summary>
    public interface ICachingRowsProvider
    {
        /// <summary>
        /// The provider that actually supplies the rows, when one is set.
        /// </summary>
        IRowsProvider UnderlyingRowsProvider { get; }
    }
}
