/*
 * Supplies an IRowsProvider2 instance through a single factory method.
 */
using ZalviRo.MS.OData.Data;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public interface IRowsProvider2Provider
    {
        IRowsProvider2 GetRowsProvider();
    }
}
