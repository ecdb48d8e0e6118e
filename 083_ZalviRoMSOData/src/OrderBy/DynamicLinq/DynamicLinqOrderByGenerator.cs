/*
 * Turns a parsed OData $orderby clause into a Dynamic LINQ order-by string for one entity type.
 */
using ZalviRo.Linq.Dynamic;
using ZalviRo.MS.OData.Common.DynamicLinq;
using ZalviRo.MS.OData.OrderBy.Browse;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.OData.Query.SemanticAst;

namespace ZalviRo.MS.OData.OrderBy.DynamicLinq
{
    public class DynamicLinqOrderByGenerator
    {
        ITypeInformation _typeInformation;
        EdmEntityType _edmEntityType;

        public DynamicLinqOrderByGenerator(ITypeInformation typeInformation, EdmEntityType edmEntityType)
        {
            _typeInformation = typeInformation;
            _edmEntityType = edmEntityType;
        }

        public string GenerateOrderBy(OrderByClause orderBy)
        {
            // A new browser is built on each call from a map derived from the type information and
            // EDM entity type; it walks the ThenBy chain, so Name descending then ID gives "Name
            // desc,ID".
            var browser = new DynamicLinqOrderByGeneratorBrowser(
                Helpers.CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName(_typeInformation, _edmEntityType));
            var dynamicLinqStr = browser.BrowseOrderBy(orderBy);
            return dynamicLinqStr;
        }

    }
}
