/*
 * Applies an OData $filter expression to rows from an IRowsProviderProvider and exposes the
 * filtered result as IRowsProvider2, passing metadata through from the given metadata provider.
 * The filter text is parsed against the EDM type of the named entity. It is then turned into a
 * dynamic LINQ query over a cached dynamic type and run by an executor that is built once and
 * reused. Because this class is itself an IRowsProvider2Provider, the order-by stage can take it
 * as its input.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Filter.DynamicLinq;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.OData.Query;
using ZalviRo.Core.Win32;
using System;
using System.Web;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class FilterManagerAndRowsProvider2Provider : IRowsProvider2Provider, IMetadataProvider, IDisposable
    {
        private IRowsProviderProvider _rowsProviderProvider;
        private IMetadataProvider _metadataProvider;
        private string _itemName;
        private string _filter;
        private HttpContext _context;

        private DynamicLinqFilterExecutor _executor;

        public FilterManagerAndRowsProvider2Provider(HttpContext context, IRowsProviderProvider rowsProviderProvider, IMetadataProvider metadataProvider, string itemName, string filter)
        {
            _context = context;
            _rowsProviderProvider = rowsProviderProvider;
            _metadataProvider = metadataProvider;
            _itemName = itemName;
            _filter = filter;
        }

        public IRowsProvider2 GetRowsProvider()
        {
            // Built on the first call only. Later calls return the same executor, so the rows
            // source and query are fixed from then on.
            if (_executor == null)
            {
                var entityTypeInfo = _metadataProvider.EntitiesTypeInfo.FindEntityTypeInfo(_itemName, true);
                var model = _metadataProvider.GetModel();
                var edmEntityType = model[entityTypeInfo];
                var edmModel = model.EdmModel;
                var filterClause = ODataUriParser.ParseFilter(_filter, edmModel, edmEntityType);
                var dynamicTypeInformation = Global.GlobalData.DynamicTypesCache.GetOrCreateDynamicType(entityTypeInfo, model.NameSpace).TypeInformation;
                var dynamicLinkQuery = new DynamicLinqFilterGenerator(dynamicTypeInformation, edmEntityType).GenerateQuery(filterClause);
                // Writes the generated query text to the debugger output.
                Kernel.OutputDebugString("dynamic link query: " + dynamicLinkQuery + Environment.NewLine);
                IRowsProvider rowsProvider = _rowsProviderProvider.GetRowsProvider();
                // The rows are wrapped with a check against the response captured at construction
                // before the executor reads them.
                rowsProvider = new RowsProviderWithClientConnectedCheck(rowsProvider, _context.Response);
                _executor = new DynamicLinqFilterExecutor(rowsProvider, dynamicLinkQuery, dynamicTypeInformation);
                // PrepareQuery runs once, before the executor is handed out for the first time.
                _executor.PrepareQuery();
            }
            return _executor;
        }

        public IEntityTypeInfo[] EntitiesTypeInfo { get { return _metadataProvider.EntitiesTypeInfo; } }

        public Model GetModel()
        {
            return _metadataProvider.GetModel();
        }

        public virtual void Dispose()
        {
        }
    }
}
