using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.TabularData.Caching.Data
{
    // Get the IRowsProvider from the cache instead of from the underlying data source.
    internal interface IDataCache
    {
        // Number of minutes after which the cache enty is considered as expired
        double EntityDataTTLInMinutes { get; set; }

        /// <summary>
        /// Returns null when caching is off for these parameters.
        /// </summary>
        IRowsProvider GetEntityData(IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider);
    }
}
