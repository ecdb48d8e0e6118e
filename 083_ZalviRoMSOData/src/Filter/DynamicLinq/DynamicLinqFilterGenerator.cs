/*
 * Produces the Dynamic LINQ query text for an OData filter on one entity. GenerateQuery builds a
 * field-name map from the type information and the EDM entity type, hands it to a new
 * DynamicLinqGeneratorBrowser, and returns the text that browser generates. A fresh browser is
 * created on every call.
 */
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm.Library.Expressions;
using Microsoft.Data.OData.Query.SemanticAst;
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.Filter.Browse;
using ZalviRo.Linq.Dynamic;

namespace ZalviRo.MS.OData.Filter.DynamicLinq
{
    public class DynamicLinqFilterGenerator
    {
        private ITypeInformation _typeInformation;
        private EdmEntityType _edmEntityType;
        public DynamicLinqFilterGenerator(ITypeInformation typeInformation, EdmEntityType edmEntityType)
        {
            _typeInformation = typeInformation;
            _edmEntityType = edmEntityType;
        }

        public string GenerateQuery(FilterClause filter)
        {
            var browser = new DynamicLinqGeneratorBrowser(ZalviRo.MS.OData.Common.DynamicLinq.Helpers.CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName(_typeInformation, _edmEntityType));

            var queryStr = browser.BrowseFilter(filter);
            return queryStr;
        }
    }
}
