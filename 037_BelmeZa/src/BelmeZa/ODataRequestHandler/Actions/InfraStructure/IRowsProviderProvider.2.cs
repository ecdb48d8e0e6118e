/*
 * Declares a single factory method that hands out an IRowsProvider instance on demand.
 */
using System.Web;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
  public interface IRowsProviderProvider
  {
    IRowsProvider GetRowsProvider();
  }
}
