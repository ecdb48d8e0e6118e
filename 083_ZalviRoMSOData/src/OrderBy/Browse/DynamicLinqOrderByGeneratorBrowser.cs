using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZalviRo.MS.OData;
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.Common.DynamicLinq;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.Linq.Dynamic;

using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.OData;
using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Query.SemanticAst;

namespace ZalviRo.MS.OData.OrderBy.Browse
{
    /// <summary>
    /// Walks an order-by clause and its ThenBy chain into text. Subclasses decide how a property
    /// access is written.
    /// </summary>
    public abstract class OrderByClauseBrowser
    {
        /// <summary>
        /// A PROPERTY ACCESS NODE:
        ///  performs a property value access on a named property.
        /// </summary>
        /// <param name="expression">expression is  SingleValuePropertyAccessNode</param>
        /// <returns></returns>
        protected abstract object ManageSingleValuePropertyAccessNode(SingleValueNode expression);

        /// <summary>
        /// Generates the text of one order by expression.
        /// </summary>
        /// <param name="expression">The order by expression.</param>
        /// <returns>The generated expression.</returns>
        protected virtual object BrowseExpression(SingleValueNode expression)
        {
            /*
             * A VALUE HOLDER NODE:
             *   contains numeric, text, and other primitive values
             * A PROPERTY ACCESS NODE:
             *   performs a property value access on a named property.
             * A FUNCTION CALL NODE:
             *   is a function call. 
             * A NAMED VALUE NODE:
             *   is a named value.
        */

            object  ex;
            // Only property access is translated. Any other node kind becomes the text " {Kind} ",
            // e.g. " {SingleValueFunctionCall} ".
            if (expression.Kind == QueryNodeKind.SingleValuePropertyAccess)
            {
                ex = ManageSingleValuePropertyAccessNode(expression);
            }  
            else
                ex = " {" + expression.Kind.ToString() + "} ";
            return ex;

        }


        /// <summary>
        /// Example: Name descending then ID ascending gives "Name desc,ID". Ascending adds nothing,
        /// and a null clause gives "".
        /// </summary>
        public virtual string BrowseOrderBy(OrderByClause orderByNode)
        {
            StringBuilder sb = new StringBuilder();
            while (orderByNode != null)
            {
                string exprStr = BrowseExpression(orderByNode.Expression).ToString();

                sb.Append(exprStr);
                if (orderByNode.Direction == OrderByDirection.Descending)
                {
                    sb.Append(" desc");
                }
                orderByNode = orderByNode.ThenBy;
                // A comma is added only when another item follows, so there is no trailing comma.
                if (orderByNode != null)
                {
                    sb.Append(",");
                }
            }
            return sb.ToString();
        }

    }


    /// <summary>
    /// Writes a property access as the bare EDM property name.
    /// </summary>
    public class DynamicLinqOrderByGeneratorBrowser : OrderByClauseBrowser
    {
        IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;

        public DynamicLinqOrderByGeneratorBrowser(
            IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName)
        {
            _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName = mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;
        }

        /// <summary>
        /// PROPERTY ACCESS NODE (PAN [PropertyName]):
        ///  performs a property value access on a named property.
        /// </summary>        
        protected override object ManageSingleValuePropertyAccessNode(SingleValueNode expression)
        {
            SingleValuePropertyAccessNode p = expression as SingleValuePropertyAccessNode;

            // EDM property names are the encoded field names, e.g. "Unit_x0020_Price".
            return p.Property.Name;
        }
    }
}
