// Stand-in for an SAP system (see SapSystem.cs): the ABAP WHERE condition of RFC_READ_TABLE's
// OPTIONS, over one row. Comparisons (= <> < > <= >= and EQ NE LT GT LE GE), IN (...), [NOT] LIKE,
// BETWEEN, AND, OR, NOT and parentheses; values are 'quoted', numbers or sy-langu.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ERPConnect;

namespace SapStandIn
{
    public class Where
    {
        private readonly List<string> tokens;
        private readonly string language;
        private int pos;
        private IList<string> names;
        private string[] row;

        public Where(string text, string language)
        {
            this.language = language;
            tokens = Regex.Matches(text ?? string.Empty, @"'(?:[^']|'')*'|<>|<=|>=|[=<>(),]|[^\s=<>(),']+")
                .Cast<Match>().Select(m => m.Value).ToList();
        }

        public bool Matches(IList<string> names, string[] row)
        {
            if (tokens.Count == 0) return true;
            this.names = names;
            this.row = row;
            pos = 0;
            bool r = or();
            if (pos < tokens.Count) throw new ERPException("Syntax error in WHERE near " + tokens[pos] + " (OPTION_NOT_VALID)");
            return r;
        }

        string peek => pos < tokens.Count ? tokens[pos].ToUpperInvariant() : null;

        string next()
        {
            if (pos >= tokens.Count) throw new ERPException("WHERE ends too early (OPTION_NOT_VALID)");
            return tokens[pos++];
        }

        bool or()
        {
            bool r = and();
            while (peek == "OR") { pos++; r = and() | r; }
            return r;
        }

        bool and()
        {
            bool r = not();
            while (peek == "AND") { pos++; r = not() & r; }
            return r;
        }

        bool not()
        {
            if (peek == "NOT") { pos++; return !not(); }
            if (peek == "(")
            {
                pos++;
                bool r = or();
                if (next() != ")") throw new ERPException("Missing ) in WHERE (OPTION_NOT_VALID)");
                return r;
            }
            return comparison();
        }

        string value()
        {
            string t = next();
            if (t.StartsWith("'")) return t.Substring(1, t.Length - 2).Replace("''", "'");
            if (t.Equals("sy-langu", StringComparison.OrdinalIgnoreCase)) return language;
            return t;
        }

        bool comparison()
        {
            string field = next().ToUpperInvariant();
            int i = names.IndexOf(field);
            if (i < 0) throw new ERPException("Field " + field + " unknown in WHERE (OPTION_NOT_VALID)");
            string v = i < row.Length ? row[i] : string.Empty;
            string op = next().ToUpperInvariant();
            bool negate = false;
            if (op == "NOT") { negate = true; op = next().ToUpperInvariant(); }
            bool r;
            switch (op)
            {
                case "IN":
                    if (next() != "(") throw new ERPException("IN needs ( (OPTION_NOT_VALID)");
                    var list = new List<string> { value() };
                    while (peek == ",") { pos++; list.Add(value()); }
                    if (next() != ")") throw new ERPException("IN needs ) (OPTION_NOT_VALID)");
                    r = list.Any(x => Compare(v, "Equals", x, null));
                    break;
                case "LIKE": r = Compare(v, "Contains", value(), null); break;
                case "BETWEEN":
                    string low = value();
                    if (next().ToUpperInvariant() != "AND") throw new ERPException("BETWEEN needs AND (OPTION_NOT_VALID)");
                    r = Compare(v, "Between", low, value());
                    break;
                case "=": case "EQ": r = Compare(v, "Equals", value(), null); break;
                case "<>": case "NE": r = Compare(v, "NotEquals", value(), null); break;
                case "<": case "LT": r = Compare(v, "LessThan", value(), null); break;
                case ">": case "GT": r = Compare(v, "GreaterThan", value(), null); break;
                case "<=": case "LE": r = Compare(v, "LessOrEqual", value(), null); break;
                case ">=": case "GE": r = Compare(v, "GreaterOrEqual", value(), null); break;
                default: throw new ERPException("Operator " + op + " not supported (OPTION_NOT_VALID)");
            }
            return negate ? !r : r;
        }

        /// <summary>
        /// Compares as numbers when both sides are numbers, else as text (trailing blanks ignored, as
        /// ABAP does for character fields). Contains is a LIKE / CP pattern: % or * any text, _ or + one character.
        /// </summary>
        public static bool Compare(string value, string option, string low, string high)
        {
            value = (value ?? string.Empty).TrimEnd();
            low = (low ?? string.Empty).TrimEnd();
            high = (high ?? string.Empty).TrimEnd();
            Func<string, string, int> cmp = (a, b) =>
                decimal.TryParse(a, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal x)
                && decimal.TryParse(b, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal y)
                    ? x.CompareTo(y) : string.CompareOrdinal(a, b);
            switch (option)
            {
                case "Equals": return cmp(value, low) == 0;
                case "NotEquals": return cmp(value, low) != 0;
                case "LessThan": return cmp(value, low) < 0;
                case "GreaterThan": return cmp(value, low) > 0;
                case "LessOrEqual": return cmp(value, low) <= 0;
                case "GreaterOrEqual": return cmp(value, low) >= 0;
                case "Between": return cmp(value, low) >= 0 && cmp(value, high) <= 0;
                case "NotBetween": return !(cmp(value, low) >= 0 && cmp(value, high) <= 0);
                case "Contains":
                case "NotContains":
                    string pattern = "^" + string.Concat(low.Select(ch => ch == '%' || ch == '*' ? ".*" : ch == '_' || ch == '+' ? "." : Regex.Escape(ch.ToString()))) + "$";
                    return Regex.IsMatch(value, pattern) == (option == "Contains");
                default: throw new ERPException("Range option " + option + " not supported");
            }
        }
    }
}
