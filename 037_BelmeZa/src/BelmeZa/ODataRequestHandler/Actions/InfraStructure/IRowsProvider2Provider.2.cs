/*
 * Declares a single factory method that hands out an IRowsProvider2 instance on demand.
 */
using System.Web;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
  public interface IRowsProvider2Provider
  {
    IRowsProvider2 GetRowsProvider();
  }
}
