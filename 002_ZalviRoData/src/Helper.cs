/*
 * Static helpers that quote and split identifier paths, quote string literals, prune constraints
 * and empty tables from a DataSet, and turn objects into DataTable columns and rows. AddDelimiter
 * wraps a name in a delimiter pair and doubles any embedded delimiter, and RemoveDelimiter
 * reverses this. The path routines split a path into components with a regular expression that
 * keeps delimited components whole, then wrap or unwrap each component and rejoin them through
 * BuildPath. UpdateColumnsFromObject defines a table's columns and UpdateRowsFromObject fills rows
 * by column position, so both must be called with the same type and id settings. The nested
 * __TO_REMOVE class walks object graphs recursively into header and value lists, adding one column
 * for each new header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Data.Common;
using System.Data.SqlClient;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Collections;
using System.Text.RegularExpressions;

namespace ZalviRo.Data
{
    /// <summary>
    /// Identifier overloads default to a double-quote delimiter and a dot separator. The
    /// parameterless forms are extension methods on string or string[], so calls such as
    /// name.AddDelimiter() and path.SplitPath() resolve here.
    /// </summary>
    public static class Helper
    {

        /// <summary>
        /// True for a null reference and for DBNull.Value, the two forms a missing value takes
        /// between object code and ADO.NET rows.
        /// </summary>
        public static bool IsNullOrDBNull(object data)
        {
            if (data == null)
            {
                return true;
            }
            return Convert.IsDBNull(data);
        }



        /// <summary>
        /// Turns a null reference into DBNull.Value, the marker a DataRow uses for a missing value.
        /// Other values come back as given unless the unwrapping flag applies.
        /// </summary>
        public static object DBNullIfNull(object v, bool takeUnderlyingValueOfNullable=false)
        {
            if ( v == null)
            {
                return DBNull.Value;
            }

            if (takeUnderlyingValueOfNullable && (v is Nullable))
            {
                return (v.GetType()).GetProperty("Value",System.Reflection. BindingFlags.Public).GetValue(v);
            }

            return v;
        }

        //
        //
        // delimiter handling for identifiers
        //
        //

        public static string AddDelimiter(this string identifier)
        {
            return AddDelimiter(identifier, new char[] { '"' });
        }

        /// <summary>
        /// Wraps the identifier between an opening and a closing delimiter after doubling the
        /// embedded delimiter, so SplitPath and RemoveDelimiter can recover it. With '"', my"col
        /// becomes "my""col". With '[' and ']', a]b becomes [a]]b]. Only the first two entries of
        /// delimiters are read.
        /// </summary>
        public static string AddDelimiter(string identifier, char[] delimiters)
        {
            string identifier2 = identifier;

            // An empty delimiter array returns the identifier unchanged instead of throwing,
            // unlike the array-based RemoveDelimiter overloads.
            if (delimiters.Count() == 0)
            {
                return identifier2;
            }

            // A single delimiter serves as both the opening and the closing character.
            string delim1 = delimiters[0].ToString();
            string delim2 = delim1;
            if (delimiters.Count() > 1)
            {
                delim2 = delimiters[1].ToString();
            }

            // escape if any delim in identifier
            if (delimiters.Count() == 2 && delim1 != delim2)
            {
                // With a distinct pair, only the closing delimiter is doubled. The opening
                // character may appear freely inside, because only the closing one can end a
                // delimited run.
                identifier2 = identifier2.Replace(delim2, delim2 + delim2);
            }
            else
            {
                // A single delimiter, two equal ones, or more than two entries all reach this
                // branch and double the opening character.
                identifier2 = identifier2.Replace(delim1, delim1 + delim1);
            }

            // delimit
            identifier2 = delim1 + identifier2 + delim2;

            return identifier2;
        }

        public static string AddDelimiter(this string identifier, char delimiter)
        {
            return AddDelimiter(identifier, new char[] { delimiter });
        }

        public static string RemoveDelimiter(this string identifier)
        {
            return RemoveDelimiter(identifier, new char[] { '"' });
        }

        public static string RemoveDelimiter(string identifier, char delimiter)
        {
            return RemoveDelimiter(identifier, new char[] { delimiter });
        }

        /// <summary>
        /// Reverse of AddDelimiter. It trims whitespace, requires the opening delimiter first and
        /// the closing one last, collapses doubled delimiters and drops the outer pair. Anything
        /// not wrapped in the expected pair comes back trimmed but otherwise unchanged.
        /// </summary>
        public static string RemoveDelimiter(string identifier, char[] delimiters)
        {
            string s2 = identifier.Trim();

            // Fewer than two characters cannot hold both delimiters. A null identifier throws at
            // Trim before this test.
            if (s2.Length < 2)
            {
                return s2;
            }

            if (delimiters.Count() == 0)
            {
                return s2;
            }

            string delim1 = delimiters[0].ToString();
            string delim2 = delim1;
            if (delimiters.Count() > 1)
            {
                delim2 = delimiters[1].ToString();
            }

            if (s2[0].ToString() != delim1 || s2[s2.Length - 1].ToString() != delim2)
            {
                return s2;
            }

            // Exactly the two delimiters, such as "", is an empty identifier.
            if (s2.Length == 2)
            {
                return string.Empty;
            }
            
            // unescape
            if (delimiters.Count() == 2 && delim1 != delim2)
            {
                // Doubled delimiters are collapsed before the outer pair is cut off. In "a""b" the
                // inner pair becomes one quote, giving "a"b", and the substring step then yields
                // a"b.
                s2 = s2.Replace(delim2 + delim2, delim2);
            }
            else
            {
                s2 = s2.Replace(delim1 + delim1, delim1);
            }

            // remove brackets
            s2 = s2.Substring(1, s2.Length - 2);


            
            return s2;
        }

        /// <summary>
        /// Applies RemoveDelimiter to each component and returns a new array, leaving the input
        /// array as it is. Unlike the single-string overload, an empty delimiter array throws
        /// ArgumentException. Components that lack the delimiter pair come back trimmed.
        /// </summary>
        public static string[] RemoveDelimiter(string[] components, char[] delimiters)
        {
            if (delimiters.Count() == 0)
            {
                throw new ArgumentException("delimiters[] cannot be empty");
            }

            string[] components2 = new string[components.Length];

            for (int i = 0; i < components.Length; i++)
            {
 
                string component = components[i];

                components2[i] = RemoveDelimiter(component, delimiters);
            }

            return components2;
        }
        // Removes the delimiter from all components
        public static string[] RemoveDelimiter(this string[] components)
        {
            return RemoveDelimiter(components, '"');
        }


        // Removes the delimiter from all components
        public static string[] RemoveDelimiter(string[] components, char delimiter)
        {
            return RemoveDelimiter(components, new char[] { delimiter });
        }



        /// <summary>
        /// Per-component form of RemoveDelimiterIfNeeded. Each entry is unwrapped only when
        /// IsDelimited accepts it, and the results go into a new array of the same length. An empty
        /// delimiter array throws.
        /// </summary>
        public static string[] RemoveDelimiterIfNeeded(string[] components, char[] delimiters)
        {
            if (delimiters.Count() == 0)
            {
                throw new ArgumentException("delimiters[] cannot be empty");
            }

            string[] components2 = new string[components.Length];

            for (int i = 0; i < components.Length; i++)
            {

                string component = components[i];

                components2[i] = RemoveDelimiterIfNeeded(component, delimiters);
            }

            return components2;
        }
        /// <summary>
        /// Extension form that uses the double quote.
        /// </summary>
        public static string[] RemoveDelimiterIfNeeded(this string[] components)
        {
            return RemoveDelimiterIfNeeded(components, '"');
        }


        // Removes the delimiter from all components
        public static string[] RemoveDelimiterIfNeeded(string[] components, char delimiter)
        {
            return RemoveDelimiterIfNeeded(components, new char[] { delimiter });
        }


        public static bool IsDelimited(string identifier, char delimiter)
        {
            return IsDelimited(identifier, new char[] { delimiter });
        }
        /// <summary>
        /// Decides whether RemoveDelimiterIfNeeded and the path routines treat a component as
        /// delimited. Only the first character is compared, and only with the opening delimiter.
        /// The closing character is not checked, so "abc counts as delimited, and RemoveDelimiter
        /// then returns it trimmed because its end does not match.
        /// </summary>
        public static bool IsDelimited(string identifier, char[] delimiters)
        {
            if (delimiters.Count() == 0)
            {
                throw new ArgumentException("delimiters[] cannot be empty");
            }

            // The length test runs on the string before TrimStart, which trims whitespace when
            // given an empty character array. A null identifier throws here.
            if (identifier.Length < 2)
            {
                return false;
            }

            // remove white spaces at the beginning
            identifier = identifier.TrimStart(new char[] { });

            // first char is not the delimiter
            if (identifier[0] != delimiters[0])
            {
                return false;
            }

            return true;

        }

        public static string RemoveDelimiterIfNeeded(this string identifier, char delimiter)
        {
            return RemoveDelimiterIfNeeded(identifier, new char[] { delimiter });
        }

        /// <summary>
        /// Unwraps only identifiers that IsDelimited accepts. A plain name passes through
        /// untrimmed, while "a b" becomes a b. An empty delimiter array returns the input
        /// unchanged.
        /// </summary>
        public static string RemoveDelimiterIfNeeded(string identifier, char[] delimiters)
        {
            if (delimiters.Count() == 0)
            {
                return identifier;
            }

            if (!IsDelimited(identifier, delimiters))
            {
                return identifier;
            }

            return RemoveDelimiter(identifier, delimiters);
        }


        //
        //
        // path handling for identifiers
        //
        //


        private static string[] getPathComponents(string path, Regex regex)
        {
            // Shared tail of the regex-based SplitPath branches. The pattern's first group repeats
            // once per component, and its captures are copied out in order. Whitespace is trimmed
            // from the whole path, not from each component.
            path = path.Trim();

            // handle the empty path case
            if ("" == path)
            {
                // An empty or all-blank path yields one empty component rather than an empty
                // array, so a caller that joins the result gets back an empty string.
                return new string[] { "" };
            }

            Match match = regex.Match(path);


            if (match != null && match.Groups != null && match.Groups.Count > 1)
            {
                // Group 1 sits inside the repeated outer group, so Captures holds every repetition
                // rather than just the last one that Group.Value would give. Those captures are
                // the components.
                Group group = match.Groups[1];

                if (group.Captures != null)
                {
                    string[] components = new string[group.Captures.Count];
                    for (int i = 0; i < group.Captures.Count; i++)
                    {
                        components[i] = group.Captures[i].Value;
                    }

                    return components;
                }
            }

            throw new Exception("no match");
        }


        // what is not delimited or separated by the separator is a path component, this returns the path as components
        public static string[] SplitPath(this string path)
        {
            // Default form with a dot separator and a double-quote delimiter. For example,
            // dbo."my.table" splits into dbo and "my.table". Delimiters stay on the components, so
            // callers unwrap them separately.
            return SplitPath(path, '.', '"');
        }

        public static string[] SplitPath(string path, char separator, char[] delimiters, bool acceptAdjoinedSeparators)
        {
            return SplitPath(path, new char[] { separator }, delimiters, acceptAdjoinedSeparators);
        }
        public static string[] SplitPath(string path, char separator, char delimiter, bool acceptAdjoinedSeparators)
        {
            return SplitPath(path, new char[] { separator }, new char[] { delimiter }, acceptAdjoinedSeparators);
        }

        public static string[] SplitPath(string path, char separator, char[] delimiters)
        {
            return SplitPath(path, new char[] { separator }, delimiters);
        }

        public static string[] SplitPath(this string path, char separator, char delimiter)
        {
            return SplitPath(path, new char[] { separator }, new char[] { delimiter });
        }

        public static string[] SplitPath(string path, char[] separators, char[] delimiters)
        {
            return SplitPath(path, separators, delimiters, false);
        }

        /// <summary>
        /// Dispatches on the number of delimiters. None uses String.Split. One builds a regex in
        /// which a component is either delimited, with doubled delimiters allowed inside, or a run
        /// of characters that are neither separators nor the delimiter. Two builds the same with
        /// separate opening and closing characters. acceptAdjoinedSeparators is used only in the
        /// one-delimiter case.
        /// </summary>
        public static string[] SplitPath(string path, char[] separators, char[] delimiters, bool acceptAdjoinedSeparators)
        {
            int delimitersCount = delimiters.Count();
            switch (delimitersCount)
            {
                // Without delimiters, a separator inside a name splits it, and consecutive
                // separators produce empty components, as String.Split does.
                case 0:
                    // no delimiter, let .NET do the work for us:
                    return path.Split(separators);

                case 1: 
                {
                    // Placeholders: {0} is the escaped delimiter, {1} the escaped separators
                    // placed inside character classes, and {2} the optional adjoined-separator
                    // alternative. Each component may be followed by one separator. The pattern is
                    // anchored only at the start.
                    string regEx = "^(?:((?:[{0}](?:[^{0}]+|(?:{0}{0})+)+[{0}])|(?:[^{1}{0}]+){2}|{0}{0})[{1}]?)+";
                    // When enabled, this alternative lets a run of separators be captured as a
                    // component of its own. AddDelimitersOnPath recognizes such a component by its
                    // leading separator and copies it as is.
                    string regExSepAdjoined = @"|(:?[{0}]+)";

                    // Each character gets a backslash prefix so that regex metacharacters such as
                    // '.', '[' or ']' match literally, inside and outside character classes.
                    string delim = @"\" + delimiters[0].ToString();

                    string seps = "";
                    foreach (char c in separators)
                    {
                        seps += @"\" + c;
                    }

                    string sepsAdjoined = "";

                    if (acceptAdjoinedSeparators)
                    {
                        sepsAdjoined = string.Format(regExSepAdjoined, seps);
                    }

                    // A new Regex is constructed on every call; nothing is cached between calls.
                    Regex r = new Regex(string.Format(regEx, delim, seps, sepsAdjoined));


                    return getPathComponents(path, r); 
                }
                case 2:
                {
                        // Two-delimiter pattern, with {0} the opening character, {2} the closing
                        // one and {1} the separators. A delimited component runs from the opening
                        // character to a closing one, with doubled closing characters allowed
                        // inside, so [dbo].[a]]b] splits into [dbo] and [a]]b].
                        string regEx2 = "^(?:((?:[{0}](?:[^{2}]+|{2}{2}+)+[{2}])|(?:[^{1}{0}{2}]+))[{1}]?)+";



                        string delim1 = @"\" + delimiters[0].ToString();
                        string delim2 = @"\" + delimiters[1].ToString();

                        string seps = "";
                        foreach (char c in separators)
                        {
                            seps += @"\" + c;
                        }

                        Regex r2 = new Regex(string.Format(regEx2, delim1, seps, delim2));

                        return getPathComponents(path, r2);
                    }

                default:
                    // Three or more delimiters are rejected.
                    throw new ArgumentException("unsupported number of delimiters");

 
            }



   

        }

        public static string[] AddDelimitersOnPath(this string[] components)
        {
            return AddDelimitersOnPath(components, '"');
        }
        public static string[] AddDelimitersOnPath(string[] components, char delimiter)
        {
            return AddDelimitersOnPath(components, new char[] { delimiter });
        }

        /// <summary>
        /// Wraps every component, including ones that are already delimited, so "a" becomes
        /// """a""". The string-path overloads below instead skip components that IsDelimited
        /// accepts. The parameterless extension uses the double quote.
        /// </summary>
        public static string[] AddDelimitersOnPath(string[] components, char[] delimiters)
        {
            string[] components2 = new string[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                components2[i] = AddDelimiter(components[i], delimiters);

            }

            return components2;
        }


        /// <summary>
        /// Uses the dot separator and the double quote, so dbo.orders becomes "dbo"."orders".
        /// </summary>
        public static string AddDelimitersOnPath(string path)
        {
            return AddDelimitersOnPath(path, '.', '"');
        }

        public static string AddDelimitersOnPath(string path, char separator, char delimiter)
        {
            return AddDelimitersOnPath(path, new char[] { separator }, new char[] { delimiter });
        }
        public static string AddDelimitersOnPath(string path, char separator, char delimiter, bool acceptAdjoinedSeparators)
        {
            return AddDelimitersOnPath(path, new char[] { separator }, new char[] { delimiter }, acceptAdjoinedSeparators);
        }
        public static string AddDelimitersOnPath(string path, char separator, char[] delimiters)
        {
            return AddDelimitersOnPath(path, new char[] { separator }, delimiters);
        }
        public static string AddDelimitersOnPath(string path, char[] separators, char[] delimiters)
        {
            return AddDelimitersOnPath(path, separators, delimiters, false);
        }
        /// <summary>
        /// Splits the path, delimits each component that is not already delimited, and rejoins the
        /// parts. Components are rejoined with the first separator only, so with separators '.' and
        /// ':' the path a:b comes back as "a"."b".
        /// </summary>
        public static string AddDelimitersOnPath(string path, char[] separators, char[] delimiters, bool acceptAdjoinedSeparators)
        {
            string[] pathComponents = SplitPath(path, separators, delimiters, acceptAdjoinedSeparators);

            string path2 = "";
            foreach (string pathComponent in pathComponents)
            {
                string pathComponent2 = null;

                // A separator run captured as its own component, which happens only with
                // acceptAdjoinedSeparators, is copied without delimiting.
                if (acceptAdjoinedSeparators)
                {
                    foreach (char sep in separators)
                    {
                        if (pathComponent.StartsWith(sep.ToString()))
                        {
                            pathComponent2 = pathComponent;
                            break;
                        }

                    }

                }

                if (pathComponent2 == null)
                {
                     if (!IsDelimited(pathComponent, delimiters))
                     {
                         // we only delimit non delimited stuff
                         pathComponent2 = AddDelimiter(pathComponent, delimiters);
                     }
                     else
                     {
                         pathComponent2 = pathComponent;
                     }
                }

                // BuildPath adds no separator after a component that already ends with one.
                path2 = BuildPath(path2, pathComponent2, separators[0]);
            }

            return path2;

        }


        public static string RemoveDelimitersFromPath(string path)
        {
            return RemoveDelimitersFromPath(path, '.', '"');
        }
        public static string RemoveDelimitersFromPath(string path, char separator, char delimiter)
        {
            return RemoveDelimitersFromPath(path, new char[] { separator }, new char[] { delimiter });
        }

        public static string RemoveDelimitersFromPath(string path, char separator, char[] delimiters)
        {
            return RemoveDelimitersFromPath(path, new char[] { separator }, delimiters);
        }

        /// <summary>
        /// Counterpart of AddDelimitersOnPath. Each delimited component is unwrapped and the parts
        /// are joined with the first separator. For example, "dbo"."a.b" becomes dbo.a.b, which no
        /// longer splits back into the same two components.
        /// </summary>
        public static string RemoveDelimitersFromPath(string path, char[] separators, char[] delimiters)
        {
            // Adjoined separators are not accepted on this path.
            string[] pathComponents = SplitPath(path, separators, delimiters);
            



            string path2 = "";
            foreach (string pathComponent in pathComponents)
            {
                string pathComponent2;
                if (IsDelimited(pathComponent, delimiters))
                {
                    pathComponent2 = RemoveDelimiter(pathComponent, delimiters);
                }
                else
                {
                    pathComponent2 = pathComponent;
                }

                path2 = BuildPath(path2, pathComponent2, separators[0]);
            }

            return path2;
        }

        /// <summary>
        /// Joins two path parts with one separator. A null or empty first part returns the second
        /// part as is. If the first part already ends with the separator, no second one is added
        /// unless dontCheckIdentifier1 is true: ("a.", "b") gives a.b, or a..b with the flag set.
        /// </summary>
        public static string BuildPath(string identifier1, string identifier2, char separator, bool dontCheckIdentifier1)
        {
            string path = identifier1;
            if (path == null)
            {
                return identifier2;
            }
            if ("" == path)
            {
                return identifier2;
            }
            if (dontCheckIdentifier1 == false && path.EndsWith(new string(separator, 1)))
            {

            }
            else
            {
                path += separator.ToString();
            }
            path += identifier2;


            return path;
        }


        //
        // build path from array of identifiers
        public static string BuildPath(bool addDelimiters, string[] identifiers, int startIndex, int endIndex, char separator)
        {
            // Joins identifiers[startIndex] through identifiers[endIndex] inclusive. endIndex is
            // clamped to the array, and the whole-array overloads rely on this when they pass
            // identifiers.Length. With addDelimiters, every identifier is wrapped first, including
            // already delimited ones. Example: ["a","b","c"] with start 1 and end 5 gives b.c.
            if (addDelimiters)
            {
                identifiers = AddDelimitersOnPath(identifiers);
            }

            // A start at or past the end of the array yields an empty string.
            if (startIndex >= identifiers.Length)
            {
                return string.Empty;
            }
            
            // first identifier
            string path = identifiers[startIndex];

            // Each step goes through the two-part BuildPath, so a component that ends in the
            // separator is not followed by a second one.
            for (int i = startIndex + 1; i <= endIndex && i < identifiers.Length; i++)
            {
                path = BuildPath(path, identifiers[i], separator);
            }

            return path;
        }

        public static string BuildPath(bool addDelimiters, string[] identifiers, int startIndex, int endIndex)
        {
            return BuildPath(addDelimiters, identifiers, startIndex, endIndex, '.');
        }
        public static string BuildPath(bool addDelimiters, string[] identifiers)
        {
            return BuildPath(addDelimiters, identifiers, 0, identifiers.Length, '.');
        }
        public static string BuildPath(this string[] identifiers, int startIndex, int endIndex, char separator)
        {
            return BuildPath(false, identifiers, startIndex, endIndex, separator);
        }
        public static string BuildPath(this string[] identifiers, int startIndex, int endIndex)
        {
            return BuildPath(false, identifiers, startIndex, endIndex, '.');
        }
        public static string BuildPath(string[] identifiers)
        {
            return BuildPath(false, identifiers, 0, identifiers.Length, '.');
        }

        public static string BuildPath(string identifier1, string identifier2, char separator)
        {
            return BuildPath(identifier1, identifier2, separator, false);
        }
        public static string BuildPath(string identifier1, string identifier2)
        {
            return BuildPath(identifier1, identifier2, '.', false);
        }

        /// <summary>
        /// Unlike the other joins, the separator placed before component i is separators[i], so
        /// separators is indexed in step with components and separators[startIndex] is never read.
        /// For example, a, b and c with separator entries 1 and 2 set to '.' and ':' give a.b:c. A
        /// negative count takes every component from startIndex on, and the end is clamped to the
        /// array.
        /// </summary>
        public static string BuildPath(string[] components, char[] separators, int startIndex = 0, int count = -1)
        {
            if (count < 0)
            {
                count = components.Length - startIndex;
            }

            int endIndex = Math.Min(components.Length, startIndex + count);

            StringBuilder sb = new StringBuilder();

            for (int i = startIndex; i < endIndex; i++)
            {
                if (i > startIndex)
                {
                    sb.Append(separators[i]);
                }

                sb.Append(components[i]);
            }


            return sb.ToString();

        }

        //
        //
        // end of path handling for identifiers
        //
        //



        private static void getDelims( string delim, out string delim1, out string delim2)
        {
            // inits common delims
            delim1 = delim[0].ToString();
            // Only the first character of delim is used, for both the opening and the closing
            // quote. An empty delim throws IndexOutOfRangeException when its first character is
            // read.
            delim2 = delim1;
        }

        //
        //
        // Quote strings in string format
        //
        public static string QuoteString(string s, string delim)
        {
            // Builds a SQL-style string literal: embedded quote characters are doubled and the
            // result is wrapped, so it's becomes 'it''s' with the default single quote.
            string delim1;
            string delim2;
            getDelims(delim, out delim1, out delim2);

            // First, double singe quotes to escape existing quotes.
            s = s.Replace(delim1, delim1 + delim1);

            // Enclose value in quotes.
            return delim1 + s + delim2;
        }
        public static string QuoteString(string s)
        {

            return QuoteString(s, "'");
        }

        //
        // unquote strings in string format
        // 
        public static bool IsQuotedString(string s, string delim)
        {
            string delim1;
            string delim2;
            getDelims(delim, out delim1, out delim2);

            // Needs at least two characters, with the quote as both the first and the last. The
            // content in between is not checked. A null s throws.
            if (s.Length >= 2 && s[0] == delim1[0] && s[s.Length - 1] == delim2[0])
            {
                return true;
            }

            return false;
        }
         
        public static bool IsQuotedString(string s)
        {
            return IsQuotedString(s, "'");
        }

        public static string UnquoteString(string s, string delim)
        {
            // Assumes s is already quoted. The first and last characters are removed without
            // checking them, then doubled quotes are collapsed, so 'it''s' becomes it's. Strings
            // shorter than two characters make Substring throw; UnquoteStringIfNeeded checks the
            // quotes first.
            string delim1;
            string delim2;
            getDelims(delim, out delim1, out delim2);

            // remove quotes:
            s = s.Substring(1, s.Length - 2);

            // unescape double quotes
            string s1 = s.Replace(delim1 + delim1, delim1);

            if (delim1 != delim2)
            {
                s = s.Replace(delim2 + delim2, delim2);
            }

            return s1;
        }
        public static string UnquoteString(string s)
        {
            return UnquoteString(s, "'");
        }

        public static string UnquoteStringIfNeeded(string s, string delim)
        {
            // Only strings that IsQuotedString accepts are unquoted. Anything else, including a
            // lone quote character, is returned unchanged.
            if (IsQuotedString(s, delim))
            {
                return UnquoteString(s, delim);
            }

            return s;
        }
        public static string UnquoteStringIfNeeded(string s)
        {
            return UnquoteStringIfNeeded(s, "'");
        }
 

        //
        // Returns a column header, such as 'pa.pb.pc'
        //
        public static string BuildColumnHeader(string header, string propName)
        {
            // Only the empty string counts as no header. A null header is concatenated as empty
            // text, giving .propName. Example: ("pa.pb", "pc") gives pa.pb.pc.
            if (header == "")
            {
                return propName;
            }

            return header + '.' + propName;
        }




        public static string QuoteSqlServerIdentifier(string identifier)
        {
            // SQL Server bracket quoting: each ']' is doubled and the name is wrapped, so a]b
            // becomes [a]]b]. An opening '[' inside the name is left as is.
            return "[" + identifier.Replace("]", "]]") + "]";
        }



        /// <summary>
        /// Foreign keys are removed first because a unique constraint cannot be removed while a
        /// foreign key constraint still refers to it. Clearing everything in one step could fail on
        /// such a pair.
        /// </summary>
        public static void RemoveAllConstraints(DataTable dt)
        {
            RemoveForeignKeyConstraints(dt);
            dt.Constraints.Clear();
        }

        public static void RemoveAllConstraints(DataSet ds)
        {
            // Two passes over all tables. Foreign keys are stripped everywhere before any
            // collection is cleared, because one table's unique constraint can be the target of a
            // foreign key in another table.
            foreach (DataTable dt in ds.Tables)
            {
                RemoveForeignKeyConstraints(dt);
            }

            foreach (DataTable dt in ds.Tables)
            {
                dt.Constraints.Clear();
            }
        }

        public static void RemoveForeignKeyConstraints(DataTable dt)
        {
            // Constraints are collected first and removed afterwards, because removing from
            // dt.Constraints while enumerating it would invalidate the enumerator.
            List<Constraint> constraintsToRemove = new List<Constraint>();

            foreach (Constraint c in dt.Constraints)
            {
                if (c is ForeignKeyConstraint)
                {
                    constraintsToRemove.Add(c);
                }
            }

            foreach (Constraint c in constraintsToRemove)
            {
                dt.Constraints.Remove(c);
            }
        }
        

        /// <summary>
        /// Removes each table with no rows, along with the relations and constraints that tie other
        /// tables to it. Order matters: relations go first, then the removed tables' own foreign
        /// keys and remaining constraints, then foreign keys in surviving tables that point at a
        /// removed table, and the tables last. A DataSet will not remove a table that a relation or
        /// constraint still refers to. The dictionaries serve as sets, so each relation or table is
        /// recorded once.
        /// </summary>
        public static void RemoteEmptyDataTables(DataSet ds)
        {
            Dictionary<DataRelation, int> relationsToRemove = new Dictionary<DataRelation, int>();
            Dictionary<DataTable, int> tablesToRemove=new Dictionary<DataTable, int>();
            foreach (DataTable dt in ds.Tables)
            {
                if (dt.Rows.Count == 0)
                {
                    tablesToRemove[dt] = 1;
 
                    // A relation between two empty tables, or a self-relation, is reached more
                    // than once. Using it as a dictionary key records it a single time.
                    foreach ( DataRelation rel in ds.Relations)
                    {
                        if (rel.ParentTable == dt || rel.ChildTable == dt)
                        {
                            relationsToRemove[rel] = 1;
                        }
                    }
                }
            }

            // Removal happens after the loops over ds.Relations and ds.Tables have finished,
            // because those collections cannot be changed while they are being enumerated.
            foreach (KeyValuePair<DataRelation, int> pair in relationsToRemove)
            {
                ds.Relations.Remove(pair.Key);
            }

            foreach (KeyValuePair<DataTable, int> pair in tablesToRemove)
            {
                RemoveForeignKeyConstraints(pair.Key);
            }

            foreach (KeyValuePair<DataTable, int> pair in tablesToRemove)
            {
                pair.Key.Constraints.Clear();
            }

            foreach (DataTable dt in ds.Tables)
            {
                if (!tablesToRemove.ContainsKey(dt))
                {

                    List<Constraint> constraintsToRemove = new List<Constraint>();

                    foreach (Constraint c in dt.Constraints)
                    {
                        if (c is ForeignKeyConstraint)
                        {
                            ForeignKeyConstraint fk = (ForeignKeyConstraint) c;
                            // RelatedTable is the parent side of the key. Surviving child tables
                            // lose only the keys whose parent is being removed and keep the rest.
                            if ( tablesToRemove.ContainsKey(fk.RelatedTable))
                            {
                                constraintsToRemove.Add(fk);
                            }
                        }
                    }

                    foreach (Constraint c in constraintsToRemove)
                    {
                        dt.Constraints.Remove(c);
                    }
                }
            }




            // With their relations and constraints gone, the empty tables are removed last.
            foreach (KeyValuePair<DataTable, int> pair in tablesToRemove)
            {
                ds.Tables.Remove(pair.Key);
            }
          
        }




        public static DataTable SchemaTableFromDataTable(DataTable dt)
        {
            DataTable res;

            // A reader over the table's own rows exposes its column schema. GetSchemaTable returns
            // one row per column, and the reader is disposed before the schema table is returned.
            using (IDataReader rdr = dt.CreateDataReader())
            {
                res = rdr.GetSchemaTable();
            }

            return res;
        }




        // id column name in the object hierarchy:
        public static string IdLiteral = "id";

        // separator in the name of id columns in the object hierarchy
        // between names of the different parent classes + finally 'id'
        public static string IdSeparator = ".";

        /// <summary>
        /// The angle-bracket delimiters set id column names apart from property-derived column
        /// names, which are plain C# member names and cannot contain these characters.
        /// </summary>
        public static string IdLeftDelimitor = "<";
        public static string IdRightDelimitor = ">";


        // complete 'id' column name: <id>
        public static string IdColumn = IdLeftDelimitor + IdLiteral + IdRightDelimitor;

        /// <summary>
        /// Static initializers run in textual order, so IdColumn and NullIdColumn are computed
        /// once, at type initialization, from the values of the literal, separator and delimiter
        /// fields at that moment. Later assignments to those fields do not change them. With the
        /// values shown, IdColumn is &lt;id&gt; and NullIdColumn is &lt;null.id&gt;.
        /// </summary>
        public static string NullIdColumn = BuildIdName("null");

        /// <summary>
        /// Name of the single value column that UpdateColumnsFromObject creates for a type that
        /// passes IsTypeReadable.
        /// </summary>
        public static string ReadableTypeColumnName_In_UpdateColumnsFromObject = "value";


        /// <summary>
        /// Builds a parent id column name from a table name: BuildIdName("orders") gives
        /// &lt;orders.id&gt;.
        /// </summary>
        public static string BuildIdName(string tableName)
        {
            return IdLeftDelimitor + tableName + IdSeparator + IdLiteral + IdRightDelimitor;
        }



        // Updates columns of existing data table, to be compatible with passed object class
        // 'id' column is added.
        // 'parentId' column is added to update id columns of parent table, below a given table column
        public static void UpdateColumnsFromObject(
                           IdManager idManager, 
                           string idParentName, 
                           Type objType, 
                           DataTable dt, 
                           ZalviRo.Data.DataColumnExtendedProperties.IUpdateDataColumn iUpdateDataColumn)
        {

            // Defines the columns in the exact order UpdateRowsFromObject later fills by position:
            // the <id> column when an IdManager is given, then one parent id column, then the
            // value columns. Changing the order or the filters here without the same change in
            // UpdateRowsFromObject puts values into the wrong columns.
            if (idManager != null)
            {
 
                string IdName = IdColumn;
                DataColumn propColIdName = new DataColumn(IdName, typeof(int));
                dt.Columns.Add(propColIdName);
            }

            // One parent id column is added in either case: the given name, or <null.id> for a
            // table without a parent. Every row therefore has a parent slot.
            if (idParentName != null)
            {
                DataColumn propColParentIdName = new DataColumn(idParentName, typeof(int));
                dt.Columns.Add(propColParentIdName);
            }
            else
            {
                DataColumn propColNullIdName = new DataColumn(BuildIdName("null"), typeof(int));
                dt.Columns.Add(propColNullIdName);
            }

            // A type that passes IsTypeReadable gets one column under
            // ReadableTypeColumnName_In_UpdateColumnsFromObject, typed with the result of
            // GetUnderlyingType. The callback receives the column after it has been added.
            if ( ZalviRo.dordelix.Misc.Helper.IsTypeReadable(objType))
            {
                Type propType2 = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(objType);
                DataColumn propCol = new DataColumn(ReadableTypeColumnName_In_UpdateColumnsFromObject, propType2);
                dt.Columns.Add(propCol);

                if ( iUpdateDataColumn != null )
                {
                    iUpdateDataColumn.UpdateDataColumn(dt,  propCol, objType,  null);
                }
            }
            else if (objType.IsArray)
            {
                // Arrays get only an integer count column here.
                DataColumn propCol = new DataColumn("count", typeof(int));
                dt.Columns.Add(propCol);
            }
            else if (objType == typeof(object))
            {
                // A declared type of object gets a string column. UpdateRowsFromObject converts
                // the value to a string for it.
                DataColumn propCol = new DataColumn("value", typeof(string));
                dt.Columns.Add(propCol);
            }
            else
            {
                // Otherwise there is one column for each readable public property whose underlying
                // type passes IsTypeReadable, named after the property and in GetProperties order.
                // The callback can adjust each column before it is added.
                foreach (PropertyInfo propInfo in objType.GetProperties())
                {
                    Type propType = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(propInfo.PropertyType);

                    if (propInfo.CanRead && ZalviRo.dordelix.Misc.Helper.IsTypeReadable(propType))
                    {
                        DataColumn propCol = new DataColumn(propInfo.Name, propType);


                        int maxSize = ZalviRo.dordelix.Misc.Helper.GetTypeSize(propType);

                        if (iUpdateDataColumn != null)
                        {
                            iUpdateDataColumn.UpdateDataColumn(dt, propCol, propType, objType);
                        }

                        dt.Columns.Add(propCol);
                    }
                }
            }


        }



        // identity manager to give ids to the objects
        // idParent: id of parent in hierarchy. It is located in the table at index specified in 'parentIdColIndex'.(see UpdateColumnsFromObject()). We must copy it in the id column specified by 'idColIndex'
        // objType: type of object
        // dt: table containing the specified columns.
        // 
        public static void UpdateRowsFromObject(
                            IdManager idManager, 
                            int? idParent,
                            Type objType, 
                            Object obj, 
                            DataTable dt)
        {

            // A null object adds no row, so no id is drawn from the IdManager for it.
            if (obj == null)
            {
                return;
            }

            DataRow dr = dt.NewRow();

            // colNum walks the columns in the order UpdateColumnsFromObject created them, and each
            // assignment advances it by one.
            int colNum=0;

            if ( idManager != null )
            {
                // NextId is called once for each row that is added.
                dr[colNum++]=idManager.NextId();
            }
            
            if ( idParent != null)
            {
                dr[colNum++]=idParent;
            }
            else
            {
                // Without a parent id, the parent slot holds DBNull, matching the <null.id> column
                // used for tables without a parent.
                dr[colNum++] = DBNull.Value;
            }

            if (objType == typeof(object))
            {
                if (obj == null)
                {
                    dr[colNum++] = DBNull.Value;
                }
                else
                {
                    try
                    {
                        // A value that Converter.ChangeObjectType cannot turn into a string is
                        // stored as DBNull instead of aborting the row.
                        string objStr = (string)Converter.ChangeObjectType(typeof(string), obj);
                        dr[colNum++] = objStr;
                    }
                    catch (Exception)
                    {
                        dr[colNum++] = DBNull.Value;
                    }
                }
            }
 
            else if (ZalviRo.dordelix.Misc.Helper.IsTypeReadable(objType))
            {
                // A readable scalar fills the single value column, with null stored as DBNull.
                dr[colNum++] = DBNullIfNull(obj);
            }
            else
            {
                // Same property filter as UpdateColumnsFromObject, so each value lands in the
                // column created for its property, provided GetProperties lists them in the same
                // order both times.
                foreach (PropertyInfo propInfo in objType.GetProperties())
                {
                    Type propType = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(propInfo.PropertyType);

                    if (propInfo.CanRead && ZalviRo.dordelix.Misc.Helper.IsTypeReadable(propType))
                    {
                        object propValue = propInfo.GetValue(obj, null);
                     
                        dr[colNum++] = DBNullIfNull(propValue);
                    }

                }

            }

            // The row is added only after every slot has been filled.
            dt.Rows.Add(dr);
        }





        //
        // TO BE REMOVED
        //

        public static class __TO_REMOVE
        {


            /// <summary>
            /// Keeps a header-to-index map beside the DataTable and adds a column the first time a
            /// header is seen. Indices count up from zero in first-seen order, so they equal column
            /// ordinals only if the table had no columns beforehand.
            /// </summary>
            public class ColumnsValueManager
            {
                private int nextIndex;

                /// <summary>
                /// Header lookups use the dictionary's default comparer, so they are exact and
                /// case-sensitive.
                /// </summary>
                private Dictionary<string, int> mapColumnHeader2ColumnIndex = new Dictionary<string, int>();
                private DataTable dt;

                public ColumnsValueManager(DataTable dt)
                {
                    this.dt = dt;
                }


                private int findHeader(string header)
                {
                    if (mapColumnHeader2ColumnIndex.ContainsKey(header))
                    {
                        return mapColumnHeader2ColumnIndex[header];
                    }

                    return -1;
                }

                private int addHeader(string header)
                {
                    int res = nextIndex;

                    mapColumnHeader2ColumnIndex[header] = nextIndex;
                    nextIndex++;

                    return (res);
                }

                // adds if not already in columns
                public int FindOrAddHeader(OneValueInfo oneColData)
                {
                    string header = oneColData.Header;
                    int res = findHeader(header);

                    // A header seen before returns its existing index. Its first type and length
                    // are kept even if a later value under the same header has another type.
                    if (res < 0)
                    {
                        // add
                        res = addHeader(header);
                        Type colType = oneColData.Type;
                        DataColumn col1 = dt.Columns.Add(header, colType);

                        // MaxLength is applied only to string columns; other types ignore the size
                        // carried in OneValueInfo.
                        if (typeof(String) == colType)
                        {
                            col1.MaxLength = oneColData.MaxLength;
                        }

                    }

                    return res;
                }

                /// <summary>
                /// Counts the headers registered through this manager, which is not necessarily
                /// dt.Columns.Count.
                /// </summary>
                public int GetNumberOfColumns()
                {
                    return nextIndex;
                }

            }

            /// <summary>
            /// State shared across one recursive walk: the column manager and the dictionary of
            /// objects already visited.
            /// </summary>
            public class ParseValuesEnvironment
            {
                public ColumnsValueManager ColumnsValueManager;

                /// <summary>
                /// When HasOrAdd returns true for an array or object, the walk does not descend
                /// into it again. An object reached twice, or through a cycle, is therefore
                /// expanded only once.
                /// </summary>
                public NonWritableObjectDictionary objDico = new NonWritableObjectDictionary();

                public ParseValuesEnvironment(ColumnsValueManager columnsValueManager)
                {
                    this.ColumnsValueManager = columnsValueManager;
                }
            }

            /// <summary>
            /// One cell to write: the value, its column header, the column type, and a maximum
            /// length that is applied to string columns.
            /// </summary>
            public class OneValueInfo
            {
                public object Value;
                public string Header;
                public Type Type;
                public int MaxLength;

                public OneValueInfo(object value, string header, Type type, int maxLength)
                {
                    this.Value = value;
                    this.Header = header;
                    this.Type = type;
                    this.MaxLength = maxLength;
                }
            }



            // obj: object to parse
            // header: current header (header is built recursively with each call
            // topLevel: called from outside: header will be empty   
            public static List<OneValueInfo[]> parseObjectValues(ParseValuesEnvironment pe, object obj, string header, bool topLevel, Type knownObjElementType)
            {
                // Returns one single-element OneValueInfo array per value found, registering each
                // header with the column manager along the way.
                List<OneValueInfo[]> objValues = new List<OneValueInfo[]>();


                // With no object, a known declared type still yields a column. An array type gives
                // a null Count entry, and any other type gives a null value under the current
                // header. With no declared type, nothing is produced.
                if (obj == null)
                {
                    // null type, store as is, empty "header"
                    if ( null != knownObjElementType)
                    {
                        if (knownObjElementType.IsArray)
                        {
                            // special case array, to store the size in a column
                            List<OneValueInfo[]> oov = parseArray(pe, obj, header, false);
                            objValues.AddRange(oov);
                            
                        }
                        else
                        {
                            int objSize = ZalviRo.dordelix.Misc.Helper.GetTypeSize(knownObjElementType);

                            OneValueInfo[] ovv = new OneValueInfo[] { new OneValueInfo((object) null, header, ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(knownObjElementType), objSize) };
                            pe.ColumnsValueManager.FindOrAddHeader(ovv[0]);
                            objValues.Add(ovv);
                        }


                        
                    }
                    return objValues;
                }


                // GetUnderlyingType is applied before the checks below, and again to get the type
                // name appended to nested headers.
                Type ObjType = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(obj.GetType());

                // A type that passes IsTypeWritable becomes a single value under the current
                // header.
                if (ZalviRo.dordelix.Misc.Helper.IsTypeWritable(ObjType))
                {
                    int objSize = ZalviRo.dordelix.Misc.Helper.GetTypeSize(ObjType);

                    OneValueInfo[] ovv = new OneValueInfo[] { new OneValueInfo(obj, header, ObjType, objSize) };
                    pe.ColumnsValueManager.FindOrAddHeader(ovv[0]);
                    objValues.Add(ovv);
                }
                else if (ObjType.IsArray)
                {
                    // special case array, to store the size in a column
                    Type elType = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(ObjType.GetElementType());

                    string t2;
                    // Nested arrays append the element type name to the header. At the top level
                    // the element type name alone becomes the header, so a top-level int[]
                    // produces Int32.Count followed by Int32[0], Int32[1] and so on.
                    if (!topLevel)
                    {
                        t2 = Helper.BuildColumnHeader(header, elType.Name);
                    }
                    else
                    {
                        t2 = elType.Name;
                    }
                    List<OneValueInfo[]> oov = parseArray(pe, obj, t2, false);
                    objValues.AddRange(oov);

                }
                else
                {

                    // A nested object adds its type name to the header before its properties are
                    // walked. At the top level the header stays as given.
                    string header2 = header;
                    if (!topLevel)
                    {
                        header2 = Helper.BuildColumnHeader(header, ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(obj.GetType()).Name);
                    }

                    List<OneValueInfo[]> oov = parseObjectProperties(pe, obj, header2, false);
                    objValues.AddRange(oov);
                }

                return objValues;
            }

            public static List<OneValueInfo[]> parseArray(ParseValuesEnvironment pe, object obj, string header, bool topLevel)
            {
                List<OneValueInfo[]> objValues = new List<OneValueInfo[]>();

                // The count entry is named header.Count and sized with
                // Marshal.SizeOf(typeof(int)), which is 4. A null array still produces this entry,
                // with a null count.
                string header2 = Helper.BuildColumnHeader(header, "Count");

                int countSize = Marshal.SizeOf(typeof(int));

                int? len = null;

                if (obj != null)
                {
                    Array arr2 = (Array)obj;
                    // Only the length of the first dimension is read.
                    len = arr2.GetLength(0);
                }

                OneValueInfo[] ovv = new OneValueInfo[] { new OneValueInfo(len, header2, typeof(int), countSize) };
                pe.ColumnsValueManager.FindOrAddHeader(ovv[0]);
                objValues.Add(ovv);

                // currently we loop on element of arrays
                if (obj == null)
                {
                    return objValues;
                }

                // The count is recorded before the visited check, so an array met twice still adds
                // its count entry but does not add its elements again.
                if (pe.objDico.HasOrAdd(obj))
                {
                    return objValues;
                }

                Array arr = (Array)obj;
                int arrLen = arr.GetLength(0);
                Type elementType = obj.GetType().GetElementType();

                for (int i = 0; i < arrLen; i++)
                {
                    object elObj = arr.GetValue(i);
                    // Elements get indexer-style headers and are parsed with topLevel set. An
                    // array under header Items with two elements yields Items[0] and Items[1], and
                    // objects inside them do not add their type name. The raw element type is
                    // passed so that null elements still get a column.
                    string header3 = header + "[" + i.ToString() + "]";
                    List<OneValueInfo[]> oov = parseObjectValues(pe, elObj, header3, true, elementType);
                    objValues.AddRange(oov);
                }


                return objValues;
            }


          

            public static List<OneValueInfo[]> parseObjectProperties(ParseValuesEnvironment pe, object obj, string header, bool topLevel)
            {
                List<OneValueInfo[]> objValues = new List<OneValueInfo[]>();

                

                // A null object produces no entries here, unlike parseObjectValues when it is
                // given a declared type.
                if (obj == null)
                {
                    return objValues;
                }

                if (pe.objDico.HasOrAdd(obj))
                {
                    return objValues;
                }

                foreach (PropertyInfo prop in ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(obj.GetType()).GetProperties())
                {
                    // bypass object type properties:
                    // Objects are supposed to contains Values, not other objects
                    // we need to bypass the 'value' object property of the Vector objects
                    if (prop.PropertyType == typeof(Object))
                    {
                        continue;
                    }

                    object value = null;
                    if (prop.CanRead)
                    {
                        // A getter that throws is treated as if it returned null.
                        try
                        {
                            value = prop.GetValue(obj, null);
                        }
                        catch (Exception) 
                        {
                        }
                    }

                    // A property whose declared type fails IsTypeWritable is walked: arrays
                    // through parseArray, other types through their own properties, under
                    // header.PropertyName. Writable properties go to parseObjectValues with the
                    // declared type, so a null value still gets its column.
                    if (!ZalviRo.dordelix.Misc.Helper.IsTypeWritable(prop.PropertyType))
                    {
                        
                        if (prop.PropertyType.IsArray)
                        {
                            string header2 = Helper.BuildColumnHeader(header, prop.Name);
                            List<OneValueInfo[]> oov = parseArray(pe, value, header2, false);
                            objValues.AddRange(oov);
                        }
                        else
                        {

                            string header2 = Helper.BuildColumnHeader(header, prop.Name);
                            List<OneValueInfo[]> oov = parseObjectProperties(pe, value, header2, false);
                            objValues.AddRange(oov);
                        }
                    }
                    else
                    {
                        string header2 = Helper.BuildColumnHeader(header, prop.Name);

                        List<OneValueInfo[]> oov = parseObjectValues(pe, value, header2, false, prop.PropertyType);
                        objValues.AddRange(oov);

                    }
                }

                return objValues;
            }
        }







    }
}
