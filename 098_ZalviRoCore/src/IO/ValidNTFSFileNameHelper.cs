/*
 * Maps text to names without characters invalid in file names: Encode doubles each underscore,
 * then replaces each invalid character with a seven-character _xHHHH_ escape of its UTF-16 code,
 * and Decode turns escapes back into characters before collapsing doubled underscores. The
 * multi-string overloads encode each segment separately and join them with Path.Combine, so
 * separators between segments stay real.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
    public static class ValidNTFSFileNameHelper
	{
        /// <summary>
        /// Matches an escape: underscore, x, four hex digits, underscore.
        /// </summary>
        private static string _encodedStringPattern = @"([_][x][0-9a-fA-F]{4}[_])";
        private static Regex _encodedStringRegex = new Regex( _encodedStringPattern, RegexOptions.Compiled );

		// --------------------------------------------------
		public static string Encode( string identifier )
        {
            // replace each "_" with "__" because the encoded string
            // uses a single "_" delimiter 
            identifier = identifier.Replace( "_", "__" );

            // On Windows the list includes '/', '\' and ':', so separators inside a single
            // identifier are escaped too.
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

            var sb = new StringBuilder();

            int prevMatchIndex = 0;

            // Example: "a:b_c" becomes "a:b__c" after doubling, and ':' becomes "_x003A_", giving
            // "a_x003A_b__c".
            for( int i=0; i < identifier.Length; i++ )
            {
                char ch = identifier[i];
                bool isInvalid = invalidFileNameChars.Contains( ch );
                if( isInvalid == false )
                    continue;

                // append the text before the character
                sb.Append( identifier.Substring( prevMatchIndex, i - prevMatchIndex ) );

                // call a method to encode the match
                string encodedChar = EncodeChar( ch );
                sb.Append( encodedChar );

                prevMatchIndex = i + 1;
            }

            // add the closing text after the last match
            sb.Append( identifier.Substring( prevMatchIndex, identifier.Length - prevMatchIndex ) );

            return sb.ToString();
        }

		// --------------------------------------------------
		/// <summary>
        /// 7 char string in the form: _x####_
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static string EncodeChar(char c)
		{
            // Since a char is at most 0xFFFF, X4 always gives exactly four uppercase digits: ':'
            // is 58, written 003A.
            return "_x" + ((int)c).ToString("X4") + "_";
		}

		// --------------------------------------------------
        public static string Decode( string fileName )
        {
            MatchCollection matches = _encodedStringRegex.Matches( fileName );

            // Without escapes only the underscore doubling is undone: "b__c" becomes "b_c".
            if( matches.Count <= 0 )
                return fileName.Replace("__","_");

            StringBuilder sb = new StringBuilder();

            int prevMatchIndex = 0;

            foreach( var item in matches )
            {
                var matchObj = item as Match;
                if (matchObj == null)
                    continue;
                
                GroupCollection groupCollection = matchObj.Groups;
                if( groupCollection.Count <= 0 )
                    continue;

                Group g = groupCollection[0];

                // Text between the previous escape and this one is copied unchanged.
                int charsToCopy = g.Index - prevMatchIndex;
                sb.Append( fileName.Substring( prevMatchIndex, charsToCopy ) );

                string encodedString = fileName.Substring( g.Index, g.Length );

                char c = DecodeChar( encodedString );

                sb.Append( c );

                prevMatchIndex = g.Index + g.Length;
            }

            sb.Append( fileName.Substring( prevMatchIndex, fileName.Length - prevMatchIndex ) );

            // Doubled underscores collapse only after escapes are decoded, so the escape scan sees
            // the encoded form.
            return sb.ToString().Replace("__","_");
        }

		// --------------------------------------------------
		public static char DecodeChar(string s)
		{
		    // Checks only the shape: length at least 7, leading "_x", underscore at index 6; later
		    // characters are ignored and non-hex digits make int.Parse throw.
		    if (s.Length < 7)
		        throw new ArgumentException("string parameter length should be 7");
            if (!s.StartsWith("_x"))
                throw new ArgumentException("string parameter must start with \"_x\"");
            if (s[6] != '_')
                throw new ArgumentException("string parameter 7th character must be \"_\"");

            int code = int.Parse(s.Substring(2, 4), NumberStyles.HexNumber);

			return (char)code;
		}

		// --------------------------------------------------
		public static string Encode( params string[] identifiers )
        {
            var encodedIdentifiers = new List<string>();

            foreach( string identifier in identifiers )
            {
                string encodedIdentifier = Encode( identifier );
                encodedIdentifiers.Add( encodedIdentifier );
            }

            // Example: Encode("a", "b:c") gives "a" and "b_x003A_c", joined as "a\b_x003A_c" on
            // Windows.
            return Path.Combine( encodedIdentifiers.ToArray() );
        }

		// --------------------------------------------------
        /// <param name="identifiers"></param>
        /// <param name="start"></param>
        /// <param name="count">pass in -1 for all</param>
        /// <returns></returns>
        public static string Encode( string[] identifiers, int start, int count=-1 )
        {
            if( start < 0 )
                throw new ArgumentException( "start must be 0 or greater", "start" );
            if( count < 0 )
                count = identifiers.Length;

            // end is the last index to encode. With 5 items: start 1, count 2 gives items 1 and 2;
            // count -1 becomes 5 and end is clamped to 4; start 0 with count 0 makes end -1,
            // widened to the whole array; a start past the last index returns an empty string.
            int end = start + count - 1;
            if (end == -1)
                end = (identifiers.Length - 1);
            if( end > identifiers.Length - 1 )
                end = identifiers.Length - 1;
            if( end < start )
                return string.Empty;

            string[] encodeIdentifiers;
            // The full range reuses the caller's array; otherwise the slice is copied, then the
            // params overload encodes and joins.
            if( start == 0 && end == ( identifiers.Length - 1 ) )
                encodeIdentifiers = identifiers;
            else
            {
                int length = end - start + 1;
                encodeIdentifiers = new string[length];
                Array.Copy( identifiers, start, encodeIdentifiers, 0, length );
            }

            return Encode( encodeIdentifiers );
        }
	}
}
