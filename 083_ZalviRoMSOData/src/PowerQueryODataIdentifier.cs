/*
 * Converts identifiers between plain text and an escaped form in which each character other than a
 * letter, digit or underscore is written as _x, four uppercase hex digits of its UTF-16 code, and
 * a closing underscore. A PowerQueryODataIdentifier computes both forms once in its constructor
 * and afterwards only returns them. Decoding replaces every escape sequence found by the regular
 * expression and copies the text between them unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalviRo.MS.OData
{
    public class Class1
    {
    }

    public class PowerQueryODataIdentifier
    {
        string _encodedIdentifier;
        string _decodedIdentifier;

        /// <summary>
        /// Matches exactly four hex digits of either case between "_x" and "_", so "_x20_" or
        /// "_xZZZZ_" stay as written.
        /// </summary>
        private static string _powerQueryODataSpecialCharsPattern = "([_][x][0-9a-fA-F]{4}[_])";
        private static Regex _powerQueryODataSpecialCharsRegex = new Regex(_powerQueryODataSpecialCharsPattern, RegexOptions.Compiled);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="s">An encoded or decoded string.</param>
        /// <param name="encoded">If the string is encoded.</param>
        public PowerQueryODataIdentifier(string s, bool encoded = true)
        {
            // Whichever form is given is stored as is and the other is derived; a null s makes
            // Decode or Encode throw.
            if (encoded)
            {
                _encodedIdentifier = s;
                _decodedIdentifier = Decode(s);
            }
            else
            {
                _decodedIdentifier = s;
                _encodedIdentifier = Encode(s);
            }
        }

        private string Decode(string encodedIdentifier)
        {
            var matches = _powerQueryODataSpecialCharsRegex.Matches(encodedIdentifier);
            if (matches.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // lastIndexDone marks the end of the last handled match; the text before each
                // match is copied first, then its decoded character.
                int lastIndexDone = 0;

                foreach (object o in matches)
                {
                    if (o is Match match)
                    {
                        var groups = match.Groups;
                        if (groups.Count > 0)
                        {
                            var group = groups[0];
                            sb.Append(encodedIdentifier.Substring(lastIndexDone, group.Index - lastIndexDone));
                            sb.Append(DecodeChar(encodedIdentifier.Substring(group.Index, group.Length)));
                            lastIndexDone = group.Index + group.Length;
                        }
                    }
                }

                // Copies the tail after the last match. Example: in "Unit_x0020_Price" the match
                // starts at 4 with length 7, giving "Unit" + ' ' + "Price".
                sb.Append(encodedIdentifier.Substring(lastIndexDone, encodedIdentifier.Length - lastIndexDone));
                return sb.ToString();
            }
            return encodedIdentifier;
        }

        /// <summary>
        /// Decode an encoded character.
        /// </summary>
        /// <param name="s">A string encoded.</param>
        /// <example>DecodeChar(_x0066_) returns 'f' </example>
        /// <returns>A character.</returns>
        public static char DecodeChar(string s)
        {
            if (s.Length != 7 && s.Length < 7)
            {
                throw new ArgumentException("string parameter length should be 7");
            }
            if (!s.StartsWith("_x"))
            {
                throw new ArgumentException("string parameter must start with \"_x\"");
            }
            if (s[6] != '_')
            {
                throw new ArgumentException("string parameter 7th character must be \"_\"");
            }

            // Parses the four characters after "_x" as hex, e.g. "_x0020_" gives 32, a space.
            return (char)int.Parse(s.Substring(2, 4), NumberStyles.HexNumber);
        }


        private static bool IsIdentifierPartCharacter(char c)
        {
            // Char.IsLetter also admits non-ASCII letters such as 'é', so those are kept as they
            // are.
            return ('a' <= c && 'z' >= c) ||
                ('A' <= c && 'Z' >= c) ||
                ('_' == c) ||
                ('0' <= c && '9' >= c) ||
                Char.IsLetter(c);
        }

        private string Encode(string identifier)
        {
            StringBuilder sb = new StringBuilder();
            int lastIndexDone = 0;

            for (int i = 0; i < identifier.Length; i++)
            {
                char c = identifier[i];
                // Each rejected character flushes the pending run of kept characters and then
                // appends its escape.
                if (!IsIdentifierPartCharacter(c))
                {
                    sb.Append(identifier.Substring(lastIndexDone, i - lastIndexDone));
                    string s = EncodeChar(c);
                    sb.Append(s);
                    lastIndexDone = i + 1;
                }
            }

            // Appends the run after the last escaped character; with nothing escaped this is the
            // whole input.
            sb.Append(identifier.Substring(lastIndexDone, identifier.Length - lastIndexDone));
            return sb.ToString();
        }
        /// <summary>
        /// Encodes a special character to PowerQuery OData format.
        /// </summary>
        /// <param name="c">Character to encode.</param>
        /// <example>
        /// EncodeChar(' ') returns "_x0020_"
        ///</example>
        /// <returns>A string.</returns>
        public static string EncodeChar(char c)
        {
            // X4 pads to four uppercase hex digits, e.g. '#' (35) becomes "_x0023_".
            return "_x" + (((int)c).ToString("X4")) + "_";
        }


        public override string ToString()
        {
            return _encodedIdentifier;
        }

        public virtual string ToOriginalIdentifier()
        {
            return _decodedIdentifier;
        }

        public virtual string ToEncodedIdentifier()
        {
            return _encodedIdentifier;
        }
    }
}
