// Stand-in for the Java query engine that 087 starts through JNI (the project's
// zalviro-google-visualization-datasource-query jar over Google's visualization datasource
// library), which is not in the repository. It runs the query language's select, where and
// order by over a JSON data table ({"cols":[{"id":..,"label":..,"type":..}],"rows":[{"c":[{"v":..}]}]})
// and answers the resulting data table as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using global::Newtonsoft.Json.Linq;

namespace GoogleVisualizationQuery
{
    public class Query
    {
        internal List<string> Select;
        internal List<string> Where = new List<string>();
        internal List<KeyValuePair<string, bool>> OrderBy = new List<KeyValuePair<string, bool>>();
    }

    public static class QueryEngine
    {
        private static readonly Regex s_token = new Regex(@"\s*(`[^`]*`|'[^']*'|""[^""]*""|<=|>=|!=|<>|[(),=<>*]|[^\s(),=<>!*`'""]+)");

        private static List<string> Tokens(string text)
        {
            var tokens = new List<string>();
            int at = 0;
            text = text ?? "";
            while (at < text.Length && text.Substring(at).Trim().Length > 0)
            {
                Match m = s_token.Match(text, at);
                if (!m.Success || m.Index != at) throw new FormatException("Invalid query near [" + text.Substring(at) + "]");
                tokens.Add(m.Groups[1].Value);
                at = m.Index + m.Length;
            }
            return tokens;
        }

        private static string Column(string token)
        {
            return token.StartsWith("`") ? token.Substring(1, token.Length - 2) : token;
        }

        public static Query Parse(string tq)
        {
            var query = new Query();
            List<string> tokens = Tokens(tq);
            int i = 0;
            bool Is(string word) => i < tokens.Count && string.Equals(tokens[i], word, StringComparison.OrdinalIgnoreCase);
            while (i < tokens.Count)
            {
                if (Is("select"))
                {
                    i++;
                    query.Select = new List<string>();
                    if (Is("*")) { i++; query.Select = null; continue; }
                    do { if (Is(",")) i++; query.Select.Add(Column(tokens[i++])); } while (Is(","));
                }
                else if (Is("where"))
                {
                    i++;
                    while (i < tokens.Count && !Is("order") && !Is("select")) query.Where.Add(tokens[i++]);
                }
                else if (Is("order") && i + 1 < tokens.Count && string.Equals(tokens[i + 1], "by", StringComparison.OrdinalIgnoreCase))
                {
                    i += 2;
                    do
                    {
                        if (Is(",")) i++;
                        string column = Column(tokens[i++]);
                        bool descending = Is("desc");
                        if (Is("desc") || Is("asc")) i++;
                        query.OrderBy.Add(new KeyValuePair<string, bool>(column, descending));
                    } while (Is(","));
                }
                else
                {
                    throw new FormatException("Unsupported query clause [" + tokens[i] + "]");
                }
            }
            return query;
        }

        public static string Execute(string json, Query query)
        {
            JObject table = JObject.Parse(json);
            var cols = (JArray)table["cols"] ?? new JArray();
            var ids = cols.Select(c => (string)c["id"]).ToList();
            int Index(string id)
            {
                int index = ids.IndexOf(id);
                if (index < 0) throw new ArgumentException("Column [" + id + "] does not exist in the table");
                return index;
            }
            var rows = ((JArray)table["rows"] ?? new JArray()).Cast<JObject>().ToList();
            JToken Value(JObject row, int index)
            {
                var cells = (JArray)row["c"];
                return index < cells.Count && cells[index] is JObject cell ? cell["v"] : null;
            }
            if (query.Where.Count > 0)
            {
                rows = rows.Where(r => { int at = 0; bool ok = Or(query.Where, ref at, t => Value(r, Index(t))); return ok; }).ToList();
            }
            foreach (var order in Enumerable.Reverse(query.OrderBy))
            {
                int index = Index(order.Key);
                rows = (order.Value ? rows.OrderByDescending(r => Value(r, index), Comparer.Instance) : rows.OrderBy(r => Value(r, index), Comparer.Instance)).ToList();
            }
            var selected = query.Select == null ? Enumerable.Range(0, ids.Count).ToList() : query.Select.Select(Index).ToList();
            var result = new JObject
            {
                ["cols"] = new JArray(selected.Select(i => cols[i].DeepClone())),
                ["rows"] = new JArray(rows.Select(r => new JObject { ["c"] = new JArray(selected.Select(i => ((JArray)r["c"]).Count > i ? r["c"][i].DeepClone() : JValue.CreateNull())) }))
            };
            return result.ToString(global::Newtonsoft.Json.Formatting.None);
        }

        private static bool Or(List<string> t, ref int at, Func<string, JToken> value)
        {
            bool result = And(t, ref at, value);
            while (at < t.Count && t[at].Equals("or", StringComparison.OrdinalIgnoreCase)) { at++; result |= And(t, ref at, value); }
            return result;
        }

        private static bool And(List<string> t, ref int at, Func<string, JToken> value)
        {
            bool result = Not(t, ref at, value);
            while (at < t.Count && t[at].Equals("and", StringComparison.OrdinalIgnoreCase)) { at++; result &= Not(t, ref at, value); }
            return result;
        }

        private static bool Not(List<string> t, ref int at, Func<string, JToken> value)
        {
            if (t[at].Equals("not", StringComparison.OrdinalIgnoreCase)) { at++; return !Not(t, ref at, value); }
            if (t[at] == "(") { at++; bool inner = Or(t, ref at, value); at++; return inner; }
            JToken left = value(Column(t[at++]));
            if (t[at].Equals("is", StringComparison.OrdinalIgnoreCase))
            {
                bool not = t[at + 1].Equals("not", StringComparison.OrdinalIgnoreCase);
                at += not ? 3 : 2;
                bool isNull = left == null || left.Type == JTokenType.Null;
                return not ? !isNull : isNull;
            }
            string op = t[at++];
            string literal = t[at++];
            JToken right = literal.StartsWith("'") || literal.StartsWith("\"") ? new JValue(literal.Substring(1, literal.Length - 2))
                : double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? new JValue(d)
                : bool.TryParse(literal, out bool b) ? new JValue(b) : value(Column(literal));
            int c = Comparer.Instance.Compare(left, right);
            switch (op)
            {
                case "=": return c == 0;
                case "!=": case "<>": return c != 0;
                case "<": return c < 0;
                case "<=": return c <= 0;
                case ">": return c > 0;
                case ">=": return c >= 0;
                default: throw new FormatException("Unsupported operator [" + op + "]");
            }
        }

        private class Comparer : IComparer<JToken>
        {
            public static readonly Comparer Instance = new Comparer();

            public int Compare(JToken x, JToken y)
            {
                bool xNull = x == null || x.Type == JTokenType.Null, yNull = y == null || y.Type == JTokenType.Null;
                if (xNull || yNull) return xNull.CompareTo(yNull) * -1;
                if ((x.Type == JTokenType.Integer || x.Type == JTokenType.Float) && (y.Type == JTokenType.Integer || y.Type == JTokenType.Float))
                    return ((double)x).CompareTo((double)y);
                if (x.Type == JTokenType.Boolean && y.Type == JTokenType.Boolean) return ((bool)x).CompareTo((bool)y);
                return string.CompareOrdinal(x.ToString(), y.ToString());
            }
        }
    }
}
