/*
 * Applies an OData $orderby expression to rows from another IRowsProvider2Provider by translating
 * it into a dynamic LINQ ordering over the entity's generated type. Because it both consumes and
 * implements IRowsProvider2Provider, it can sit on top of a filter provider so that sorting
 * applies to the filtered rows. Metadata requests pass through to the inner metadata provider.
 */
using ZalviRo.Configuration;
using ZalviRo.Linq.Dynamic;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.OrderBy.DynamicLinq;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using Microsoft.Data.OData.Query.SemanticAst;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class OrderByManagerAndRowsProvider2Provider : IRowsProvider2Provider, IMetadataProvider
    {
        IRowsProvider2Provider _rowsProvider2Provider;
        IMetadataProvider _metadataProvider;
        string _itemName;
        string _orderBy;
        DynamicLinqOrderByExecutor _executor;

        public OrderByManagerAndRowsProvider2Provider(IRowsProvider2Provider rowsProvider2Provider, IMetadataProvider metadataProvider, string itemName, string orderBy)
        {
            this._rowsProvider2Provider = rowsProvider2Provider;
            this._metadataProvider = metadataProvider;
            this._itemName = itemName;
            this._orderBy = orderBy;
        }

        public IRowsProvider2 GetRowsProvider()
        {
            // The executor is built on the first call; later calls return the same executor, so
            // the inner provider is asked for rows only once per instance.
            if (_executor == null)
            {
                IEntityTypeInfo[] entitiesTypeInfo = this._metadataProvider.EntitiesTypeInfo;
                IEntityTypeInfo entityTypeInfo = entitiesTypeInfo.FindEntityTypeInfo(this._itemName, true);
                Model model = this._metadataProvider.GetModel();
                Microsoft.Data.Edm.Library.EdmEntityType _edmEntityType = model[entityTypeInfo];
                Microsoft.Data.Edm.Library.EdmModel edmModel = model.EdmModel;
                OrderByClause orderByClause = Microsoft.Data.OData.Query.ODataUriParser.ParseOrderBy(this._orderBy, edmModel, _edmEntityType);
                ITypeInformation dynamicType = Global.GlobalData.DynamicTypesCache.GetOrCreateDynamicType(entityTypeInfo, model.NameSpace).TypeInformation;
                DynamicLinqOrderByGenerator generator = new DynamicLinqOrderByGenerator(dynamicType, _edmEntityType);
                // The generator turns the parsed clause into a query string against the dynamic
                // type, and the executor applies it to the inner rows. Unlike the filter path, the
                // rows are not wrapped here and no prepare step is called.
                string query = generator.GenerateOrderBy(orderByClause);
                ZalviRo.Core.Win32.Kernel.OutputDebugString("dynamic link orderby: " + query + System.Environment.NewLine);
                _executor = new DynamicLinqOrderByExecutor(this._rowsProvider2Provider.GetRowsProvider(), query, dynamicType);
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
