/*
 * Action that takes the rows of a completed ExportToXmlData and stores them in the global data
 * cache. They are stored under the export's user, namespace and item name, together with a text
 * form of the current parameter values. Failures are recorded on its PendingExecutionsValue, which
 * is signalled as finished on first disposal.
 */
using System;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;
using System.Web;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Caching;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class StoreExportedXmlData : IAction, IDisposable
    {
        private ExportToXmlData _exportToXmlData;
        private bool _disposed;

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
                // Needs the export action to have run, since its rows provider reads the exported
                // file and the derived entity type.
                var rowsProvider = _exportToXmlData.GetRowsProvider();
                Global.GlobalData.DataCache.StoreEntityData(rowsProvider, _exportToXmlData.UserAndGroups.User, _exportToXmlData.NameSpace, _exportToXmlData.ItemName, new EntityParametersValues(_exportToXmlData.ParameterNames, _exportToXmlData.ParameterValueProvider));
            }
            catch (Exception ex)
            {
                if (PendingExecutionsValue != null)
                    PendingExecutionsValue.Ex = ex;
                throw;
            }
        }

        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if (PendingExecutionsValue != null)
                    PendingExecutionsValue.FinishedEvent.Set();
                _disposed = true;
            }
        }
    }
}
