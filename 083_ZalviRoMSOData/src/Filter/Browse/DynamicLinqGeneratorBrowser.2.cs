/*
 * Turns a parsed OData filter tree into the text of a Dynamic LINQ query. The base class walks the
 * tree and calls the overrides here for each node kind: property accesses become bare property
 * names, constants become literals, conversions pass their operand through, and binary operators
 * join the text of both sides. BrowseFilter then wraps the whole condition in a Where call on the
 * type name taken from the entity map, producing text such as CUSTomer.Where(x => (...)).
 */
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.Common.DynamicLinq;
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm.Library.Expressions;
using Microsoft.Data.Edm.Library.Values;
using Microsoft.Data.OData.Query.SemanticAst;
using Microsoft.Data.OData.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace ZalviRo.MS.OData.Filter.Browse
{
    public class DynamicLinqGeneratorBrowser : FilterClauseBrowser
    {
        /// <summary>
        /// Read only by BrowseFilter, which takes the Type of the first entry.
        /// </summary>
        IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;

        public DynamicLinqGeneratorBrowser(IDictionary<EntityNameSpaceAndName, TypeAndMapFieldNameToCSFieldName> mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName)
        {
            _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName = mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName;
        }
        protected override object ManageEntityRangeVariableReference(SingleValueNode expression)
        {
            var node = expression as EntityRangeVariableReferenceNode;
            return node.ToString();
        }

        /// <summary>
        /// Yields only the EDM property name, with no parameter or type prefix.
        /// </summary>
        protected override object ManageSingleValuePropertyAccessNode(SingleValueNode expression)
        {
            var node = expression as SingleValuePropertyAccessNode;
            var declaryingType = node.Property.DeclaringType;
            var propertyName = node.Property.Name;
            return propertyName;
        }

        protected override object ManageConstantNode(SingleValueNode expression)
        {
            var node = expression as ConstantNode;
            // A null constant becomes the keyword null. Strings become quoted literals. Temporal
            // values become a FromFileTime call on their file time. Everything else uses ToString
            // in the invariant culture.
            object value;
            if (node.Value == null)
                value = "null";
            else if (node.TypeReference is IEdmStringTypeReference)
                value = new CSharpString(node.Value.ToString());
            else if (node.TypeReference is IEdmTemporalTypeReference)
            {
                // A DateTimeOffset is taken as its UTC instant.
                var date = node.Value is DateTimeOffset ? ((DateTimeOffset)node.Value).UtcDateTime : node.Value as DateTime?;
                // ToFileTime gives a long count of 100-nanosecond intervals since 1601 UTC, which
                // is embedded as an integer so parsing needs no date-format rules. A temporal
                // value that is neither DateTime nor DateTimeOffset leaves date null, and reading
                // Value then throws InvalidOperationException.
                var benchmarkDate = date.Value.ToFileTime();
                value = $"DateTime.FromFileTime({benchmarkDate})";
            }
            else
                value = Convert.ToString(node.Value, CultureInfo.InvariantCulture);

            // A CSharpString is returned as an object and gets its quotes only when
            // ManageBinaryOperator converts it with ToString.
            return value;
        }

        protected override object ManageConvertOperator(SingleValueNode expression)
        {
            var node = expression as ConvertNode;
            // The operand is translated first and returned unchanged, so the target type never
            // appears in the text. Only non-primitive target types are rejected, with a message
            // naming the type.
            var source = BrowseExpression(node.Source).ToString();

            if (!EdmTypeSemantics.IsPrimitive(node.TypeReference))
            {
                throw new Exception("unsupported type [" + node.TypeReference.ToString());                
            }
            var edmTypeRef = node.TypeReference;
            edmTypeRef.Definition.TypeKind.GetTypeCode();
            return source;
        }

        /// <summary>
        /// False when x has no value, otherwise a plain integer comparison.
        /// </summary>
        static bool Equals(int? x, int val)
        {
            if (!x.HasValue) return false;
            return x.Value == val;
        }

        /// <summary>
        /// Both operands are translated before the operator is checked, so an unsupported operator
        /// is reported only after both subtrees have been walked.
        /// </summary>
        protected override object ManageBinaryOperator(SingleValueNode expression)
        {
            var node = expression as BinaryOperatorNode;
            var left = BrowseExpression(node.Left);
            var right = BrowseExpression(node.Right);

            string op = null;
            // Comparisons are left bare, while arithmetic and logical results are wrapped in
            // parentheses, so a nested a or (b and c) keeps its grouping in the text.
            bool parethesis = false;
            switch (node.OperatorKind)
            {
                case BinaryOperatorKind.Equal:
                    op = " == ";
                    break;
                case BinaryOperatorKind.NotEqual:
                    op = " != ";
                    break;
                case BinaryOperatorKind.GreaterThan:
                    op = " > ";
                    break;
                case BinaryOperatorKind.GreaterThanOrEqual:
                    op = " >= ";
                    break;
                case BinaryOperatorKind.LessThan:
                    op = " < ";
                    break;
                case BinaryOperatorKind.LessThanOrEqual:
                    op = " <= ";
                    break;                
                case BinaryOperatorKind.Add:
                    op = " + ";
                    parethesis = true;
                    break;
                case BinaryOperatorKind.Divide:
                    op = " / ";
                    parethesis = true;
                    break;
                case BinaryOperatorKind.Modulo:
                    op = " % ";
                    parethesis = true;
                    break;
                case BinaryOperatorKind.Multiply:
                    op = " * ";
                    parethesis = true;
                    break;
                case BinaryOperatorKind.Subtract:
                    op = " - ";
                    parethesis = true;
                    break;
                case BinaryOperatorKind.Or:
                    op = " || ";
                    parethesis = true;
                    break;
                case BinaryOperatorKind.And:
                    op = " && ";
                    parethesis = true;
                    break;
                default:
                    throw new Exception("Unsupported operator kind [" + node.OperatorKind.ToString() + "]");
            }
            // For Name eq 'AC"ME' or Field2 eq 3, the comparisons give Name == "AC""ME" and Field2
            // == 3, and the Or joins them as (Name == "AC""ME" || Field2 == 3).
            var op2 = left.ToString() + op + right.ToString();
            if (parethesis)
                op2 = "(" + op2 + ")";
            return op2;
        }

        public override string BrowseFilter(FilterClause filterNode)
        {
            var filter = base.BrowseFilter(filterNode);

            // First throws InvalidOperationException on an empty map. With several entries, the
            // name depends on the dictionary's enumeration order.
            var entityName = _mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName.First().Value.Type.Name;

            // Continuing the example gives CUSTomer.Where(x => ((Name == "AC""ME" || Field2 ==
            // 3))).
            filter = entityName + ".Where(x => (" + filter + "))";

            return filter;
        }
    }
}
