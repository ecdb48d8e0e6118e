/*
 * Builds a parameter value provider from the request's query string together with a collection of
 * extra parameters.
 */
using System.Collections.Specialized;
using System.Web;
using ZalviRo.RENRINO.Vem.Client;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class ParameterValueProvider : ParameterValueProviderWithNameValueCollection
    {
        public ParameterValueProvider(HttpRequest request, NameValueCollection extraParameters)
            : base(request.QueryString, extraParameters)
        {
        }
    }
}
