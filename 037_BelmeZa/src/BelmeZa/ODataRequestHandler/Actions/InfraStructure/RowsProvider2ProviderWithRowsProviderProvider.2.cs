/*
 * Adapts a provider of IRowsProvider to IRowsProvider2 by wrapping whatever the inner provider
 * returns; each call builds a new wrapper around a fresh call to the inner provider.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class RowsProvider2ProviderWithRowsProviderProvider : IRowsProvider2Provider
    {
        IRowsProviderProvider _rowsProviderProvider;

        public RowsProvider2ProviderWithRowsProviderProvider(IRowsProviderProvider rowsProviderProvider)
        {
            this._rowsProviderProvider = rowsProviderProvider;
        }

        public IRowsProvider2 GetRowsProvider()
        {
            var rowsProvider = new RowsProvider2WithIRowsProvider(_rowsProviderProvider.GetRowsProvider());
            return rowsProvider;
        }
    }
}
