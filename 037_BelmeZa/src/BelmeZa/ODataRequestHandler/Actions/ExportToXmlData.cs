/*
 * Export action that produces an XML data file for a project item, derives the entity's type
 * description from that file and registers it in the global schema store. The file and
 * EntityTypeInfo then serve later actions as row source and metadata through GetRowsProvider,
 * EntitiesTypeInfo and GetModel, so Execute must run first. A PendingExecutionsValue, when set,
 * receives any failure and has its finished event signalled on disposal.
 */
using System;
using System.Security.Principal;
using ZalviRo.Secure.ProdData;
using PROJECTLib;
using System.Collections.Specialized;
using System.Web;
using BelmeZa.OData.Data;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;
using ZalviRo.MS.OData.Data.Caching;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using ZalviRo.MS.OData;
using ZalviRo.MS.OData.Server.Configuration;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class ExportToXmlData : ExportToOutput, IAction, IRowsProviderProvider, IMetadataProvider
    {
        private ICachingBehavior _cachingBehavior;
        private EntityFlags _entityFlags;
        private bool _disposed;

        public PendingExecutionsValue PendingExecutionsValue { get; set; }

        public string XmlDataFile { get; private set; }

        public EntityTypeInfo EntityTypeInfo { get; private set; }

        public bool DisableXmlBigData { get; set; }

        public ExportToXmlData(WindowsIdentity wi, string nameSpace, UserAndGroups userAndGroups, string projectPath, d7projectItemType itemType, string itemName, ICachingBehavior cachingBehavior, EntityFlags entityFlags, NameValueCollection extraParameters)
            : base(wi, nameSpace, userAndGroups, projectPath, itemType, itemName, extraParameters)
        {
            _cachingBehavior = cachingBehavior;
            _entityFlags = entityFlags;
        }

        ~ExportToXmlData()
        {
            Dispose();
        }

        public void Execute(HttpContext context)
        {
            try
            {
                // The big-data export is the default. Setting DisableXmlBigData switches to the
                // plain XML data export.
                if (!DisableXmlBigData)
                    XmlDataFile = PerformExport(context, ExportToXMLBigData);
                else
                    XmlDataFile = PerformExport(context, ExportToXMLData);

                EntityTypeInfo = EntityTypeInfo.FromXMLData(ItemName, XmlDataFile);
                // Flags and caching behavior from the constructor are set before the entity is
                // stored, so the stored description carries them.
                EntityTypeInfo.EntityFlags = _entityFlags; 
                EntityTypeInfo.CachingBehavior = _cachingBehavior;
                Global.GlobalData.Schemas.StoreEntity(NameSpace, ItemName, EntityTypeInfo, true, false);
            }
            catch (Exception ex)
            {
                // The exception is recorded for whoever waits on the pending execution and then
                // rethrown to the caller.
                if (PendingExecutionsValue != null)
                    PendingExecutionsValue.Ex = ex;
                throw;
            }
        }

        public IRowsProvider GetRowsProvider()
        {
            // Each call creates a new rows provider over the exported file, using the fields of
            // the derived entity type. Before Execute, EntityTypeInfo is null and this throws.
            return new XmlDataRowsProvider(XmlDataFile, EntityTypeInfo.Fields);
        }

        /// <summary>
        /// Returns a fresh one-element array on every call.
        /// </summary>
        public IEntityTypeInfo[] EntitiesTypeInfo { get { return new EntityTypeInfo[] { EntityTypeInfo }; } }

        public Model GetModel()
        {
            return Model.FromEntitiesTypeInfo(NameSpace, EntitiesTypeInfo);
        }

        public override void Dispose()
        {
            if (!_disposed)
            {
                // Signals the finished event before releasing the helper, so waiters are released
                // whether Execute succeeded, failed or never ran.
                if (PendingExecutionsValue != null)
                    PendingExecutionsValue.FinishedEvent.Set();
                base.Dispose();
                _disposed = true;
            }
        }
    }
}
