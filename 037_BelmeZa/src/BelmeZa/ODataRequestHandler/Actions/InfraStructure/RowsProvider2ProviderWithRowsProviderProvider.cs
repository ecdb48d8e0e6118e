/*
 * Adapts an IRowsProviderProvider to IRowsProvider2Provider. Each GetRowsProvider call fetches the
 * inner rows source and wraps it in a new RowsProvider2WithIRowsProvider, with no caching.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class RowsProvider2ProviderWithRowsProviderProvider : IRowsProvider2Provider
    {
        private IRowsProviderProvider _rowsProviderProvider;

        public RowsProvider2ProviderWithRowsProviderProvider(IRowsProviderProvider rowsProviderProvider)
        {
            _rowsProviderProvider = rowsProviderProvider;
        }

        public IRowsProvider2 GetRowsProvider()
        {
            return new RowsProvider2WithIRowsProvider(_rowsProviderProvider.GetRowsProvider());
        }
    }
}
