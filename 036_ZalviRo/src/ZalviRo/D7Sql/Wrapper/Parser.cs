using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using global::Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql.Wrapper
{
	/// <summary>
	/// Parses SQL text into the cell tree of ZalviRo.SqlCells.Wrapper. The parsing itself is
	/// handed on to the T-SQL parser of ScriptDom; what it does not model as cells is kept as
	/// text in a clSQLCellAsIs cell.
	/// </summary>
	public class Parser : IDisposable
	{
		private IList<TSqlParserToken> _tokens;

		/// <summary>
		/// The first SELECT statement of the text. A syntax error throws, naming line and column.
		/// </summary>
		public CellHolder GetFirstSelect(string sql)
		{
			var parser = new TSql150Parser(true);
			TSqlFragment script;
			IList<ParseError> errors;
			using (var reader = new StringReader(sql))
			{
				script = parser.Parse(reader, out errors);
			}
			if (errors.Count > 0)
			{
				throw new Exception(string.Join(Environment.NewLine, errors.Select(e => "SQL syntax error at line " + e.Line + ", column " + e.Column + ": " + e.Message)));
			}
			_tokens = script.ScriptTokenStream;
			SelectStatement select = ((TSqlScript)script).Batches.SelectMany(b => b.Statements).OfType<SelectStatement>().FirstOrDefault();
			if (select == null)
			{
				throw new Exception("No SELECT statement in [" + sql + "]");
			}
			return new CellHolder(Query(select.QueryExpression), true);
		}

		public void Dispose()
		{
			_tokens = null;
		}

		private static Cell Leaf(string className, string text)
		{
			return Cell.Leaf(className, text);
		}

		private static Cell Node(string className, params Cell[] subCells)
		{
			return Cell.Composite(className, subCells);
		}

		private static Cell Op(string text)
		{
			return Leaf("clSQLOperator", text);
		}

		private static Cell Absent()
		{
			return Leaf("clSQLUniqueNull", "");
		}

		private Cell AsIs(TSqlFragment fragment)
		{
			var sb = new StringBuilder();
			for (int i = fragment.FirstTokenIndex; i <= fragment.LastTokenIndex; i++)
			{
				sb.Append(_tokens[i].Text);
			}
			return Leaf("clSQLCellAsIs", sb.ToString());
		}

		private static string IdentifierText(Identifier id)
		{
			switch (id.QuoteType)
			{
				case QuoteType.DoubleQuote:
					return "\"" + id.Value.Replace("\"", "\"\"") + "\"";
				case QuoteType.SquareBracket:
					return "[" + id.Value.Replace("]", "]]") + "]";
				default:
					return id.Value;
			}
		}

		private static Cell Path(IEnumerable<Identifier> ids)
		{
			return Node("clSQLPathElementList", ids.Where(i => i != null).Select(i => Leaf("clSQLIdentifier2", IdentifierText(i))).ToArray());
		}

		/// <summary>
		/// A select statement always has six sub cells: select, from, where, group by, having and
		/// order by; an absent clause is a clSQLUniqueNull cell.
		/// </summary>
		private Cell Query(QueryExpression query)
		{
			Cell cell;
			if (query is QuerySpecification spec)
			{
				var select = Node("clSQLSelect");
				if (spec.UniqueRowFilter == UniqueRowFilter.Distinct || spec.TopRowFilter != null)
				{
					string options = spec.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT" : "";
					if (spec.TopRowFilter != null)
					{
						options = (options + " " + AsIs(spec.TopRowFilter).Text).Trim();
					}
					select.SubCells.Add(Leaf("clSQLSelectOptions", options));
				}
				select.SubCells.Add(Node("clSQLSelectList", spec.SelectElements.Select(SelectElement).ToArray()));
				cell = Node("clSQLSelectStatement",
					select,
					spec.FromClause == null ? Absent() : Node("clSQLFrom", Node("clSQLFromList", spec.FromClause.TableReferences.Select(Table).ToArray())),
					spec.WhereClause == null || spec.WhereClause.SearchCondition == null ? Absent() : Node("clSQLWhere", Condition(spec.WhereClause.SearchCondition)),
					spec.GroupByClause == null ? Absent() : Node("clSQLGroupBy", spec.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification e ? Expression(e.Expression) : AsIs(g)).ToArray()),
					spec.HavingClause == null ? Absent() : Node("clSQLHaving", Condition(spec.HavingClause.SearchCondition)),
					Absent());
			}
			else if (query is BinaryQueryExpression binary)
			{
				string op = binary.BinaryQueryExpressionType.ToString().ToUpperInvariant() + (binary.All ? " ALL " : " ");
				cell = Node("clSQLSelectExprBinaryOperatorAny", Query(binary.FirstQueryExpression), Leaf("spacetext", " "), Leaf("clSQLUnionSelect", op), Query(binary.SecondQueryExpression));
			}
			else if (query is QueryParenthesisExpression parenthesis)
			{
				cell = Node("clSQLCellInParenthesis", Query(parenthesis.QueryExpression));
			}
			else
			{
				return AsIs(query);
			}
			if (query.OrderByClause != null)
			{
				Cell orderBy = Node("clSQLOrderBy", query.OrderByClause.OrderByElements.Select(o => o.SortOrder == SortOrder.NotSpecified
					? Node("clSQLOrderElement", Expression(o.Expression))
					: Node("clSQLOrderElement", Expression(o.Expression), Op(o.SortOrder == SortOrder.Descending ? " DESC" : " ASC"))).ToArray());
				if (cell.ClassName == "clSQLSelectStatement")
				{
					cell.SubCells[5] = orderBy;
				}
				else
				{
					cell = Node("clSQLSelectStatement", cell, Absent(), Absent(), Absent(), Absent(), orderBy);
				}
			}
			return cell;
		}

		private Cell SelectElement(SelectElement element)
		{
			if (element is SelectScalarExpression scalar)
			{
				if (scalar.ColumnName == null)
				{
					return Node("clSQLSelectElement", Expression(scalar.Expression));
				}
				string alias = scalar.ColumnName.Identifier != null ? IdentifierText(scalar.ColumnName.Identifier) : scalar.ColumnName.Value;
				return Node("clSQLSelectElementWithAlias", Expression(scalar.Expression), Leaf("clSQLIdentifier2", alias));
			}
			return Node("clSQLSelectElement", AsIs(element));
		}

		private Cell Table(TableReference table)
		{
			if (table is NamedTableReference named)
			{
				Cell path = Path(named.SchemaObject.Identifiers);
				if (named.Alias == null)
				{
					return Node("clSQLTablePath", path);
				}
				return Node("clSQLTablePathWithAlias", path, Leaf("clSQLIdentifier2", IdentifierText(named.Alias)));
			}
			return AsIs(table);
		}

		private static readonly Dictionary<BooleanComparisonType, string> s_comparisons = new Dictionary<BooleanComparisonType, string>
		{
			{ BooleanComparisonType.Equals, " = " },
			{ BooleanComparisonType.NotEqualToBrackets, " <> " },
			{ BooleanComparisonType.NotEqualToExclamation, " != " },
			{ BooleanComparisonType.GreaterThan, " > " },
			{ BooleanComparisonType.LessThan, " < " },
			{ BooleanComparisonType.GreaterThanOrEqualTo, " >= " },
			{ BooleanComparisonType.LessThanOrEqualTo, " <= " },
		};

		private Cell Condition(BooleanExpression condition)
		{
			switch (condition)
			{
				case BooleanBinaryExpression binary:
					return Node("clSQLSearchCondition", Condition(binary.FirstExpression),
						Op(binary.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR "), Condition(binary.SecondExpression));
				case BooleanComparisonExpression comparison when s_comparisons.ContainsKey(comparison.ComparisonType):
					return Node("clSQLPredicatBinaryOperator", Expression(comparison.FirstExpression), Op(s_comparisons[comparison.ComparisonType]), Expression(comparison.SecondExpression));
				case BooleanParenthesisExpression parenthesis:
					return Node("clSQLCellInParenthesis", Condition(parenthesis.Expression));
				case InPredicate inPredicate:
					Cell values = inPredicate.Subquery != null
						? Query(inPredicate.Subquery.QueryExpression)
						: Node("clSQLExprList", inPredicate.Values.Select(Expression).ToArray());
					return Node("clSQLPredicatIn", Expression(inPredicate.Expression),
						inPredicate.NotDefined ? Leaf("clSQLNot", " NOT IN ") : Leaf("clSQLNotNull", " IN "),
						Node("clSQLCellInParenthesis", values));
				case BooleanTernaryExpression ternary:
					// field, NOT/NULL marker, low, high: the layout the argument extractors read
					return Node("clSQLPredicatBetween", Expression(ternary.FirstExpression),
						ternary.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? Leaf("clSQLNot", " NOT BETWEEN ") : Leaf("clSQLNotNull", " BETWEEN "),
						Expression(ternary.SecondExpression), Expression(ternary.ThirdExpression));
				case LikePredicate like:
					return Node("clSQLPredicatLike", Expression(like.FirstExpression), Op(like.NotDefined ? " NOT LIKE " : " LIKE "), Expression(like.SecondExpression));
				case BooleanIsNullExpression isNull:
					return Node("clSQLPredicatIsNull", Expression(isNull.Expression), Op(isNull.IsNot ? " IS NOT NULL" : " IS NULL"));
				case BooleanNotExpression not:
					return Node("clSQLNotCondition", Op("NOT "), Condition(not.Expression));
				default:
					return AsIs(condition);
			}
		}

		private static readonly Dictionary<BinaryExpressionType, string> s_arithmetic = new Dictionary<BinaryExpressionType, string>
		{
			{ BinaryExpressionType.Add, " + " },
			{ BinaryExpressionType.Subtract, " - " },
			{ BinaryExpressionType.Multiply, " * " },
			{ BinaryExpressionType.Divide, " / " },
			{ BinaryExpressionType.Modulo, " % " },
			{ BinaryExpressionType.BitwiseAnd, " & " },
			{ BinaryExpressionType.BitwiseOr, " | " },
			{ BinaryExpressionType.BitwiseXor, " ^ " },
		};

		private Cell Expression(ScalarExpression expression)
		{
			switch (expression)
			{
				case ColumnReferenceExpression column when column.ColumnType == ColumnType.Regular && column.MultiPartIdentifier != null:
					return Node("clSQLColumnPath", Path(column.MultiPartIdentifier.Identifiers));
				case IntegerLiteral integer:
					return Leaf("clSQLConstInteger", integer.Value);
				case NumericLiteral numeric:
					return Leaf("clSQLConstNumeric", numeric.Value);
				case RealLiteral real:
					return Leaf("clSQLConstNumeric", real.Value);
				case StringLiteral text:
					return Leaf("clSQLConstString", (text.IsNational ? "N'" : "'") + text.Value.Replace("'", "''") + "'");
				case NullLiteral _:
					return Leaf("clSQLConstNull", "NULL");
				case UnaryExpression unary:
					string sign = unary.UnaryExpressionType == UnaryExpressionType.Negative ? "-" : unary.UnaryExpressionType == UnaryExpressionType.Positive ? "+" : "~";
					return Node("clSQLExprUnaryOperator", Op(sign), Expression(unary.Expression));
				case BinaryExpression binary:
					return Node("clSQLExprBinaryOperator", Expression(binary.FirstExpression), Op(s_arithmetic[binary.BinaryExpressionType]), Expression(binary.SecondExpression));
				case ParenthesisExpression parenthesis:
					return Node("clSQLCellExprInParenthesis", Expression(parenthesis.Expression));
				case ScalarSubquery subquery:
					return Node("clSQLCellInParenthesis", Query(subquery.QueryExpression));
				case FunctionCall call when call.CallTarget == null && call.OverClause == null && call.WithinGroupClause == null:
					Cell function = Node("clSQLFunction", call.Parameters.Select(Expression).ToArray());
					function.Prefix = IdentifierText(call.FunctionName) + "(" + (call.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "");
					return function;
				default:
					return AsIs(expression);
			}
		}
	}
}
