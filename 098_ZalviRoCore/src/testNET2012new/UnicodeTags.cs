using System;
using System.Collections.Generic;
using System.Text;

namespace testNET2012new {

    /// <summary>
    /// Maps ASCII 0x00..0x7F onto a block of 128 code points starting at First, so tag text travels
    /// invisibly inside ordinary strings.
    /// </summary>
    public class UnicodeTags {

        // the UTF-32 form of the Unicode "Language Tag" characters are just not practical in may cases. For example - when using string marshaling in p/invoke
        // in this case we still like to use tags, but cannot rely on the Unicode surrogate pairs. In such a case, we can use
        // the plane 0 (zero) private use range 0xE000 - 0xF8FF
        // Recommended and used as the default in this class.
        public static uint m_st_Utf32LanguageTagFirstChar = 0xE0000;

        // examples of how to use these two constants can be found in 'UseUTF16PrivateUserAreaInsteadOfUTF32LanguageTag'
        public static ushort m_st_Utf16PrivateUserAreaFirstChar = 0xE000;
        public static ushort m_st_Utf16PrivateUserAreaLastChar = 0xF8FF;    // june 2019

        private uint m_first;
        private uint m_languageTag;
        private uint m_cancelTag;

        public static void TestUnicodeTags() {
            UnicodeTags ut = new UnicodeTags( true);

            string s = ut.Tag( "/") + "obberex";
            string remaining,Tag;
            var result = ut.Untag( s, out remaining);

            Console.WriteLine( remaining);
            Console.WriteLine( result);

            char c = (char)ut.Tag( '/');
            bool b = ut.IsTagged( c);
            Console.WriteLine( b);
            b = ut.IsTagged( 'A');
            Console.WriteLine( b);

            char cout = (char)ut.Untag( c);
            Console.WriteLine( cout);

            string s2 = ut.Tag( "tagwithnodata", false);
            s2 = ut.Tag( "P400", "JAHR") + " = someField";
            string sTmp = "";
            for( int i = 0; i < s2.Length; i++) {
                ushort e = s2[ i];
                sTmp += String.Format( "{0:x4} ", e);

                if( (i + 1) % 8 == 0)
                    sTmp += "\n";
            }
            Console.WriteLine( sTmp);

            string stringOfDataOnly = ut.Untag( s2, out Tag);

            Console.WriteLine( Tag);
            Console.WriteLine( stringOfDataOnly);

            IList<string> tags, data;

            ut.Untag( s2, out tags, out data);
        }

        // allow for two different versions of 'Tag'
        // 1) UTF-32 - use only if you really need it
        // 2) UTF-16 in the private user area. Not in any standard, but practical

        // important: even if when using one ubyte per char, we use two bytes of space (just native -.net- representation)

        public uint First {
            get { return getFirst(); }
            set { putFirst( value); }
        }

        public uint LanguageTag {
            get { return getLanguageTag(); }
        }

        public uint CancelTag {
            get { return getCancelTag(); }
        }

        public uint getFirst() { return m_first; }
        /// <summary>
        /// First is the tagged form of 0, First+1 marks the start of a tag and First+127 cancels
        /// it; with First 0xE000 these are 0xE001 and 0xE07F.
        /// </summary>
        public void putFirst( uint ul) {
            m_first = ul;
            m_languageTag = m_first + 1;
            m_cancelTag = m_first + 127;
        }

        public uint getLanguageTag() { return m_languageTag; }

        public uint getCancelTag() { return m_cancelTag; }

        public UnicodeTags( bool bUseUTF16PrivateUserAreaInsteadOfUTF32LanguageTag = true, ushort offsetFromFirstPrivateUseAreaCharoffset = 0) {
            // Starts from the UTF-32 base, which a char cannot hold; callers passing false keep
            // values that get truncated when cast to char.
            First = m_st_Utf32LanguageTagFirstChar;

            if( bUseUTF16PrivateUserAreaInsteadOfUTF32LanguageTag)
                UseUTF16PrivateUserAreaInsteadOfUTF32LanguageTag( offsetFromFirstPrivateUseAreaCharoffset);
                    // 57344 = start of private user area 0xE000
        }

        ~UnicodeTags() {
        }

        public void UseUTF16PrivateUserAreaInsteadOfUTF32LanguageTag( ushort offsetFromFirstPrivateUseAreaChar = 0) {
            uint newStart = (uint)m_st_Utf16PrivateUserAreaFirstChar + offsetFromFirstPrivateUseAreaChar;
            // The whole 128-slot block must fit inside the private use area, so the largest offset
            // is 0xF8FF - 0xE000 - 127 = 6272.
            if( newStart + 127 > m_st_Utf16PrivateUserAreaLastChar) throw new Exception( "offsetFromFirstPrivateUseAreaChar is too big.");

            First = newStart;
        }

        public uint Tag( char c) {
            if( c < 0 || c > 127)
                throw new Exception( "Valid values for the 'c' parameter to be 'tagged' are in the range [0x00..0x7F]");

            // Example with First 0xE000: '/' (0x2F) becomes 0xE02F.
            return First + c;
        }

        public uint Untag( char c) {
            // Unsigned subtraction wraps below First, so any char under First gives a huge value
            // and lands in the range check instead of going negative.
            uint uc = c - First;
            if( uc < 0 || uc > 127)
                throw new Exception( "Invalid tagged character.");

            c = (char)uc;
            return c;
        }

        public bool IsTagged( char c, bool includeZero = false) {
            uint u = c;
            // The range starts at LanguageTag, so the tagged form of character 0 counts only when
            // includeZero is set.
            return (u >= LanguageTag && u <= CancelTag || (includeZero && (First == u)));
                        // example - would not really consider zero a tag (for a string, beginning, or '\n' for example
        }

        public bool IsTaggedWithLanguageTag( char c) {
            return c == LanguageTag;
        }

        public bool IsTaggedWithCancelTag( char c) {
            return c == CancelTag;
        }

        public char GetLanguageTag() { return (char)LanguageTag; }

        public char GetCancelTag() { return (char)CancelTag; }

        public string Tag( string tag, string data, bool beginWithLanguageTag = true, bool finishWithCancelTag = true) {
            StringBuilder sb = new StringBuilder();
            // Tag returns an empty string for a null tag, so only the data and the cancel mark are
            // written then.
            sb.Append( Tag( tag, beginWithLanguageTag));
            if( !String.IsNullOrEmpty( data))
                sb.Append( data);
            if( finishWithCancelTag)
                sb.Append( (char)CancelTag);
            return sb.ToString();
        }

        public string Tag( string tag, bool beginWithLanguageTag = true) {
            if( tag == null) return String.Empty;

            StringBuilder sb = new StringBuilder();
            if( beginWithLanguageTag)
                sb.Append( (char)LanguageTag);
            for( int i = 0; i < tag.Length; i++)
                sb.Append( (char) Tag( tag[ i]));
            return sb.ToString();
        }

        public void Untag( string s, out IList<string> tags, out IList<string> data, int max = int.MaxValue) {
            tags = new List<string>();
            data = new List<string>();

            // Empty or whitespace-only input gives two empty lists, never a part with an empty
            // tag.
            if( String.IsNullOrWhiteSpace( s)) return;

            int p = 0;
            int count = 0;
            // The count check runs before each part, so max limits how many parts are parsed; the
            // rest of the string is ignored.
            while( p < s.Length && count++ < max) {
                string tag, d;
                ParseOnePart( s, ref p, out tag, out d);
                tags.Add( tag);
                data.Add( d);
            }
            if( tags.Count != data.Count) throw new Exception( "tags.GetCount() != data.GetCount()");
        }

        public string Untag( string s, out string tag) {
            IList<string> tags, data;
            Untag( s, out tags, out data, 1);  // count = 1 means consume the first part only
            // Whitespace-only input produces no parts, so both outputs come back empty.
            if( data.Count <= 0) {
                tag = string.Empty;
                return string.Empty;
            }
            tag = tags[ 0];
            return data[ 0];
        }

        private void SkipCancelTags( string s, ref int p) {
            while( p < s.Length && IsTaggedWithCancelTag( s[ p]))
                p++;
        }

        private void ReadTag( string s, ref int p, out string tag) {
            tag = string.Empty;
            StringBuilder sb = new StringBuilder();
            // A leading language tag is optional; text without it is read as a tag directly, or as
            // data if no tagged chars follow.
            if( IsTaggedWithLanguageTag( s[ p]))
                p++;
            // Stops at the next language or cancel tag so neighbouring parts do not merge.
            while( p < s.Length && IsTagged( s[ p]) && !IsTaggedWithLanguageTag( s[ p]) && !IsTaggedWithCancelTag( s[ p])) {
                sb.Append( (char)Untag( s[ p]));
                p++;
            }
            tag = sb.ToString();
        }
        private void ReadData( string s, ref int p, out string data) {
            StringBuilder data2 = new StringBuilder();
            // Data runs until any tagged char, including the tagged form of 0 only if IsTagged was
            // told to include it, which it is not here.
            while( p < s.Length && !IsTagged( s[ p])) {
                data2.Append( s[ p]);
                p++;
            }
            data = data2.ToString();
        }

        /// <summary>
        /// Order matters: tag, then untagged data, then any cancel marks, leaving p at the next
        /// language tag or plain text.
        /// </summary>
        private void ParseOnePart( string s, ref int p, out string tag, out string data) {
            ReadTag( s, ref p, out tag);
            ReadData( s, ref p, out data);
            SkipCancelTags( s, ref p);
        }
    }
}
