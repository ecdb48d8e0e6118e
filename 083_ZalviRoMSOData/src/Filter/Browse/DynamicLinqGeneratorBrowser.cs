/*
 * Turns a parsed OData filter tree into the text of a Dynamic LINQ expression. The base class
 * walks the tree and calls the Manage* overrides here for each node kind. Each override returns a
 * fragment, such as a property name, literal text or a combined operator expression, which its
 * parent concatenates. BrowseFilter then wraps the predicate in a Where call named after the first
 * mapped entity type: for a type named Customer, Age gt 30 becomes Customer.Where(x => (Age >
 * 30)).
 */
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.OData;
using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Query.SemanticAst;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.Common.DynamicLinq;

namespace ZalviRo.MS.OData.Filter.Browse
{
    public partial class DynamicLinqGeneratorBrowser : FilterClauseBrowser
    {
        /// <summary>
        /// BrowseFilter takes the type name from the first entry of this map; with an empty map
        /// First throws InvalidOperationException.
        /// </summary>
        private IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;
        public DynamicLinqGeneratorBrowser(IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName)
        {
            _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName = mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;
        }
        /// <summary>
        /// Property access is rendered as the bare property name; the declaring type is not written
        /// into the text.
        /// </summary>
        protected override object ManageSingleValuePropertyAccessNode(SingleValueNode expression)
        {
            var exp = expression as Microsoft.Data.OData.Query.SemanticAst.SingleValuePropertyAccessNode;
            var file = exp.Property.DeclaringType;
            var field = exp.Property.Name;

            return field;
        }

        /// <summary>
        /// A null value becomes the word null, and strings are quoted through CSharpString. Date
        /// and time values become a DateTime.FromFileTime(...) call carrying the value as a file
        /// time. Anything else uses its invariant-culture text, so 2.5 is written 2.5 rather than
        /// 2,5.
        /// </summary>
        protected override object ManageConstantNode(SingleValueNode expression)
        {
            var con = expression as ConstantNode;

            object val;
            if (con.Value == null)
            {
                val = "null";
            }
            else if (con.TypeReference is IEdmStringTypeReference)
            {
                val = new CSharpString(con.Value.ToString());
            }
            else if (con.TypeReference is IEdmTemporalTypeReference)
            {
                // A DateTimeOffset is first taken as its UTC DateTime. Any other temporal value
                // must be a DateTime, since dt.Value is read unconditionally and throws when dt is
                // null.
                var dt = con.Value is DateTimeOffset ? ((DateTimeOffset)con.Value).UtcDateTime : con.Value as DateTime?;
                var time = dt.Value.ToFileTime();
                val = string.Format("DateTime.FromFileTime({0})", time);
            }
            else
            {
                val = Convert.ToString(con.Value, CultureInfo.InvariantCulture);
            }

            return val;
        }

        /// <summary>
        /// The target type is checked to be primitive, which throws otherwise, and then the source
        /// fragment is returned unchanged. So a conversion of Age yields just Age.
        /// </summary>
        protected override object ManageConvertOperator(SingleValueNode expression)
        {
            var exp = expression as ConvertNode;
            string val = this.BrowseExpression(exp.Source).ToString();

            if (!exp.TypeReference.IsPrimitive())
            {
                throw new Exception("unsupported type [" + exp.TypeReference.ToString());
            }

            string type;
            System.TypeCode typeCode = exp.TypeReference.Definition.TypeKind.GetTypeCode();
            type = val;
            return type;
        }

        private static bool Equals(int? x, int val)
        {
            if (!x.HasValue)
            {
                return false;
            }
            return x.Value == val;
        }

        /// <summary>
        /// Both operands are rendered first, then joined by the C# operator. Arithmetic operators
        /// and the logical And and Or are wrapped in parentheses; comparisons are not. So Price mul
        /// 2 gt 10 becomes (Price * 2) &gt; 10, and A gt 1 and B lt 2 becomes (A &gt; 1 &amp;&amp;
        /// B &lt; 2).
        /// </summary>
        protected override object ManageBinaryOperator(SingleValueNode expression)
        {
            var exp = expression as BinaryOperatorNode;
            var left = this.BrowseExpression(exp.Left);
            var right = this.BrowseExpression(exp.Right);

            string op;
            bool omitBrackets = false;
            switch (exp.OperatorKind)
            {
                case BinaryOperatorKind.Equal: op = " == "; break;
                case BinaryOperatorKind.NotEqual: op = " != "; break;
                case BinaryOperatorKind.GreaterThan: op = " > "; break;
                case BinaryOperatorKind.GreaterThanOrEqual: op = " >= "; break;
                case BinaryOperatorKind.LessThan: op = " < "; break;
                case BinaryOperatorKind.LessThanOrEqual: op = " <= "; break;
                case BinaryOperatorKind.Add: op = " + "; omitBrackets = true; break;
                case BinaryOperatorKind.Divide: op = " / "; omitBrackets = true; break;
                case BinaryOperatorKind.Modulo: op = " % "; omitBrackets = true; break;
                case BinaryOperatorKind.Multiply: op = " * "; omitBrackets = true; break;
                case BinaryOperatorKind.Subtract: op = " - "; omitBrackets = true; break; 
                case BinaryOperatorKind.Or: op = " || "; omitBrackets = true; break;
                case BinaryOperatorKind.And: op = " && "; omitBrackets = true; break;
                default: throw new Exception("Unsupported operator kind [" + exp.OperatorKind.ToString() + "]");
            }

            string s = left.ToString() + op + right.ToString();
            if (omitBrackets)
            {
                s = "(" + s + ")";
            }

            return s;
        }

        public override string BrowseFilter(FilterClause filterNode)
        {
            var expression = base.BrowseFilter(filterNode);

            expression = _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName.First().Value.Type.Name + ".Where(x => (" + expression + "))";

            return expression;
        }
    }
}
