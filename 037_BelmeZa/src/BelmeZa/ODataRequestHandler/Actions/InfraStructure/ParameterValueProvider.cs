/*
 * Parameter source built from the request's query string together with an extra name-value
 * collection, both handed to its base class.
 */
using System.Web;
using System.Collections.Specialized;
using ZalviRo.RENRINO.Vem.Client;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class ParameterValueProvider : ParameterValueProviderWithNameValueCollection, IParameterValueProvider
    {
        public ParameterValueProvider(HttpRequest request, NameValueCollection extraParameters)
            : base(request.QueryString, extraParameters)
        {
        }
    }
}
