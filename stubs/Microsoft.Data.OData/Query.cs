// Stand-in for the query part of the OData v3 library Microsoft.Data.OData 5.x (not served): the semantic
// tree of $filter/$orderby is the served Microsoft.OData.Core 7.x tree under its v3 names, and
// ODataUriParser keeps the v3 static/instance calls, handing the parsing on to 7.x.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.OData.Edm;

namespace Microsoft.Data.OData.Query.SemanticAst { internal static class NamespaceHolder { } }
namespace Microsoft.Data.OData.Metadata { internal static class NamespaceHolder { } }

namespace Microsoft.Data.OData.Query
{
    public class ODataUriParser
    {
        readonly IEdmModel _model;
        readonly Uri _serviceRoot;

        public ODataUriParser(IEdmModel model, Uri serviceRoot)
        {
            _model = model;
            // the root's path only: 7.x adds the root's closing '/' at the end of the whole text, after a query string
            _serviceRoot = serviceRoot.IsAbsoluteUri ? new UriBuilder(serviceRoot) { Query = "" }.Uri : serviceRoot;
        }

        /// <summary>Parses the resource path of fullUri (absolute, or relative to the service root).</summary>
        public ODataPath ParsePath(Uri fullUri)
        {
            var parser = fullUri.IsAbsoluteUri
                ? new global::Microsoft.OData.UriParser.ODataUriParser(_model, _serviceRoot, fullUri)
                : new global::Microsoft.OData.UriParser.ODataUriParser(_model, fullUri);
            return parser.ParsePath();
        }

        public static FilterClause ParseFilter(string filter, IEdmModel model, IEdmType elementType)
        {
            return OptionParser(model, elementType, "$filter", filter).ParseFilter();
        }

        public static OrderByClause ParseOrderBy(string orderBy, IEdmModel model, IEdmType elementType)
        {
            return OptionParser(model, elementType, "$orderby", orderBy).ParseOrderBy();
        }

        static global::Microsoft.OData.UriParser.ODataQueryOptionParser OptionParser(IEdmModel model, IEdmType elementType, string option, string text)
        {
            // The entity set of the type, when the model has one, is the navigation source.
            var entitySet = model.EntityContainer?.EntitySets().FirstOrDefault(s => s.EntityType() == elementType);
            return new global::Microsoft.OData.UriParser.ODataQueryOptionParser(model, elementType, entitySet,
                new Dictionary<string, string> { { option, text } });
        }
    }
}
