/*
 * Produces the Dynamic LINQ query text for an OData filter on one entity type. GenerateQuery
 * builds the entity-to-type map from the stored type information and EDM entity type, then hands
 * it to a fresh DynamicLinqGeneratorBrowser. Each call rebuilds the map, and no state carries over
 * between calls.
 */
using Microsoft.Data.OData.Query.SemanticAst;

namespace ZalviRo.MS.OData.Filter.DynamicLinq
{
    using Microsoft.Data.Edm.Library;
    using System.Linq.Dynamic;
    using System.Linq.Expressions;
    using ZalviRo.MS.OData.Common.DynamicLinq;
    using ZalviRo.MS.OData.Common;

    public class DynamicLinqFilterGenerator
    {
        ZalviRo.Linq.Dynamic.ITypeInformation _typeInformation;
        Microsoft.Data.Edm.Library.EdmEntityType _edmEntityType;

        public DynamicLinqFilterGenerator(ZalviRo.Linq.Dynamic.ITypeInformation typeInformation, EdmEntityType edmEntityType)
        {
            _typeInformation = typeInformation;
            _edmEntityType = edmEntityType;
        }

        public string GenerateQuery(FilterClause filter)
        {
            var mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName = Helpers.CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName(_typeInformation, _edmEntityType);
            var _browser = new ZalviRo.MS.OData.Filter.Browse.DynamicLinqGeneratorBrowser(mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName);
            var e = _browser.BrowseFilter(filter);
            return e;
        }
    }
}
