/*
 * Streams one entity's rows to the response as an Atom feed. It resolves the entity and its EDM
 * type from the metadata provider, layers paging and a client-connected check over the rows, sets
 * Atom headers and serializes straight into the output stream. Afterwards it disposes the
 * outermost rows provider.
 */
using System;
using System.Web;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.Secure.ProdData;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using Microsoft.Data.Edm.Library;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendAtomData : IAction
    {
        Uri _serviceRootUrl;
        IRowsProvider2Provider _rowsProvider2Provider;
        IMetadataProvider _metadataProvider;
        string _entityName;
        public int Skip { get; set; }
        public int Top { get; set; }

        public SendAtomData(Uri serviceRootUrl, IRowsProviderProvider rowsProviderProvider, IMetadataProvider metadataProvider, string entityName)
        {
            Skip = 0;
            // These defaults mean no paging: Skip 0 and Top int.MaxValue leave the rows unwrapped.
            Top = int.MaxValue;
            this._serviceRootUrl = serviceRootUrl;
            // A plain rows provider source is adapted to IRowsProvider2, so Execute only has to
            // handle one kind.
            this._rowsProvider2Provider = new RowsProvider2ProviderWithRowsProviderProvider(rowsProviderProvider);
            this._metadataProvider = metadataProvider;
            this._entityName = entityName;
        }

        public SendAtomData(Uri serviceRootUrl, IRowsProvider2Provider rowsProvider2Provider, IMetadataProvider metadataProvider, string entityName)
        {
            Skip = 0;
            Top = int.MaxValue;
            this._serviceRootUrl = serviceRootUrl;
            this._rowsProvider2Provider = rowsProvider2Provider;
            this._metadataProvider = metadataProvider;
            this._entityName = entityName;
        }

        public void Execute(HttpContext context)
        {
            HttpResponse response = context.Response;
            IEntityTypeInfo[] IEntitiesTypeInfo = this._metadataProvider.EntitiesTypeInfo;
            IEntityTypeInfo entityTypeInfo = IEntitiesTypeInfo.FindEntityTypeInfo(this._entityName, true);
            Model model = this._metadataProvider.GetModel();
            EdmEntityType edmEntityType = model[entityTypeInfo];
            Microsoft.Data.Edm.Library.EdmModel edmModel = model.EdmModel;
            IRowsProvider2 rowsProvider2 = null;
            try
            {
                rowsProvider2 = _rowsProvider2Provider.GetRowsProvider();
                // Paging is added only when it has been set. For example, Skip 20 with Top 10
                // wraps the rows, while the defaults pass them through as they are.
                if (Skip != 0 || int.MaxValue != Top)
                {
                    rowsProvider2 = new RowsProvider2SkipAndTopSupport(rowsProvider2, Skip, Top);
                }
                rowsProvider2 = new RowsProvider2WithClientConnectedCheck(rowsProvider2, context.Response);
                // KeyOffset is set from Skip, so with Skip 20 the converter is given an offset of
                // 20 rather than 0.
                RowsProviderConverter rowsProviderConverter = new RowsProviderConverter(entityTypeInfo.Fields) { KeyOffset = Skip };
                Utils.AddAtomHeaders(context, false);
                // Rebuilding the URI from scheme, host, port and path drops any query string and
                // fragment of the service root before it is converted for the feed.
                UriBuilder serviceRootUrlWithSlash1 = new UriBuilder(_serviceRootUrl.Scheme, _serviceRootUrl.Host, _serviceRootUrl.Port, _serviceRootUrl.LocalPath);
                Uri serviceRootUrl = serviceRootUrlWithSlash1.Uri;
                rowsProviderConverter.SerializeAsAtom(rowsProvider2, Model.DotWFVSlash1ToDotSvc(serviceRootUrl.ToString()), edmModel, edmEntityType, response.OutputStream);
            }
            finally
            {
                // Disposing the outermost wrapper is the only cleanup; if the metadata lookups
                // above fail, nothing has been created yet that needs disposing.
                if (rowsProvider2 != null) rowsProvider2.Dispose();
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
