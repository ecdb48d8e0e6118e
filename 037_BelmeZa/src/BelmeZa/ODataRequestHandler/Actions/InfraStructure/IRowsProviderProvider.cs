/*
 * Supplies an IRowsProvider instance through a single factory method.
 */
using ZalviRo.MS.OData.Data;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public interface IRowsProviderProvider
    {
        IRowsProvider GetRowsProvider();
    }
}
