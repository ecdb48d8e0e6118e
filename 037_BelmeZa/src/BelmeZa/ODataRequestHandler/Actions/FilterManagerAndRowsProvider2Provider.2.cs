/*
 * Applies an OData $filter expression to rows from another provider by translating it into a
 * dynamic LINQ query over a generated type for the entity. The filter is parsed against the EDM
 * entity type from the metadata provider and turned into a query string. An executor then runs
 * that query over the source rows, which are wrapped in a client-connected check. Metadata
 * requests pass straight through to the inner metadata provider.
 */
using System.Web;
using ZalviRo.Configuration;
using ZalviRo.Linq.Dynamic;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Filter.DynamicLinq;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using Microsoft.Data.OData.Query.SemanticAst;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class FilterManagerAndRowsProvider2Provider : IRowsProvider2Provider, IMetadataProvider
    {
        IRowsProviderProvider _rowsProviderProvider;
        IMetadataProvider _metadataProvider;
        string _itemName;
        string _filter;
        HttpContext _context;
        DynamicLinqFilterExecutor _executor;

        public FilterManagerAndRowsProvider2Provider(HttpContext context, IRowsProviderProvider rowsProviderProvider, IMetadataProvider metadataProvider, string itemName, string filter)
	    {
            this._context = context;
            this._rowsProviderProvider = rowsProviderProvider;
            this._metadataProvider = metadataProvider;
            this._itemName = itemName;
            this._filter = filter;
        }

        public IRowsProvider2 GetRowsProvider()
        {
            // The executor is built on the first call and returned on every later one, so the
            // source rows are requested only once and the filter text is parsed only once per
            // instance.
            if (_executor == null)
            {
                IEntityTypeInfo[] entitiesTypeInfo = this._metadataProvider.EntitiesTypeInfo;
                IEntityTypeInfo entityTypeInfo = entitiesTypeInfo.FindEntityTypeInfo(this._itemName, true);
                Model model = this._metadataProvider.GetModel();
                Microsoft.Data.Edm.Library.EdmEntityType _edmEntityType = model[entityTypeInfo];
                Microsoft.Data.Edm.Library.EdmModel edmModel = model.EdmModel;
                FilterClause filterClause = Microsoft.Data.OData.Query.ODataUriParser.ParseFilter(this._filter, edmModel, _edmEntityType);
                // The dynamic type is fetched from the global cache by entity info and namespace,
                // so repeated requests for the same entity share the generated type.
                ITypeInformation dynamicType = Global.GlobalData.DynamicTypesCache.GetOrCreateDynamicType(entityTypeInfo, model.NameSpace).TypeInformation;
                DynamicLinqFilterGenerator generator = new DynamicLinqFilterGenerator(dynamicType, _edmEntityType);
                string query = generator.GenerateQuery(filterClause);
                ZalviRo.Core.Win32.Kernel.OutputDebugString("dynamic link query: " + query + System.Environment.NewLine);
                var rowsProvider = this._rowsProviderProvider.GetRowsProvider();
                rowsProvider = new RowsProviderWithClientConnectedCheck(rowsProvider, this._context.Response);
                _executor = new DynamicLinqFilterExecutor(rowsProvider, query, dynamicType);
                // PrepareQuery runs before the executor is first returned, so every caller
                // receives an executor whose query is already prepared.
                _executor.PrepareQuery();
            }
            return _executor;
        }

        public virtual void Dispose()
        {
        }

        public IEntityTypeInfo[] EntitiesTypeInfo
        {
            get { return this._metadataProvider.EntitiesTypeInfo; }
        }

        public Model GetModel()
        {
            return this._metadataProvider.GetModel();
        }
    }
}
