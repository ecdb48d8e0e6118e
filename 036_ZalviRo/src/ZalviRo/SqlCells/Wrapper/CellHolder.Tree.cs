using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalviRo.SqlCells.Wrapper
{
	/// <summary>
	/// Where the native cell stood; the cells are now the managed Cell tree below.
	/// </summary>
	internal struct clSQLCell
	{
	}

	/// <summary>
	/// One node of a parsed SQL statement: its class, its text when it is a leaf, and its sub
	/// cells otherwise. A composite writes its prefix, its sub cells joined by its separator, and
	/// its suffix.
	/// </summary>
	internal sealed class Cell
	{
		private static readonly Dictionary<string, string> s_parents = new Dictionary<string, string>
		{
			{ "clSQLCellList", "clSQLCell" },
			{ "clSQLFromList", "clSQLCellList" },
			{ "clSQLSelectList", "clSQLCellList" },
			{ "clSQLExprList", "clSQLCellList" },
			{ "clSQLPathElementList", "clSQLCellList" },
			{ "clSQLGroupBy", "clSQLCellList" },
			{ "clSQLOrderBy", "clSQLCellList" },
			{ "clSQLTablePath", "clSQLTablePathBase" },
			{ "clSQLTablePathWithAlias", "clSQLTablePath" },
			{ "clSQLSelectElementWithAlias", "clSQLSelectElement" },
			{ "clSQLConstString", "clSQLConstBase" },
			{ "clSQLConstInteger", "clSQLConstBase" },
			{ "clSQLConstNumeric", "clSQLConstBase" },
			{ "clSQLConstNull", "clSQLConstBase" },
			{ "clSQLConstTimeStamp", "clSQLConstBase" },
			{ "clSQLCellExprInParenthesis", "clSQLCellInParenthesis" },
		};

		private static readonly Dictionary<string, string[]> s_glue = new Dictionary<string, string[]>
		{
			// class: prefix, separator, suffix
			{ "clSQLSelectStatement", new[] { "", " ", "" } },
			{ "clSQLSelect", new[] { "SELECT ", " ", "" } },
			{ "clSQLFrom", new[] { "FROM ", "", "" } },
			{ "clSQLWhere", new[] { "WHERE ", "", "" } },
			{ "clSQLHaving", new[] { "HAVING ", "", "" } },
			{ "clSQLGroupBy", new[] { "GROUP BY ", ", ", "" } },
			{ "clSQLOrderBy", new[] { "ORDER BY ", ", ", "" } },
			{ "clSQLSelectList", new[] { "", ", ", "" } },
			{ "clSQLFromList", new[] { "", ", ", "" } },
			{ "clSQLExprList", new[] { "", ", ", "" } },
			{ "clSQLPathElementList", new[] { "", ".", "" } },
			{ "clSQLTablePathWithAlias", new[] { "", " ", "" } },
			{ "clSQLSelectElementWithAlias", new[] { "", " AS ", "" } },
			{ "clSQLCellInParenthesis", new[] { "(", "", ")" } },
			{ "clSQLCellExprInParenthesis", new[] { "(", "", ")" } },
			{ "clSQLFunction", new[] { "(", ", ", ")" } },
		};

		public string ClassName;
		public string Text;
		public string Prefix = "";
		public string Separator = "";
		public string Suffix = "";
		public List<Cell> SubCells;

		private Cell()
		{
		}

		public static Cell Leaf(string className, string text)
		{
			return new Cell { ClassName = className, Text = text ?? "" };
		}

		public static Cell Composite(string className, params Cell[] subCells)
		{
			var cell = new Cell { ClassName = className, SubCells = new List<Cell>(subCells) };
			if (s_glue.TryGetValue(className, out string[] glue))
			{
				cell.Prefix = glue[0];
				cell.Separator = glue[1];
				cell.Suffix = glue[2];
			}
			return cell;
		}

		public bool IsKindOf(string className)
		{
			string c = ClassName;
			while (c != null)
			{
				if (c == className)
				{
					return true;
				}
				s_parents.TryGetValue(c, out c);
			}
			return className == "clSQLCell";
		}

		public Cell Copy()
		{
			var copy = (Cell)MemberwiseClone();
			if (SubCells != null)
			{
				copy.SubCells = SubCells.Select(c => c?.Copy()).ToList();
			}
			return copy;
		}

		/// <summary>
		/// Sub cells that write nothing (ignored predicates, absent clauses) are left out with
		/// their separator; an AND/OR with one side left keeps only that side.
		/// </summary>
		public override string ToString()
		{
			if (SubCells == null)
			{
				return Text;
			}
			List<string> parts = SubCells.Select(c => c == null ? "" : c.ToString()).ToList();
			if (ClassName == "clSQLSearchCondition" && parts.Count == 3 && (parts[0].Length == 0 || parts[2].Length == 0))
			{
				return parts[0] + parts[2];
			}
			if (ClassName == "clSQLPredicatBetween" && parts.Count == 4)
			{
				return parts[0] + parts[1] + parts[2] + " AND " + parts[3];
			}
			string inner = string.Join(Separator, parts.Where(p => p.Length != 0));
			if (inner.Length == 0 && ClassName != "clSQLFunction")
			{
				return "";
			}
			return Prefix + inner + Suffix;
		}

		public string ToStringDebug(int level)
		{
			var sb = new StringBuilder();
			sb.Append(new string(' ', 2 * level)).Append(ClassName).Append(" [").Append(ToString()).Append("]").AppendLine();
			if (SubCells != null)
			{
				foreach (Cell c in SubCells)
				{
					sb.Append(c == null ? new string(' ', 2 * level + 2) + "null" + System.Environment.NewLine : c.ToStringDebug(level + 1));
				}
			}
			return sb.ToString();
		}
	}

	public partial class CellHolder
	{
		private Cell m_cell;

		public CellHolder()
		{
		}

		internal CellHolder(Cell cell, bool autoDelete)
		{
			m_cell = cell;
			m_autoDelete = autoDelete;
		}

		private static CellHolder Own(Cell cell)
		{
			return new CellHolder(cell, true);
		}

		/// <summary>
		/// An empty cell of the class, e.g. a list to fill with clSQLCellList_Add, or the
		/// clSQLIgnore cell that writes nothing.
		/// </summary>
		public static CellHolder CreateCell(string className)
		{
			return Own(className == "clSQLIgnore" ? Cell.Leaf(className, "") : Cell.Composite(className));
		}

		/// <summary>
		/// A cell that writes the text as it is.
		/// </summary>
		public static CellHolder CreateCellAsIs(string text)
		{
			return Own(Cell.Leaf("clSQLCellAsIs", text));
		}

		/// <summary>
		/// An identifier, delimiters included, e.g. "TABLE1".
		/// </summary>
		public static CellHolder CreateCellIdentifier2(string identifier)
		{
			return Own(Cell.Leaf("clSQLIdentifier2", identifier));
		}

		public bool IsNull()
		{
			return m_cell == null;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool IsKindOf(string className)
		{
			checkNullCell(this, "IsKindOf");
			return m_cell.IsKindOf(className);
		}

		public string GetClassName()
		{
			checkNullCell(this, "GetClassName");
			return m_cell.ClassName;
		}

		public string GetClassNameDebug()
		{
			return IsNull() ? "<null>" : m_cell.ClassName;
		}

		/// <summary>
		/// New holders on the same sub cells: a change to a sub cell shows in this cell, a change
		/// to the list shows once it is handed back through SetSubCells.
		/// </summary>
		public SubCellsHolder GetSubCells()
		{
			checkNullCell(this, "GetSubCells");
			var subCells = new SubCellsHolder();
			if (m_cell.SubCells != null)
			{
				subCells.AddRange(m_cell.SubCells.Select(c => new CellHolder(c, false)));
			}
			return subCells;
		}

		public void SetSubCells(SubCellsHolder subCells)
		{
			checkNullCell(this, "SetSubCells");
			// A leaf has no sub cells to set: handing back its empty list leaves it a leaf.
			if (m_cell.SubCells == null && subCells.Count == 0)
			{
				return;
			}
			m_cell.SubCells = subCells.Select(h => h?.m_cell).ToList();
		}

		public void clSQLCellList_Add(CellHolder cell)
		{
			checkNullCell(this, "clSQLCellList_Add");
			if (m_cell.SubCells == null)
			{
				m_cell.SubCells = new List<Cell>();
			}
			m_cell.SubCells.Add(cell.m_cell);
		}

		public CellHolder CreateCopy()
		{
			return IsNull() ? new CellHolder() : Own(m_cell.Copy());
		}

		public object Clone()
		{
			return CreateCopy();
		}

		public override string ToString()
		{
			return IsNull() ? "" : m_cell.ToString();
		}

		public string ToStringDebug()
		{
			return IsNull() ? "<null>" : m_cell.ToStringDebug(0);
		}

		private List<Cell> pathElements()
		{
			checkNullCell(this, "clSQLColumnPath");
			return m_cell.SubCells[0].SubCells;
		}

		/// <summary>
		/// The column's own name, the last element of the path: "x" for a."x".
		/// </summary>
		public string clSQLColumnPath_GetName()
		{
			List<Cell> elements = pathElements();
			return elements[elements.Count - 1].ToString();
		}

		/// <summary>
		/// The path before the column's name: a.b for a.b.x.
		/// </summary>
		public string clSQLColumnPath_GetPrefix()
		{
			List<Cell> elements = pathElements();
			return string.Join(".", elements.Take(elements.Count - 1).Select(c => c.ToString()));
		}

		public SubCellsHolder clSQLColumnPath_GetPrefixListCopy()
		{
			List<Cell> elements = pathElements();
			var prefix = new SubCellsHolder();
			prefix.AddRange(elements.Take(elements.Count - 1).Select(c => Own(c.Copy())));
			return prefix;
		}

		public string clSQLSelectElementWithAlias_GetAlias()
		{
			checkNullCell(this, "clSQLSelectElementWithAlias_GetAlias");
			return m_cell.SubCells[m_cell.SubCells.Count - 1].ToString();
		}

		/// <summary>
		/// The alias of the table, or its path when it has none: columns name the table by it.
		/// </summary>
		public string clSQLTablePathBase_GetAliasAsString()
		{
			checkNullCell(this, "clSQLTablePathBase_GetAliasAsString");
			return m_cell.SubCells[m_cell.SubCells.Count - 1].ToString();
		}

		public string clSQLTablePathBase_GetAsStringWithoutAlias()
		{
			checkNullCell(this, "clSQLTablePathBase_GetAsStringWithoutAlias");
			return m_cell.SubCells[0].ToString();
		}

		private void freeCellIfNeeded()
		{
			if (m_autoDelete)
			{
				m_cell = null;
			}
		}

		private static unsafe void checkNullCell(CellHolder cell, char* Where)
		{
			checkNullCell(cell, new string(Where));
		}

		private static void checkNullCell(CellHolder cell, string where)
		{
			if (cell.IsNull())
			{
				throw new NullReferenceException("null cell in " + where);
			}
		}
	}
}
