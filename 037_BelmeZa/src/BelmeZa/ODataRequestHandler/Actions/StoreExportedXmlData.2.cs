/*
 * Runs an export's rows provider and stores its rows in the global data cache, keyed by the
 * export's user, namespace, item name and parameter values. An optional PendingExecutionsValue
 * links the action to a waiter: a failure is recorded on it before the exception is rethrown, and
 * Dispose sets its FinishedEvent, so the waiter is released after either outcome.
 */
using System;
using ZalviRo.MS.OData.Data;
using ZalviRo.Secure.ProdData;
using System.Web;
using ZalviRo.MS.OData.Data.Caching;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
  public class StoreExportedXmlData : IAction
  {
    private ExportToXmlData _exportToXmlData;
    private bool _disposed = false;

    public PendingExecutionsValue PendingExecutionsValue { get; set; }

    public StoreExportedXmlData(ExportToXmlData exportToXmlData)
    {
      _exportToXmlData = exportToXmlData;
    }

    ~StoreExportedXmlData()
    {
      Dispose();
    }

    public void Execute(HttpContext context)
    {
      try
      {
        IRowsProvider rowsProvider = _exportToXmlData.GetRowsProvider();

        Global.GlobalData.DataCache.StoreEntityData(rowsProvider,
                                                    _exportToXmlData.UserAndGroups.User,
                                                    _exportToXmlData.NameSpace,
                                                    _exportToXmlData.ItemName,
                                                    new InfraStructure.EntityParametersValues(_exportToXmlData.ParameterNames,
                                                                               _exportToXmlData.ParameterValueProvider));
      }
      catch (Exception ex)
      {
        // Ex is set before the exception leaves Execute, and so before Dispose signals
        // FinishedEvent, which lets a woken waiter see the failure.
        if (PendingExecutionsValue != null)
        {
          PendingExecutionsValue.Ex = ex;
        }

        throw;
      }
    }

    public virtual void Dispose()
    {
      // Guards against setting FinishedEvent a second time when Dispose runs both explicitly, as
      // ExecuteActions does, and from the finalizer.
      if (_disposed)
      {
        return;
      }

      if (PendingExecutionsValue != null)
      {
        PendingExecutionsValue.FinishedEvent.Set();
      }

      _disposed = true;
    }
  }
}
