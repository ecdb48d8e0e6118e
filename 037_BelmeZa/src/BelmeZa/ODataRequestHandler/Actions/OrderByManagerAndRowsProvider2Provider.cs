/*
 * Applies an OData $orderby expression to the rows of another IRowsProvider2Provider, such as the
 * filter stage, while passing metadata through unchanged. The text is parsed against the named
 * entity's EDM type and converted to a dynamic LINQ ordering over the cached dynamic type. An
 * executor created on first use runs it and is reused afterwards.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrderBy.DynamicLinq;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.OData.Query;
using ZalviRo.Core.Win32;
using System;
using System.Web;
using System.Runtime.CompilerServices;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class OrderByManagerAndRowsProvider2Provider : IRowsProvider2Provider, IMetadataProvider, IDisposable
    {
        private IRowsProvider2Provider _rowsProvider2Provider;
        private IMetadataProvider _metadataProvider;
        private string _itemName;
        private string _orderBy;

        private DynamicLinqOrderByExecutor _executor;

        public OrderByManagerAndRowsProvider2Provider(IRowsProvider2Provider rowsProvider2Provider, IMetadataProvider metadataProvider, string itemName, string orderBy)
        {
            _rowsProvider2Provider = rowsProvider2Provider;
            _metadataProvider = metadataProvider;
            _itemName = itemName;
            _orderBy = orderBy;
        }

        public IRowsProvider2 GetRowsProvider()
        {
            // The input provider is asked for its rows only once, when the executor is built.
            // Unlike the filter stage, no PrepareQuery call or client-connected wrapper is added
            // here.
            if (_executor == null)
            {
                var entityTypeInfo = _metadataProvider.EntitiesTypeInfo.FindEntityTypeInfo(_itemName, true);
                var model = _metadataProvider.GetModel();
                var edmEntityType = model[entityTypeInfo];
                var edmModel = model.EdmModel;
                var orderByClause = ODataUriParser.ParseOrderBy(_orderBy, edmModel, edmEntityType);
                var dynamicTypeInformation = Global.GlobalData.DynamicTypesCache.GetOrCreateDynamicType(entityTypeInfo, model.NameSpace).TypeInformation;
                var dynamicLinkQuery = new DynamicLinqOrderByGenerator(dynamicTypeInformation, edmEntityType).GenerateOrderBy(orderByClause);
                // Writes the generated ordering text to the debugger output.
                Kernel.OutputDebugString("dynamic link orderby: " + dynamicLinkQuery + Environment.NewLine);
                _executor = new DynamicLinqOrderByExecutor(_rowsProvider2Provider.GetRowsProvider(), dynamicLinkQuery, dynamicTypeInformation);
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
