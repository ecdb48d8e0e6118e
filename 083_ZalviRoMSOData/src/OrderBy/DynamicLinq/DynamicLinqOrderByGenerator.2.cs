/*
 * Produces the Dynamic LINQ order-by text for one EDM entity type. Each call builds a field-name
 * map from the type information and the entity type through Helpers. It then hands that map to a
 * new DynamicLinqOrderByGeneratorBrowser and returns the browser's text, such as "Name desc,Age".
 */
using System.Collections.Generic;

using Microsoft.Data.OData.Query.SemanticAst;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm;
using Microsoft.Data.OData.Query;
using System.Linq.Dynamic;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.OrderBy.Browse;
using ZalviRo.MS.OData.Common.DynamicLinq;

namespace ZalviRo.MS.OData.OrderBy.DynamicLinq
{
	public class DynamicLinqOrderByGenerator
	{
		public DynamicLinqOrderByGenerator(ZalviRo.Linq.Dynamic.ITypeInformation typeInformation, EdmEntityType edmEntityType)
		{
			_typeInformation = typeInformation;
			_edmEntityType = edmEntityType;
		}

		public string GenerateOrderBy(OrderByClause orderBy)
		{
			IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName = Helpers.CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName(_typeInformation, _edmEntityType);

			DynamicLinqOrderByGeneratorBrowser orderByClauseBrowserDynamicLinq = new DynamicLinqOrderByGeneratorBrowser(mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName);

			// BrowseOrderBy returns a string, so the cast only passes it through.
			object result = orderByClauseBrowserDynamicLinq.BrowseOrderBy(orderBy);

			return  result as string;
		}

		private ZalviRo.Linq.Dynamic.ITypeInformation _typeInformation;
		private EdmEntityType _edmEntityType;
	}
}
