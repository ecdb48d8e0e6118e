/*
 * Writes an entity's rows to the response as JSON, or as JSONP when a callback name is given. It
 * validates the callback and builds the row chain with optional Skip/Top limiting and a
 * client-connection check. It then computes a context URL pointing at the service's $metadata
 * fragment for the entity and serializes through a converter, disposing the chain afterwards.
 * SingleValue selects single-element output in both the URL and the serializer.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using ZalviRo.MS.OData;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using ZalviRo.MS.OData.Serialization.Json;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendJsonData : IAction, IDisposable
    {
        private Uri _serviceRootUrl;
        private IRowsProvider2Provider _rowsProvider2Provider;
        private IMetadataProvider _metadataProvider;
        private string _entityName;
        private string _callback;

        /// <summary>
        /// Accepts a JavaScript identifier or dotted path, such as cb or app.handlers.onData. Text
        /// like alert(1), or a name starting with a digit, fails.
        /// </summary>
        private static readonly Regex CallbackPattern = new Regex(@"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$", RegexOptions.CultureInvariant);

        public int Skip { get; set; }

        public int Top { get; set; }

		public bool SingleValue { get; set; }

		/// <summary>
		/// Shared by both public constructors, so the callback is stored before their own setup.
		/// </summary>
		private SendJsonData(string callback)
        {
            _callback = callback;
        }

        public SendJsonData(Uri serviceRootUrl, IRowsProviderProvider rowsProviderProvider, IMetadataProvider metadataProvider, string entityName, string callback)
            : this(callback)
        {
            Skip = 0;
            Top = int.MaxValue;
            _serviceRootUrl = serviceRootUrl;
            _rowsProvider2Provider = new RowsProvider2ProviderWithRowsProviderProvider(rowsProviderProvider);
            _metadataProvider = metadataProvider;
            _entityName = entityName;
        }

        public SendJsonData(Uri serviceRootUrl, IRowsProvider2Provider rowsProvider2Provider, IMetadataProvider metadataProvider, string entityName, string callback)
            : this(callback)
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
            // Checked before anything is written, so a bad callback ends in HTTP 400 with no
            // partial body. A blank callback skips the check and means plain JSON.
            if (!String.IsNullOrWhiteSpace(_callback) && !CallbackPattern.IsMatch(_callback))
                throw new HttpException(400, "Invalid callback name.");
            var response = context.Response;
            var entityTypeInfo = _metadataProvider.EntitiesTypeInfo.FindEntityTypeInfo(_entityName, true);
            IRowsProvider2 rowsProvider = null;
            try
            {
                rowsProvider = _rowsProvider2Provider.GetRowsProvider();
                if (Skip != 0 || Int32.MaxValue != Top)
                    rowsProvider = new RowsProvider2SkipAndTopSupport(rowsProvider, Skip, Top);
                rowsProvider = new RowsProvider2WithClientConnectedCheck(rowsProvider, context.Response);
                // With a local path of /svc this yields /svc/$metadata, dropping the root's query
                // and fragment. The next line appends # and the entity's encoded name.
                UriBuilder servUrlBuilder = new UriBuilder(_serviceRootUrl.Scheme, _serviceRootUrl.Host, _serviceRootUrl.Port, String.Join("/", _serviceRootUrl.LocalPath, "$metadata"));
                string contextUrl = servUrlBuilder.Uri.ToString() + "#" + entityTypeInfo.EncodedName;
				if (SingleValue)
					contextUrl += "/@Element";
				RowsProviderConverter rowsProviderConverter = new RowsProviderConverter(contextUrl, entityTypeInfo.Fields);
                rowsProviderConverter.KeyOffset = Skip;
                if (!String.IsNullOrWhiteSpace(_callback))
                {
                    Utils.AddJavaScriptHeaders(context);
                    // The callback opening is written before the JSON body and the closing );
                    // after it, so the body becomes the call's argument.
                    response.Write(_callback + "(");
                }
                else
                    Utils.AddJsonHeaders(context);
				rowsProviderConverter.SerializeAsJson(rowsProvider, response.OutputStream, SingleValue);
                if (!String.IsNullOrWhiteSpace(_callback))
                    response.Write(");");
            }
            finally
            {
                if (rowsProvider != null)
                    rowsProvider.Dispose();
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
