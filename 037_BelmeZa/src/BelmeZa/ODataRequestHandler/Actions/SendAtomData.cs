/*
 * Writes an entity's rows to the response as an Atom feed. Rows come from an
 * IRowsProvider2Provider, or from an IRowsProviderProvider adapted to one, and are optionally
 * limited by Skip and Top. The rows are checked against the client connection while a converter
 * serializes them with the entity's EDM type. The provider chain is disposed once serialization
 * ends or fails.
 */
using System;
using System.Web;
using ZalviRo.MS.OData;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendAtomData : IAction, IDisposable
    {
        private Uri _serviceRootUrl;
        private IRowsProvider2Provider _rowsProvider2Provider;
        private IMetadataProvider _metadataProvider;
        private string _entityName;

        public int Skip { get; set; }

        public int Top { get; set; }

        public SendAtomData(Uri serviceRootUrl, IRowsProviderProvider rowsProviderProvider, IMetadataProvider metadataProvider, string entityName)
        {
            Skip = 0;
            // These defaults mean no paging.
            Top = int.MaxValue;
            _serviceRootUrl = serviceRootUrl;
            _rowsProvider2Provider = new RowsProvider2ProviderWithRowsProviderProvider(rowsProviderProvider);
            _metadataProvider = metadataProvider;
            _entityName = entityName;
        }

        public SendAtomData(Uri serviceRootUrl, IRowsProvider2Provider rowsProvider2Provider, IMetadataProvider metadataProvider, string entityName)
        {
            Skip = 0;
            Top = int.MaxValue;
            _serviceRootUrl = serviceRootUrl;
            _rowsProvider2Provider = rowsProvider2Provider;
            _metadataProvider = metadataProvider;
            _entityName = entityName;
        }

        public void Execute(HttpContext context)
        {
            var response = context.Response;
            var entityTypeInfo = _metadataProvider.EntitiesTypeInfo.FindEntityTypeInfo(_entityName, true);
            var model = _metadataProvider.GetModel();
            var edmEntityType = model[entityTypeInfo];
            var edmModel = model.EdmModel;
            IRowsProvider2 rowsProvider = null;
            try
            {
                rowsProvider = _rowsProvider2Provider.GetRowsProvider();
                // The skip/top wrapper is added only when either value differs from its default.
                // For example, Skip 20 with Top 10 wraps the rows, while the defaults leave them
                // unwrapped.
                if (Skip != 0 || Int32.MaxValue != Top)
                    rowsProvider = new RowsProvider2SkipAndTopSupport(rowsProvider, Skip, Top);
                rowsProvider = new RowsProvider2WithClientConnectedCheck(rowsProvider, context.Response);
                RowsProviderConverter rowsProviderConverter = new RowsProviderConverter(entityTypeInfo.Fields);
                // The key offset follows Skip, so with Skip 20 the converter starts from offset 20
                // instead of 0.
                rowsProviderConverter.KeyOffset = Skip;
                Utils.AddAtomHeaders(context, false);
                // Rebuilding from scheme, host, port and local path drops any query string or
                // fragment from the service root before DotWFVSlash1ToDotSvc converts it.
                UriBuilder servUrlBuilder = new UriBuilder(_serviceRootUrl.Scheme, _serviceRootUrl.Host, _serviceRootUrl.Port, _serviceRootUrl.LocalPath);
                Uri servUrl = servUrlBuilder.Uri;
                rowsProviderConverter.SerializeAsAtom(rowsProvider, Model.DotWFVSlash1ToDotSvc(servUrl.ToString()), edmModel, edmEntityType, response.OutputStream);
            }
            finally
            {
                // Disposes the outermost wrapper. It is null only if GetRowsProvider itself threw.
                if (rowsProvider != null)
                    rowsProvider.Dispose();
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
