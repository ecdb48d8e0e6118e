/*
 * Shared constants and helpers for a delimited string format. A list is items joined by ';', and
 * each item may hold values joined by '|'. SplitList takes a list apart while honouring backslash
 * escapes. The Build methods join arrays back, keeping every value, only the first value, or all
 * values after the first. GetFirstAndThelastValues applies that first/rest split to a whole list
 * string.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace QUANELIA
{
	public static class DVConst
	{

		public const string Ignore = "IGNORE";
		public const string Null = "NULL";
		public const string Auto = "#AUTO#";

		public const char ValuePathSeparator = ';'; // separator bw different bindpath
		public const char JSMsgSeparator = '|'; // expected to find on client side
		const char ListSeparator = ';';
		const char EscapeChar = '\\';
		const char ValueSeparator = '|';

		public const string DoURLDisplay = "URLDisplay";
		public const string DoURLWebQuery = "URLWebQuery";
		public const string DoURLGDataTable = "URLGDataTable";
		public const string DoURLQlikView = "URLQlikView";
		public const string DoURLAtomFeed = "URLAtomFeed";
		public const string DoXMLQuery = "XMLQuery";

		/// <summary>
		/// Matches a run of characters that are neither backslash nor ';', or a backslash followed
		/// by any character, so \; stays inside an item; escapes are kept, not removed.
		/// </summary>
		static Regex RegexSplitList = new Regex(@"((?:[^" + EscapeChar + EscapeChar + ListSeparator + @"]|\\.)*)", RegexOptions.Compiled);

		enum Columns
		{
			All, First, Thelast
		}

		public static string[] SplitList(string list)
		{
			System.Collections.Generic.List<string> l = new System.Collections.Generic.List<string>();
			int start = 0;
			do
			{
				// Each match starts at start and may be empty, and adding the match length plus
				// one steps over the ';'. E.g. a;b; gives a, b and a final empty item.
				Match m = RegexSplitList.Match(list, start);
				string s = m.Groups[1].Captures[0].Value;
				l.Add(s);
				start += s.Length + 1;
			} while (list.Length >= start);
			return l.ToArray();
		}

		public static string[] SplitValues(string values)
		{
			return values.Split(ValueSeparator);
		}

		public static void GetFirstAndThelastValues(string list, out string first, out string thelast)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sl = new StringBuilder();

			string[] l = SplitList(list);
			for (int i = 0; i < l.Length; i++)
			{
				// For each item, the first value goes to first and the remaining values, rejoined
				// with '|', go to thelast; a single-value item goes to both. E.g. a|1|2;b gives
				// first a;b and thelast 1|2;b.
				string[] s = l[i].Split(ValueSeparator);
				if (s.Length == 0)
				{
					sb.Append(s[0]);
					sl.Append(s[0]);
				}
				else
				{
					sb.Append(s[0]);
					if (s.Length == 1)
					{
						sl.Append(s[0]);
					}
					else
					{
						for (int j = 1; j < s.Length; j++)
						{
							sl.Append(s[j]);
							if (j < s.Length - 1) { sl.Append(ValueSeparator); }
						}
					}
				}
				if (i < l.Length - 1) { sb.Append(ListSeparator); sl.Append(ListSeparator); }
			}
			first = sb.ToString();
			thelast = sl.ToString();
		}

		/// <summary>
		/// Items are joined with ';' without escaping, and a null array gives an empty string.
		/// </summary>
		private static string BuildList(string[] array, Columns columns)
		{
			StringBuilder sb = new StringBuilder();
			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					switch (columns)
					{
						case Columns.All:
							sb.Append(array[i]);
							break;
						case Columns.First:
							sb.Append(array[i].Split(ValueSeparator)[0]);
							break;
						case Columns.Thelast:
							string[] values = array[i].Split(ValueSeparator);
							if (values.Length == 1)
							{
								sb.Append(values[0]);
							}
							else
							{
								for (int j = 1; j < values.Length; j++)
								{
									sb.Append(values[j]);
									if (j < values.Length - 1) { sb.Append(ValueSeparator); }
								}
							}
							break;
					}
					if (i < array.Length - 1) { sb.Append(ListSeparator); }
				}
			}
			return sb.ToString();
		}
		
		public static string BuildList(string[] array)
		{
			return BuildList(array, Columns.All);
		}

		public static string BuildFirstColumnList(string[] array)
		{
			return BuildList(array, Columns.First);
		}

		public static string BuildThelastColumnsList(string[] array)
		{
			return BuildList(array, Columns.Thelast);
		}

		public static string BuildFirstAndThelastList(string[] first, string[] thelast)
		{
			StringBuilder sb = new StringBuilder();
			// Pairs items by index and stops at the shorter array, e.g. [a,b] and [1] give a|1.
			int count = Math.Min(first.Length, thelast.Length);
			for (int i = 0; i < count; i++)
			{
				sb.Append(first[i]);
				sb.Append(ValueSeparator);
				sb.Append(thelast[i]);
				if (i < count-1) { sb.Append(ListSeparator); }
			}
			return sb.ToString();
		}

		public static string BuildValues(string[] values)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				sb.Append(values[i]);
				if (i < values.Length - 1) { sb.Append(ValueSeparator); }
			}
            return sb.ToString();
		}
	}
}
