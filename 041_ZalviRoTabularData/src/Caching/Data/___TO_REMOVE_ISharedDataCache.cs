using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Data
{
    // Interface for a shared cache ie. data are stored not in one of the databases where data actually resides
    // but in a specific shared location.
    internal interface ___TO_REMOVE_ISharedDataCache
    {
        // Number of minutes after which the cache enty is considered as expired
        double EntityDataTTLInMinutes { get; set; }
    }
}
