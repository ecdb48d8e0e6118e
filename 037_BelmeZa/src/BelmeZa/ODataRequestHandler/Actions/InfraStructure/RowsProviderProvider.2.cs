/*
 * Hands out the one rows provider given at construction, returning the same instance on every
 * call.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class RowsProviderProvider : IRowsProviderProvider
    {
        IRowsProvider _rowsProvider;

        public RowsProviderProvider(IRowsProvider rowsProvider)
        {
            this._rowsProvider = rowsProvider;
        }

        public IRowsProvider GetRowsProvider()
        {
            return this._rowsProvider;
        }
    }
}
