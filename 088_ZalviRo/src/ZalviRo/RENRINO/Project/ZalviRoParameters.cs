/*
 * Encodes and decodes parameter text as a list of items separated by ';', where a backslash
 * escapes the next character, and each item holds one or more values separated by '|'. SplitList
 * and SplitValues break such text apart, the Build methods join arrays back, and the first/last
 * helpers split each item into its first value and the values after it. Splitting keeps escape
 * sequences in place, and building adds none.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace ZalviRo.RENRINO.Project
{
    public static class ZalviRoParameters
    {
        public const string Ignore = "IGNORE";
        public const string Null = "NULL";
        public const string Auto = "#AUTO#";

        const char ListSeparator = ';';
        const char EscapeChar = '\\';
        const char ValueSeparator = '|';

        /// <summary>
        /// Matches a run of characters that are neither ';' nor a backslash, or
        /// backslash-plus-next-character pairs; it can match empty text, so a search always
        /// succeeds at the start position.
        /// </summary>
        private static Regex RegexSplitList = new Regex(@"((?:[^\\;]|\\.)*)", RegexOptions.Compiled);

        /// <summary>
        /// Walks the string item by item. Example: "a;b\;c" (6 characters) yields "a", resumes at
        /// 2, then yields "b\;c" and ends at 7. Empty input yields one empty item, and null input
        /// throws.
        /// </summary>
        public static string[] SplitList(string list)
        {
            List<string> splited = new List<string>();
            int current = 0;
            do
            {
                Match match = RegexSplitList.Match(list, current);
                string splitedvalue = match.Groups[1].Captures[0].Value;
                splited.Add(splitedvalue);
                // The +1 skips the ';' that ended the item; when current then equals the length,
                // the loop runs once more, so a trailing ';' adds a final empty item.
                current = current + splitedvalue.Length+1;                
            } while (list.Length >= current);
            return splited.ToArray();
        }

        /// <summary>
        /// Splits on every '|' with no escape handling, so an empty string yields one empty value.
        /// </summary>
        public static string[] SplitValues(string values)
        {
            return values.Split(ValueSeparator);
        }

        /// <summary>
        /// Example: "a|b|c;d" gives first "a;d" and thelast "b|c;d"; an item without '|' appears
        /// unchanged in both outputs, with list order and separators kept.
        /// </summary>
        public static void GetFirstAndThelastValues(string list, out string first, out string thelast)
        {
            StringBuilder _first = new StringBuilder();

            StringBuilder _thelast = new StringBuilder();

            string[] l = SplitList(list);
            for (int a = 0; a < l.Length; a++)
            {
                string[] v = l[a].Split(ValueSeparator);
                if (v.Length == 0)
                {
                    _first.Append(l[a]);
                    _thelast.Append(l[a]);
                }
                else
                {
                    _first.Append(v[0]);
                    if (v.Length == 1)
                    {
                        _thelast.Append(v[0]);
                    }
                    else
                    {
                        for (int b = 1; b < v.Length; b++)
                        {
                            _thelast.Append(v[b]);
                            if (b < v.Length - 1)
                                _thelast.Append(ValueSeparator);
                        }
                    }
                }
                if (a < l.Length - 1)
                {
                    _first.Append(ListSeparator);
                    _thelast.Append(ListSeparator);
                }
            }
            first = _first.ToString();
            thelast = _thelast.ToString();
        }

        /// <summary>
        /// Selects what BuildList writes for each item: the whole item, its first value, or the
        /// values after the first.
        /// </summary>
        enum Columns
        {
            All,
            First,
            Thelast,
        }
        /// <summary>
        /// Joins items with ';' and returns an empty string for a null array; in Thelast mode an
        /// item with no '|' is written whole.
        /// </summary>
        private static string BuildList(string[] array, Columns columns)
        {
            StringBuilder sb = new StringBuilder();
            if (array != null)
            {
                for (int a = 0; a < array.Length; a++)
                {
                    switch (columns)
                    {
                        case Columns.All:
                            sb.Append(array[a]);
                            break;
                        case Columns.First:
                            sb.Append(array[a].Split(ValueSeparator)[0]);
                            break;
                        case Columns.Thelast:
                            string[] thelast = array[a].Split(ValueSeparator);                            
                            if (thelast.Length == 1)
                            {
                                sb.Append(array[a]);
                            }
                            else
                            {
                                for (int b = 1; b < thelast.Length; b++)
                                {
                                    sb.Append(thelast[b]);
                                    if (b < thelast.Length - 1)
                                        sb.Append(ValueSeparator);
                                }
                            }                            
                            break;
                    }                    
                    if (a < array.Length - 1)
                        sb.Append(';');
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

        /// <summary>
        /// Pairs entries by index as first|thelast and stops at the shorter array, dropping extra
        /// entries; e.g. ["a","b"] and ["x"] give "a|x".
        /// </summary>
        public static string BuildFirstAndThelastList(string[] first, string[] thelast)
        {
            StringBuilder sb = new StringBuilder();
            int min = Math.Min(first.Length, thelast.Length);
            for (int a = 0; a < min; a++)
            {
                sb.Append(first[a]);
                sb.Append('|');
                sb.Append(thelast[a]);
                if (a < min - 1)
                    sb.Append(';');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Joins values with '|', the inverse of SplitValues for values that contain no '|'.
        /// </summary>
        public static string BuildValues(string[] values)
        {
            StringBuilder sb = new StringBuilder();
            for (int a = 0; a < values.Length; a++)
            {
                sb.Append(values[a]);
                if (a < values.Length - 1)
                    sb.Append('|');
            }
            return sb.ToString();
        }
    }
}
