using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.dordelix.Strings
{

    public static class Extensions
    {

        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }
        public static string EmptyIfNull(this string s)
        {
            return Helper.EmptyIfNull(s);
        }
        public static bool IsNullOrEmpty(this string s)
        {
            return Helper.IsNullOrEmpty(s);
        }
        public static bool Like(this string s, string Mask, char Star = '*', char QuestionMark = '?')
        {
            return Helper.Like(s, Mask, Star, QuestionMark);
        }
        /// <summary>
        /// The empty string as value always matches, because IndexOf returns 0 for it.
        /// </summary>
        public static bool Contains(this string s, string value, StringComparison comp)
        {
            return (s.IndexOf(value, comp) >= 0);
        } // Contains
        public static string SmartSubString(this string s, Int32 startIndex, Int32 length)
        {
            return Helper.SmartSubString(s, startIndex, length);
        }
        public static string SmartSubString(this string s, Int32 startIndex)
        {
            return Helper.SmartSubString(s, startIndex, int.MaxValue);
        }

        /// <summary>
        /// See: http://stackoverflow.com/questions/622829/can-you-destroy-a-net-string-object-securely
        ///
        /// The CLR probably creates other copies of the string for various reasons (for example, it will make copies of accessed fields to improve performance).  I see no practical reliable way to wipe a string, so just don't use strings, use SecureString instead.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="wipeBehavior"></param>
        public static unsafe void Wipe(this string s, WipeBehavior wipeBehavior = WipeBehavior.Zero)
        {

            if (s == null)
                return;
            // Interned strings are shared by every use of the same literal, so they are skipped
            // unless AllowInterned is set. They throw instead when ThrowIfInterned is set.
            if (string.IsInterned(s) != null && (wipeBehavior & WipeBehavior.AllowInterned) == 0)
            {      // Can't wipe interned strings
                if ((wipeBehavior & WipeBehavior.ThrowIfInterned) != 0)
                    throw new Exception("Can't wipe an interned string. Specify WipeFlags.IgnoreInterned or WipeFlags.AllowInterned for the wipeFlags parameter to avoid this exception");
                else
                    return; // skip it
            }

            int theLength = s.Length;
            // Pins the string so the garbage collector cannot move it while its characters are
            // overwritten through the raw pointer.
            GCHandle gch = GCHandle.Alloc(s, GCHandleType.Pinned);
            var ptr = (char*)(void*)gch.AddrOfPinnedObject();
            // Overwrites in place. Every reference to this instance then sees a string of the same
            // length made of NUL characters.
            for (int i = 0; i < theLength; i++)
                ptr[i] = '\0';
            gch.Free();

        }

        /// <summary>
        /// Copies characters one by one into a new SecureString. If wipeSource is set, s is then
        /// wiped with Wipe's default behavior.
        /// </summary>
        public static SecureString ToSecureString(this string s, bool wipeSource = false)
        {
            var ss = new SecureString();
            for (int i = 0; i < s.Length; i++)
                ss.AppendChar(s[i]);
            if (wipeSource)
                s.Wipe();
            return ss;
        }
        public static byte[] ToUTF8Bytes(this string s)
        {
            var unicodeBytes = Encoding.Unicode.GetBytes(s);
            return Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeBytes);
        }
        public static string ToUTF8String(this string s)
        {
            // Reads the UTF-8 bytes back through the system default code page. FromUTF8String
            // applies the inverse steps.
            return Encoding.Default.GetString(s.ToUTF8Bytes());
        }
        private static string UTF8BytesToString(byte[] utf8bytes)
        {
            return Helper.UTF8BytesToString(utf8bytes);
        }
        public static string FromUTF8String(this string s)
        {
            return Extensions.UTF8BytesToString(Encoding.Default.GetBytes(s));
        }
        public class StringElement
        {
            public bool IsString { get; set; }
            public int Index { get; set; }
            public string Str { get; set; }
        }
        /// <summary>
        /// Splits text into quoted and unquoted pieces; quoted pieces keep their delimiters and
        /// Index is each piece's start in sql. Example: "a='x' b" with delimiter ' gives "a=" at 0,
        /// "'x'" at 2 and " b" at 5.
        /// </summary>
        public static IList<StringElement> SplitStringsAndNonStrings(this string sql, char[] stringDelimiters, char escapeChar = '\\')
        {
            bool debug = false;

            var retVal = new List<StringElement>();
            var inString = '\0';
            bool isEscaped = false;
            int iLen = sql.Length;
            int i;
            int iStartString = 0;
            int iStartNonString = 0;

            for (i = 0; i < iLen; i++)
            {
                char c = sql[i];

                // The escape character counts only inside a string; outside it is ordinary text.
                // Two escapes in a row cancel each other.
                if (c == escapeChar)
                {
                    if (inString != '\0')
                    {
                        if (isEscaped) // the previous was escaped, so we have an even number of escape characters, and thus, this one is not escaped. Since the previous char is part of the string, could still escape the string delimter (if hits a wacked case).
                            isEscaped = false;
                        else
                            isEscaped = true;   // set flag so we know next character is escaped
                    }
                } // if (c == escapeChar)
                else if (stringDelimiters.Contains(c))
                {
                    if (isEscaped) // current character could be a string terminator, but it's escaped, so reset flag
                    {
                        isEscaped = false;
                    }
                    else
                    {
                        // A string closes only on the same delimiter that opened it, so other
                        // delimiters inside it are plain content.
                        if (c == inString)
                        {               // in a string, and found another one.
                            inString = '\0';   // we're done with this string
                            //  add to return list.
                            string s = sql.Substring(iStartString, i + 1 - iStartString);
                            var t = new StringElement { IsString = true, Index = iStartString, Str = s };
                            retVal.Add(t);
                            // MaxValue marks that no string is in progress; the next opening
                            // delimiter sets a real start.
                            iStartString = Int32.MaxValue;
                            iStartNonString = i + 1;
                        }
                        else if (inString == '\0')
                        {      // not in a string, so let's note the location of this new string.
                            // Opening delimiter: remembers which character must close it and
                            // flushes pending unquoted text. Adjacent strings produce no empty
                            // piece between them.
                            inString = c;
                            iStartString = i;       // index of the start of the string's delimiter.
                            // Add the current nonstring to our return list, if it is not empty
                            if (i != iStartNonString)
                            {
                                string s = sql.Substring(iStartNonString, i - iStartNonString);
                                var t = new StringElement { IsString = false, Index = iStartNonString, Str = s };
                                retVal.Add(t);
                            }
                            iStartNonString = Int32.MaxValue;
                        }
                    }
                } // else if (stringDelimiters.Contains(c))
                else
                    isEscaped = false;   // an ordinary character consumes any pending escape
            } // for (i = 0; i < iLen; i++)

            // handle case when end of string hit, but no string terminator found, so we haven't added the non-string to retVal yet
            // and the case where we're in an unterminated string.
            if (inString == '\0' && i != iStartNonString)
            {
                // Trailing unquoted text, or the whole input if it held no delimiter. Empty input
                // yields an empty list.
                string s = sql.Substring(iStartNonString, i - iStartNonString);
                var t = new StringElement { IsString = false, Index = iStartNonString, Str = s };
                retVal.Add(t);

            }
            if (inString != '\0')
            {
                // An unterminated string is still returned as a quoted piece, running from its
                // opening delimiter to the end of the input.
                string s = sql.Substring(iStartString, i - iStartString);
                var t = new StringElement { IsString = true, Index = iStartString, Str = s };
                retVal.Add(t);
            }

            // When debug is set, checks that the pieces concatenate back to the input exactly.
            if (debug)
            {
                var sb = new StringBuilder();
                foreach (var item in retVal)
                    sb.Append(item.Str);
                if (sql != sb.ToString())
                {
                    throw new ApplicationException("SplitStringsAndNonStrings failed.");
                }
            }

            return retVal;

        }
        /// <summary>
        /// Each character of stringDelimiters is a separate delimiter; the default is the single
        /// quote.
        /// </summary>
        public static IList<StringElement> SplitStringsAndNonStrings(this string sql, string stringDelimiters = "'", char escapeChar = '\\')
        {
            return sql.SplitStringsAndNonStrings(stringDelimiters.ToCharArray(), escapeChar);
        }
        public static string ToNonSecureString(this SecureString s)
        {
            var retVal = string.Empty; // create a clear string buffer
            //
            // Marshal.SecureStringToGlobalAllocUnicode() and 
            // Marshal.SecureStringToCoTaskMemUnicode() are other options but neither guarantee ZERO memory. 
            //
            IntPtr ss = Marshal.SecureStringToBSTR(s); // unwrap the secure string and stuff it into the BSTR
            char[] c = null;        // and create a clear copy
            try
            {
                // Sized from the BSTR length prefix.
                c = new char[NativeMethods.SysStringLen(ss)];
                var i = 0;      // index into the clear copy
                var j = 0;      // index into the BSTR
                while (true)
                {
                    // Each UTF-16 code unit is two bytes, low byte first, so value = low + 256 *
                    // high.
                    var lb = Marshal.ReadByte(ss, j);    // low byte from the BSTR buffer
                    var hb = Marshal.ReadByte(ss, j + 1);   // high byte is the second byte
                    long l = lb + (hb * 256);
                    lb = 0;
                    hb = 0;                              // and obliterate the bytes we stored
                    // Stops at the first NUL code unit, which the BSTR terminator guarantees.
                    // Slots of c not reached stay NUL in the result.
                    if (l == 0) break;              // end-of-string BOS
                    c[i++] = (char)l;                   // build the clear string: c
                    l = 0;                       // and obliterate the char we stored
                    j += 2;                             // next character of BSTR buffer; watch out for little endianness
                }
                //
                // Create a string that's backed by the clear copy
                //
                retVal = new string(c);
                return retVal;
            }
            catch
            {
                throw;
            }
            finally
            {
                //
                // free the BSTR: zeros any memory used by the BSTR before giving it back - in case another app. requests
                // memory...perhaps not perfect: other copies are likely left around.
                //
                Marshal.ZeroFreeBSTR(ss);
                // Clears the temporary array. The returned string was built from a copy of it and
                // is unaffected.
                if (c != null)
                {
                    for (int i = 0; i < c.Length; i++)
                        c[i] = (char)0;
                }
            }             // End of Try-Catch

        } // function ToNonSecureString

    } // class Extensions


    public static class Helper
    {
        public static string EmptyIfNull(string s)
        {
            if (s == null)
                return string.Empty;
            return s;
        }
        /// <summary>
        /// Returns obj.ToString(). Null gives empty, and so does DBNull when checkDbNullToo is set.
        /// </summary>
        public static string EmptyIfNull(object obj, bool checkDbNullToo = false)
        {
            if (obj == null)
                return string.Empty;
            if (checkDbNullToo && obj is System.DBNull)
                return string.Empty;
            return obj.ToString();
        }

        public static bool IsNullOrEmpty(string s)
        {
            if (s == null) return true;
            if (string.Empty == s) return true;
            return false;
        }

        /// <summary>
        /// Wildcard match of all of Chn against Mask: Star matches any run, including none, and
        /// QuestionMark matches exactly one character. Example: "report.txt" matches "r*.t?t" but
        /// not "r*.doc".
        /// </summary>
        public static bool Like(string Chn, string Mask, char Star, char QuestionMark)
        {
            bool retVal = true;
            Int32 chnIndex = 0, maskIndex = 0;
            while (retVal && (chnIndex < Chn.Length && maskIndex < Mask.Length))
                if (Mask[maskIndex] == QuestionMark)
                {
                    chnIndex++; maskIndex++;
                }
                else if (Mask[maskIndex] == Star)
                {
                    // Collapses repeated stars. A trailing star matches the rest; otherwise the
                    // remaining mask is tried recursively at each later position in Chn.
                    retVal = false; maskIndex++;
                    while (maskIndex < Mask.Length && Mask[maskIndex] == Star) maskIndex++;
                    if (maskIndex == Mask.Length)
                    {
                        retVal = true;
                    }
                    else while (!retVal && chnIndex < Chn.Length)
                        {
                            retVal = Like(Chn.SmartSubString(chnIndex), Mask.SmartSubString(maskIndex), Star, QuestionMark);
                            if (!retVal)
                                chnIndex += 1;
                        }
                    // The recursive call has already decided the remainder. Both indices jump to
                    // their ends to stop the loop and pass the final checks unchanged.
                    chnIndex = Chn.Length; maskIndex = Mask.Length;
                }
                else if (Chn[chnIndex] != Mask[maskIndex])
                    retVal = false;
                else
                {
                    chnIndex++; maskIndex++;
                }
            // Leftover mask may only be stars, and leftover text after the mask is used up fails.
            // Example: "ab" matches "ab**"; "abc" does not match "ab".
            if (retVal)
                if (maskIndex != Mask.Length)
                {
                    while (retVal && maskIndex < Mask.Length)

                        if (Mask[maskIndex] != Star)
                            retVal = false;
                        else
                            maskIndex++;
                }
                else if (chnIndex < Chn.Length)
                    retVal = false;
            return retVal;
        }
        
        public static bool Like(string Chn, string Mask)
        {
            return Like(Chn, Mask, '*', '?');
        }

        /// <summary>
        /// Clamps instead of throwing: a start past the end or a negative length gives empty, and
        /// length is cut to what remains. Example: ("abc", 1, 10) gives "bc".
        /// </summary>
        public static string SmartSubString(string s, Int32 startIndex, Int32 length)
        {
            Int32 len = s.Length;
            if (startIndex > len)
                return string.Empty;
            Int32 remaining = len - startIndex;
            if (remaining > length)
                remaining = length;
            if (remaining < 0)
                return string.Empty;
            return s.Substring(startIndex, remaining);
        }
        public static string SmartSubString(string s, Int32 startIndex)
        {
            return SmartSubString(s, startIndex, Int32.MaxValue);
        }
        /// <summary>
        /// Inverse of ToUTF8Bytes.
        /// </summary>
        public static string UTF8BytesToString(byte[] utf8bytes)
        {
            var unicodebytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, utf8bytes);
            return Encoding.Unicode.GetString(unicodebytes);
        }
    }   // Helper
}   // namespace
