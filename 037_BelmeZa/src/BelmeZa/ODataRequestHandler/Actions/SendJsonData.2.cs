/*
 * Streams one entity's rows to the response as JSON, or as a JSONP call when a callback name is
 * given. It checks the callback and resolves the entity from the metadata provider. It then layers
 * paging and a client-connected check over the rows, builds the metadata URI for the payload and
 * serializes into the output stream, disposing the rows provider afterwards.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.Secure.ProdData;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using Microsoft.Data.Edm.Library;
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendJsonData : IAction
    {
        Uri _serviceRootUrl;
        IRowsProvider2Provider _rowsProvider2Provider;
        IMetadataProvider _metadataProvider;
        string _entityName;
        string _callback;
        /// <summary>
        /// Allows one or more dot-separated names made of word characters and $, none starting with
        /// a digit; app.onData passes, while alert(1) does not.
        /// </summary>
        private static readonly Regex CallbackNamePattern = new Regex(@"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$", RegexOptions.CultureInvariant);
        public int Skip { get; set; }
        public int Top { get; set; }
        public bool SingleValue { get; set; }

        /// <summary>
        /// Shared by both public constructors to store the callback.
        /// </summary>
        SendJsonData(string callback)
        {
            this._callback = callback;
        }

        public SendJsonData(Uri serviceRootUrl, IRowsProviderProvider rowsProviderProvider, IMetadataProvider metadataProvider, string entityName, string callback)
            : this (callback)
        {
            Skip = 0;
            Top = int.MaxValue;
            this._serviceRootUrl = serviceRootUrl;
            this._rowsProvider2Provider = new RowsProvider2ProviderWithRowsProviderProvider(rowsProviderProvider);
            this._metadataProvider = metadataProvider;
            this._entityName = entityName;
        }

        public SendJsonData(Uri serviceRootUrl, IRowsProvider2Provider rowsProvider2Provider, IMetadataProvider metadataProvider, string entityName, string callback)
            : this(callback)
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
            // The callback is checked before anything is written, so a bad name ends in a 400
            // error with no headers or body sent by this method. A blank callback skips the check
            // and yields plain JSON.
            if (!string.IsNullOrWhiteSpace(this._callback) && !CallbackNamePattern.IsMatch(this._callback))
            {
                throw new HttpException(400, "Invalid callback name.");
            }
            IEntityTypeInfo[] entitiesTypeInfo = this._metadataProvider.EntitiesTypeInfo;
            IEntityTypeInfo entityTypeInfo = entitiesTypeInfo.FindEntityTypeInfo(this._entityName, true);
            IRowsProvider2 rowsProvider2 = null;
            try
            {
                rowsProvider2 = this._rowsProvider2Provider.GetRowsProvider();
                if (Skip != 0 || int.MaxValue != Top)
                {
                    rowsProvider2 = new RowsProvider2SkipAndTopSupport(rowsProvider2, Skip, Top);
                }
                rowsProvider2 = new RowsProvider2WithClientConnectedCheck(rowsProvider2, context.Response);
                // Keeps the scheme, host, port and path and appends $metadata: a root path of /svc
                // gives /svc/$metadata, which is then followed by # and the encoded entity name.
                UriBuilder serviceRootUrlWithMetadata = new UriBuilder(_serviceRootUrl.Scheme, _serviceRootUrl.Host, _serviceRootUrl.Port, string.Join("/", _serviceRootUrl.LocalPath, @"$metadata"));
                Uri serviceRootUrlWithMetadataAndEntity = serviceRootUrlWithMetadata.Uri;
                string elementUri =
                    serviceRootUrlWithMetadataAndEntity.ToString() +
                    @"#" +
                    entityTypeInfo.EncodedName;
                if (SingleValue)
                {
                    // A single-value response marks the element URI with /@Element, and the same
                    // flag is passed to SerializeAsJson.
                    elementUri += @"/@Element";
                }
                RowsProviderConverter rowsProviderConverter = new RowsProviderConverter(elementUri, entityTypeInfo.Fields) { KeyOffset = Skip };
                if (!string.IsNullOrWhiteSpace(this._callback))
                {
                    Utils.AddJavaScriptHeaders(context);
                    // For JSONP, the JSON body is written between the callback name with its
                    // opening parenthesis and the closing ); below, and JavaScript headers are
                    // sent instead of JSON ones.
                    response.Write(this._callback + "(");
                }
                else
                {
                    Utils.AddJsonHeaders(context);
                }
                rowsProviderConverter.SerializeAsJson(rowsProvider2, response.OutputStream, SingleValue);
                if (!string.IsNullOrWhiteSpace(this._callback))
                {
                    response.Write(");");
                }
            }
            finally
            {
                if (rowsProvider2 != null) rowsProvider2.Dispose();
            }
        }

        public virtual void Dispose()
        {
        }
    }

}
