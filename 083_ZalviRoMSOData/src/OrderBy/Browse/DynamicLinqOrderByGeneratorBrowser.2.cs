/*
 * Supplies the property step for the order-by walk in OrderByClauseBrowser. A property access is
 * written out as the plain EDM property name, so ordering by Name yields the text "Name".
 */
using System.Collections.Generic;

using Microsoft.Data.Edm.Library;

using ZalviRo.MS.OData.Common;
using Microsoft.Data.OData.Query.SemanticAst;
using ZalviRo.MS.OData.Common.DynamicLinq;

namespace ZalviRo.MS.OData.OrderBy.Browse
{
	public class DynamicLinqOrderByGeneratorBrowser : OrderByClauseBrowser
	{
		public DynamicLinqOrderByGeneratorBrowser(IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName)
		{
			_mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName = mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;
		}

		/// <summary>
		/// The cast relies on BrowseExpression calling this only for SingleValuePropertyAccess
		/// nodes. The property name is returned as it is, with no quoting.
		/// </summary>
		protected override object ManageSingleValuePropertyAccessNode(SingleValueNode expression)
		{
			SingleValuePropertyAccessNode singleValuePropertyAccessNode = expression as SingleValuePropertyAccessNode;

			EdmEntityType edmEntityType = singleValuePropertyAccessNode.Property.DeclaringType as EdmEntityType;
			
			string propertyName = singleValuePropertyAccessNode.Property.Name;
			
			object result = propertyName;

			return result;
		}

		private IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;
	}
}
