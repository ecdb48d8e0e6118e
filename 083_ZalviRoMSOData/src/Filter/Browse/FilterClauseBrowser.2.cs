/*
 * Provides the traversal skeleton for turning an OData filter tree into another form. BrowseFilter
 * starts at the filter's root expression, and BrowseExpression dispatches each node by its kind to
 * an abstract handler that a subclass implements. Handlers recurse by calling BrowseExpression on
 * child nodes. Nested helper types give subclasses a TypeCode-to-CLR-type table and a wrapper that
 * renders text as a quoted literal.
 */
using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm.Library.Expressions;
using Microsoft.Data.Edm.Library.Values;
using Microsoft.Data.OData.Query.SemanticAst;
using Microsoft.Data.OData.Query;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.MS.OData.Filter.Browse
{
    public abstract class FilterClauseBrowser
    {
        protected abstract object ManageEntityRangeVariableReference(SingleValueNode expression);
        protected abstract object ManageSingleValuePropertyAccessNode(SingleValueNode expression);
        protected abstract object ManageConstantNode(SingleValueNode expression);
        protected abstract object ManageConvertOperator(SingleValueNode expression);
        protected abstract object ManageBinaryOperator(SingleValueNode expression);

        /// <summary>
        /// Node kinds without a handler do not throw. They come back as placeholder text such as "
        /// {Any} ", which then flows into the generated output.
        /// </summary>
        protected virtual object BrowseExpression(SingleValueNode expression)
        {
            switch (expression.Kind)
            {
                case QueryNodeKind.BinaryOperator: return ManageBinaryOperator(expression);
                case QueryNodeKind.Convert: return ManageConvertOperator(expression);
                case QueryNodeKind.SingleValuePropertyAccess: return ManageSingleValuePropertyAccessNode(expression);
                case QueryNodeKind.Constant: return ManageConstantNode(expression);
                default: return " {" + expression.Kind.ToString() + "} ";
            }
        }

        /// <summary>
        /// The handler's result is an object, so its ToString decides the final text; a
        /// CSharpString at the root would be quoted at this point.
        /// </summary>
        public virtual string BrowseFilter(FilterClause filterNode)
        {
            var ret = BrowseExpression(filterNode.Expression);
            return ret.ToString();
        }

        /// <summary>
        /// Covers the 18 listed TypeCode values. Empty, Object, DBNull and String map to string in
        /// both forms, and each value type maps to its Nullable&lt;T&gt; form and to itself.
        /// </summary>
        protected static Dictionary<TypeCode, _Type> _mapTypeCodeToSystemType = new Dictionary<TypeCode, _Type>()
        { 
            {TypeCode.Empty, new _Type() { Nullable=typeof(String), NotNullable=typeof(String)}},           
            {TypeCode.Object, new _Type() { Nullable=typeof(string), NotNullable=typeof(string)}},
            {TypeCode.DBNull, new _Type() { Nullable=typeof(string), NotNullable=typeof(string)}},
            {TypeCode.Boolean, new _Type() { Nullable=typeof(bool?), NotNullable=typeof(bool)}},
            {TypeCode.Char, new _Type() { Nullable=typeof(char?), NotNullable=typeof(char)}},
            {TypeCode.SByte, new _Type() { Nullable=typeof(sbyte?), NotNullable=typeof(sbyte)}},
            {TypeCode.Byte, new _Type() { Nullable=typeof(byte?), NotNullable=typeof(byte)}},
            {TypeCode.Int16, new _Type() { Nullable=typeof(Int16?), NotNullable=typeof(Int16)}},
            {TypeCode.UInt16, new _Type() { Nullable=typeof(UInt16?), NotNullable=typeof(UInt16)}},
            {TypeCode.Int32,new _Type() { Nullable=typeof(Int32?), NotNullable=typeof(Int32)}},
            {TypeCode.UInt32, new _Type() { Nullable=typeof(UInt32?), NotNullable=typeof(UInt32)}},
            {TypeCode.Int64, new _Type() { Nullable=typeof(Int64?), NotNullable=typeof(Int64)}},
            {TypeCode.UInt64, new _Type() { Nullable=typeof(UInt64?), NotNullable=typeof(UInt64)}},
            {TypeCode.Single, new _Type() { Nullable=typeof(Single?), NotNullable=typeof(Single)}},
            {TypeCode.Double, new _Type() { Nullable=typeof(double?), NotNullable=typeof(double)}},
            {TypeCode.Decimal, new _Type() { Nullable=typeof(decimal?), NotNullable=typeof(decimal)}},
            {TypeCode.DateTime, new _Type() { Nullable=typeof(DateTime?), NotNullable=typeof(DateTime)}},
            {TypeCode.String, new _Type() { Nullable=typeof(String), NotNullable=typeof(String)}},
        };

        /// <summary>
        /// Pairs the type to use when a value may be null with the type to use when it may not.
        /// </summary>
        protected class _Type
        {
            public System.Type Nullable { get; set; }
            public System.Type NotNullable { get; set; }
        }

        protected class CSharpString
        {
            private string _s;
            public CSharpString(string s)
            {
                _s = s;
            }

            public override string ToString()
            {
                // Embedded double quotes are doubled and the result is wrapped in quotes, so AC"ME
                // renders as "AC""ME". A null string makes this call throw.
                var r = "\"" + _s.ToString().Replace("\"", "\"\"") + "\"";

                return r;
            }
        }
    }
}
