/*
 * Exports an item to an XML data file, derives the entity's type description from that file and
 * registers it in the global schemas. It then serves as both the rows source and the metadata
 * source for that single entity. Execute must finish before GetRowsProvider, EntitiesTypeInfo or
 * GetModel are used, since they read XmlDataFile and EntityTypeInfo. When a PendingExecutionsValue
 * is attached, a failure is recorded on it, and Dispose signals its event so that anyone tracking
 * the same execution sees that it has ended.
 */
using System;
using System.Web;
using ZalviRo.MS.DB;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.Secure.ProdData;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using System.Security.Principal;
using PROJECTLib;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;
using ZalviRo.MS.OData.Data.Caching;
using System.Collections.Specialized;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class ExportToXmlData : 
        ExportToOutput, 
        IAction
        , IRowsProviderProvider
        , IMetadataProvider
    {
        public string XmlDataFile { get; private set; }
        public EntityTypeInfo EntityTypeInfo { get; private set; }
        public bool DisableXmlBigData { get; set; }

        ICachingBehavior _cachingBehavior;
        EntityFlags _entityFlags;
        public PendingExecutionsValue PendingExecutionsValue { get; set; }

        public ExportToXmlData(
            WindowsIdentity wi,
            string nameSpace,
            UserAndGroups userAndGroups,
            string projectPath, 
            PROJECTLib.d7projectItemType itemType,
            string itemName,
            ICachingBehavior cachingBehavior,
            EntityFlags entityFlags,
            NameValueCollection extraParameters)
            : base (
                wi,
                nameSpace,
                userAndGroups,
                projectPath,
                itemType,
                itemName,
                extraParameters)
        {
            this._cachingBehavior = cachingBehavior;
            this._entityFlags = entityFlags;
        }

        ~ExportToXmlData()
        {
            Dispose();
        }

        public void Execute(HttpContext context)
        {
            try
            {
                // The big-data export is the default; setting DisableXmlBigData before Execute
                // switches to the plain XML export.
                if (!this.DisableXmlBigData)
                {
                    this.XmlDataFile = PerformExport(context, ExportToXMLBigData);
                }
                else
                {
                    this.XmlDataFile = PerformExport(context, ExportToXMLData);
                }
                this.EntityTypeInfo = EntityTypeInfo.FromXMLData(this.ItemName, this.XmlDataFile);
                // The flags and caching behavior passed to the constructor are applied to the
                // parsed info before it is stored in the schemas.
                this.EntityTypeInfo.EntityFlags = this._entityFlags;
                this.EntityTypeInfo.CachingBehavior = this._cachingBehavior;
                Global.GlobalData.Schemas.StoreEntity(this.NameSpace, this.ItemName, this.EntityTypeInfo, true, false);
            }
            catch (Exception e)
            {
                // Records the exception for whoever tracks this execution, then rethrows it
                // unchanged.
                if (this.PendingExecutionsValue != null) this.PendingExecutionsValue.Ex = e;
                throw;
            }
        }

        public IRowsProvider GetRowsProvider()
        {
            IRowsProvider rowsProvider = new XmlDataRowsProvider(XmlDataFile, this.EntityTypeInfo.Fields);
            return rowsProvider;
        }

        public IEntityTypeInfo[] EntitiesTypeInfo
        {
            get
            {
                // Builds a new one-element array on each read; GetModel likewise builds a new
                // Model on each call rather than caching one.
                IEntityTypeInfo[] result = new EntityTypeInfo[]{this.EntityTypeInfo};
                return result;
            }
        }

        public Model GetModel()
        {
            Model result = Model.FromEntitiesTypeInfo(this.NameSpace, this.EntitiesTypeInfo);
            return result;
        }

        private bool _disposed = false;
        public override void Dispose()
        {
            if (!_disposed)
            {
                // Setting the event makes the value's HasExpired return true, marking the
                // execution as finished whether it succeeded or failed.
                if (this.PendingExecutionsValue != null) PendingExecutionsValue.FinishedEvent.Set();
                base.Dispose();
                _disposed = true;
            }
        }
    }
}
