/*
 * Base for walking an OData FilterClause tree and producing a result from it. BrowseExpression
 * dispatches on each node's Kind to one abstract Manage* method. Subclasses implement those
 * methods and may call BrowseExpression again on child nodes. BrowseFilter starts this walk from
 * the filter's root and returns the result's ToString text. The class also supplies a table
 * pairing each TypeCode with a nullable and non-nullable CLR type, and a CSharpString wrapper for
 * quoting literals.
 */
using System;
using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Query.SemanticAst;
using System.Linq;

using Microsoft.Data.OData.Metadata;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Filter.Browse
{
    public abstract class FilterClauseBrowser
    {
        /// <summary>
        /// Holds the two CLR types used for one TypeCode: one for values that allow null and one
        /// for values that don't.
        /// </summary>
        protected class _Type
        {
            public Type Nullable { get; set; }
            public Type NotNullable { get; set; }
        }
        /// <summary>
        /// Value types map to T? and T. Empty, Object, DBNull and String all map to string on both
        /// sides, since string already accepts null. The table is static, so it is built once and
        /// shared by every subclass.
        /// </summary>
        protected static Dictionary<System.TypeCode, _Type> _mapTypeCodeToSystemType = new Dictionary<System.TypeCode, _Type>()
        {
            { System.TypeCode.Empty, new _Type(){ Nullable = typeof(string), NotNullable = typeof(string) }},
            { System.TypeCode.Object, new _Type(){ Nullable = typeof(string), NotNullable = typeof(string) }},
            { System.TypeCode.DBNull, new _Type(){ Nullable = typeof(string), NotNullable = typeof(string) }},
            { System.TypeCode.Boolean, new _Type(){ Nullable = typeof(bool?), NotNullable = typeof(bool) }},
            { System.TypeCode.Char, new _Type(){ Nullable = typeof(char?), NotNullable = typeof(char) }},
            { System.TypeCode.SByte, new _Type(){ Nullable = typeof(sbyte?), NotNullable = typeof(sbyte) }},
            { System.TypeCode.Byte, new _Type(){ Nullable = typeof(byte?), NotNullable = typeof(byte) }},
            { System.TypeCode.Int16, new _Type(){ Nullable = typeof(short?), NotNullable = typeof(short) }},
            { System.TypeCode.UInt16, new _Type(){ Nullable = typeof(ushort?), NotNullable = typeof(ushort) }},
            { System.TypeCode.Int32, new _Type(){ Nullable = typeof(int?), NotNullable = typeof(int) }},
            { System.TypeCode.UInt32, new _Type(){ Nullable = typeof(uint?), NotNullable = typeof(uint) }},
            { System.TypeCode.Int64, new _Type(){ Nullable = typeof(long?), NotNullable = typeof(long) }},
            { System.TypeCode.UInt64, new _Type(){ Nullable = typeof(ulong?), NotNullable = typeof(ulong) }},
            { System.TypeCode.Single, new _Type(){ Nullable = typeof(float?), NotNullable = typeof(float) }},
            { System.TypeCode.Double, new _Type(){ Nullable = typeof(double?), NotNullable = typeof(double) }},
            { System.TypeCode.Decimal, new _Type(){ Nullable = typeof(decimal?), NotNullable = typeof(decimal) }},
            { System.TypeCode.DateTime, new _Type(){ Nullable = typeof(DateTime?), NotNullable = typeof(DateTime) }},
            { System.TypeCode.String, new _Type(){ Nullable = typeof(string), NotNullable = typeof(string) }},
        };

        protected abstract object ManageEntityRangeVariableReference(SingleValueNode expression);
        protected abstract object ManageSingleValuePropertyAccessNode(SingleValueNode expression);
        protected abstract object ManageConstantNode(SingleValueNode expression);
        protected abstract object ManageConvertOperator(SingleValueNode expression);
        protected abstract object ManageBinaryOperator(SingleValueNode expression);

        /// <summary>
        /// Only binary operators, conversions, property access and constants are dispatched. Any
        /// other node kind K is returned as the text " {K} " instead of throwing, so that marker
        /// ends up in the output.
        /// </summary>
        protected virtual object BrowseExpression(SingleValueNode expression)
        {
            object val;
            switch (expression.Kind)
            {
                case QueryNodeKind.BinaryOperator:
                    {
                        val = this.ManageBinaryOperator(expression);
                        break;
                    }
                case QueryNodeKind.Convert:
                    {
                        val = this.ManageConvertOperator(expression);
                        break;
                    }
                case QueryNodeKind.SingleValuePropertyAccess:
                    {
                        val = this.ManageSingleValuePropertyAccessNode(expression);
                        break;
                    }
                case QueryNodeKind.Constant:
                    {
                        val = this.ManageConstantNode(expression);
                        break;
                    }
                default:
                    {
                        val = " {" + expression.Kind.ToString() + "} ";
                        break;
                    }
            }

            return val;
        }

        /// <summary>
        /// Returns the root result's ToString, so a Manage* method may return any object whose
        /// ToString gives the wanted text.
        /// </summary>
        public virtual string BrowseFilter(FilterClause filterNode)
        {
            var expression = BrowseExpression(filterNode.Expression);

            return expression.ToString();
        }

        /// <summary>
        /// Wraps a string literal so it is emitted in double quotes with each embedded double quote
        /// doubled. For example, the value say "hi" becomes "say ""hi""". The quoting is applied
        /// only when a parent calls ToString during concatenation.
        /// </summary>
        protected class CSharpString
        {
            private string _s;
            public CSharpString(string s)
            {
                _s = s;
            }

            public override string ToString()
            {
                return "\"" + _s.ToString().Replace("\"", "\"\"") + "\"";
            }
        }
    }
}
