/*
 * Turns an OData order-by clause into comma-separated sort text by walking its ThenBy chain. Each
 * key's expression goes through BrowseExpression, which hands property accesses to the abstract
 * ManageSingleValuePropertyAccessNode that subclasses implement.
 */
using System.Text;

using Microsoft.Data.Edm.Csdl;
using Microsoft.Data.OData;
using Microsoft.Data.Edm;
using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Metadata;
using Microsoft.Data.Edm.Library;

using Microsoft.CSharp;
using System.Linq;
using System.CodeDom;
using System.CodeDom.Compiler;

using Microsoft.Data.OData.Query.SemanticAst;

using ZalviRo.MS.OData.Common.DynamicLinq;

namespace ZalviRo.MS.OData.OrderBy.Browse
{
	public abstract class OrderByClauseBrowser
	{
		protected virtual object BrowseExpression(SingleValueNode expression)
		{
			object result = null;

			var kind = expression.Kind;

			if (kind == QueryNodeKind.SingleValuePropertyAccess)
			{
				result = ManageSingleValuePropertyAccessNode(expression);
			}
			else
			{
				// Any other node kind is written as its kind name in braces, for example "
				// {Constant} ".
				result = " {" + expression.Kind.ToString() + "} ";
			}

			return result;
		}

		protected abstract object ManageSingleValuePropertyAccessNode(SingleValueNode expression);

		/// <summary>
		/// Example: "$orderby=Name desc,Age" gives "Name desc,Age". Ascending keys get no suffix,
		/// and a null clause gives an empty string.
		/// </summary>
		public virtual string BrowseOrderBy(OrderByClause orderByNode)
		{
			StringBuilder sb = new StringBuilder();

			string str;
			
			while (orderByNode != null)
			{
				str = BrowseExpression(orderByNode.Expression).ToString();

				sb.Append(str);

				if (orderByNode.Direction == OrderByDirection.Descending)
				{
					sb.Append(" desc");
				}

				orderByNode = orderByNode.ThenBy;

				// The comma goes only between keys, so there is never a trailing comma.
				if (orderByNode != null)
				{
					sb.Append(",");
				}
			}

			string orderBy = sb.ToString();

			return orderBy;
		}
	}
}
