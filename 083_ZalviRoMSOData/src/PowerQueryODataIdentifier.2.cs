/*
 * Holds an identifier in plain and encoded forms, where each character other than an ASCII letter,
 * digit, underscore or other Unicode letter becomes _xHHHH_ with four hex digits. The constructor
 * takes either form and computes the other once, so the accessors return stored strings. Decode
 * finds every _xHHHH_ with a shared regex and rebuilds the text around them using DecodeChar;
 * Encode walks the characters and calls EncodeChar on each rejected one.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ZalviRo.MS.OData
{
    //
    // Identifier encoder for Power Query
    //     o Identifiers are encoded through the mapping defined at
    //       http://msdn.microsoft.com/en-us/library/dd541251.aspx
    public class PowerQueryODataIdentifier
    {
        /// <summary>
        /// Set only in the constructor and never changed afterwards.
        /// </summary>
        private string _encodedIdentifier;
        private string _decodedIdentifier;

        /// <summary>
        /// Because encoded defaults to true, a bare string is taken as already encoded; with
        /// encoded false, "a b" is kept as is and encoded as "a_x0020_b".
        /// </summary>
        public PowerQueryODataIdentifier(string s, bool encoded = true)
        {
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

        //_powerQueryODataSpecialCharsPattern
        //   matches an encoded PowerQuery OData special char
        //   For example, for char code u1234, the encoded PowerQuery OData special char
        //   is "_x1234_"
        //   We don't deal with char code over 65535, as that's not found in char, according to
        //   http://msdn.microsoft.com/en-us/library/dmetbx1h.aspx
        private static string _powerQueryODataSpecialCharsPattern = "([_][x][0-9a-fA-F]{4}[_])";
        /// <summary>
        /// Compiled once and shared by every instance; either hex letter case matches.
        /// </summary>
        private static Regex _powerQueryODataSpecialCharsRegex = new Regex(_powerQueryODataSpecialCharsPattern,
            RegexOptions.Compiled);

        private string Decode(string encodedIdentifier)
        {
            // With no match, the input is returned unchanged; otherwise "a_x0020_b" becomes "a b".
            MatchCollection allMatches = _powerQueryODataSpecialCharsRegex.Matches(encodedIdentifier);
            if (allMatches.Count > 0)
            {
                int copiedUpTo = 0;
                StringBuilder stringBuilder = new StringBuilder();
                foreach (object obj in allMatches)
                {
                    if (!(obj is Match))
                        continue;
                    Match match = obj as Match;
                    GroupCollection groups = match.Groups;
                    if (groups.Count <= 0)
                        continue;
                    Group group = groups[0];
                    // group.Index - copiedUpTo is the length of the plain text since the previous
                    // match.
                    stringBuilder.Append(encodedIdentifier.Substring(copiedUpTo, group.Index - copiedUpTo));
                    stringBuilder.Append(DecodeChar(encodedIdentifier.Substring(group.Index, group.Length)));
                    copiedUpTo = group.Index + group.Length;
                }
                // Appends whatever follows the last match.
                stringBuilder.Append(encodedIdentifier.Substring(copiedUpTo, encodedIdentifier.Length - copiedUpTo));
                return stringBuilder.ToString();
            }
            return encodedIdentifier;
        }

        /// <summary>
        /// Checks for a length of at least 7, the _x prefix and '_' at index 6, then parses the
        /// four hex digits, so "_x00E9_" gives 'é'. Non-hex digits make Int32.Parse throw
        /// FormatException.
        /// </summary>
        public static char DecodeChar(string s)
        {
            if (s.Length < 7)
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
            string v = s.Substring(2, 4);
            // Four hex digits cap the value at 0xFFFF, which fits a char.
            Int32 intValue = Int32.Parse(v, NumberStyles.HexNumber);
            return (char) intValue;
        }

        /// <summary>
        /// ASCII letters, digits and underscore pass by range checks, then any other letter
        /// Char.IsLetter accepts, such as 'é'; spaces, punctuation and non-ASCII digits return
        /// false.
        /// </summary>
        private static bool IsIdentifierPartCharacter(char c)
        {
            if ((c >= 'a') && (c <='z'))
            {
                return true;
            }
            if ((c >= 'A') && (c <= 'Z'))
            {
                return true;
            }
            if (c == '_')
            {
                return true;
            }
            if ((c >= '0') && (c <= '9'))
            {
                return true;
            }
            if (Char.IsLetter(c))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// copiedUpTo marks the start of the pending plain run, which is flushed before each
        /// escape; "a-b" yields "a_x002D_b", and an empty string yields an empty one.
        /// </summary>
        private string Encode(string identifier)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int copiedUpTo = 0;
            for (int index = 0; index < identifier.Length; ++index)
            {
                var oneChar = identifier[index];
                if (!IsIdentifierPartCharacter(oneChar))
                {
                    stringBuilder.Append(identifier.Substring(copiedUpTo, index - copiedUpTo));
                    stringBuilder.Append(EncodeChar(oneChar));
                    copiedUpTo = index + 1;
                }
            }
            // Appends the run after the last escape, or the whole input if nothing was escaped.
            stringBuilder.Append(identifier.Substring(copiedUpTo, identifier.Length - copiedUpTo));
            return stringBuilder.ToString();
        }

        public static string EncodeChar(char c)
        {
            // X4 pads to four uppercase hex digits, so '.' becomes "_x002E_".
            return "_x" + ((int)c).ToString("X4") + "_";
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
