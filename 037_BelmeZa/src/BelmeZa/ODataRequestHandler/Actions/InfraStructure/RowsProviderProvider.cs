/*
 * Wraps an already built rows provider so it can be passed where an IRowsProviderProvider is
 * needed. Every call returns that same instance.
 */
using ZalviRo.MS.OData.Data;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class RowsProviderProvider : IRowsProviderProvider
    {
        private IRowsProvider _rowsProvider;

        public RowsProviderProvider(IRowsProvider rowsProvider)
        {
            _rowsProvider = rowsProvider;
        }

        public IRowsProvider GetRowsProvider()
        {
            return _rowsProvider;
        }
    }
}
