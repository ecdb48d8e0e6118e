using ZalviRo.TabularData.Metadata;
using System;

namespace ZalviRo.TabularData.Data
{
    public interface IRowsProviderProvider : IDisposable // used by GetRowsProvider internally where a cache exists
    {
        /// <summary>
        /// Creates a rows provider for the given entity and parameter values.
        /// </summary>
        IRowsProvider GetRowsProvider(IEntity entity, IParametersEntityValues parametersValues);
    }
}
