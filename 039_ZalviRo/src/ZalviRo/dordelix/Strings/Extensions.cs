/*
 * Extension methods on string and SecureString. Most of them forward to Strings.Helper. The rest
 * work by themselves: they zero a string's characters in place, copy between string and
 * SecureString, change encodings through UTF-8 byte arrays, and split text into quoted and
 * unquoted runs with their offsets. ToSecureString relies on Wipe, and ToNonSecureString clears
 * its own buffers before returning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace ZalviRo.dordelix.Strings
{
    // ReSharper disable once InconsistentNaming
    public static class Extensions
    {
        public static bool IsNullOrWhiteSpace(this string s)
        {
            return String.IsNullOrWhiteSpace(s);
        }

        public static string EmptyIfNull(this string s)
        {
            return Helper.EmptyIfNull(s);
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return Helper.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Wildcard match where Star matches any run of characters, including none, and
        /// QuestionMark matches exactly one; the match is case-sensitive.
        /// </summary>
        public static bool Like(this string s, string Mask, [DefaultValue('*')] char Star = '*', [DefaultValue('?')] char QuestionMark = '?')
        {
            return Helper.Like(s, Mask, Star, QuestionMark);
        }

        /// <summary>
        /// An empty value gives true because IndexOf returns 0 for it.
        /// </summary>
        public static bool Contains(this string s, string value, StringComparison comp)
        {
            return (s.IndexOf(value, comp) >= 0);
        }

        public static string SmartSubString(this string s, Int32 startIndex, Int32 length)
        {
            return Helper.SmartSubString(s, startIndex, length);
        }
        public static string SmartSubString(this string s, Int32 startIndex)
        {
            return Helper.SmartSubString(s, startIndex, Int32.MaxValue);
        }

        /// <summary>
        /// Overwrites the string's own characters with '\0'. By default an interned string is left
        /// untouched, since Zero has no flag bits.
        /// </summary>
        public static unsafe void Wipe(
            this string s
            , WipeBehavior wipeBehavior = WipeBehavior.Zero
           )
        {
            if (null == s)
            {
                return;
            }
            // String.IsInterned returns non-null only when an equal string is in the intern pool.
            if (null != String.IsInterned(s))
            {
                if ((wipeBehavior & WipeBehavior.AllowInterned) == 0)
                {
                    if ((wipeBehavior & WipeBehavior.ThrowIfInterned) != 0)
                    {
                        throw new Exception("Can't wipe an interned string. Specify WipeFlags.IgnoreInterned or WipeFlags.AllowInterned for the wipeFlags parameter to avoid this exception");
                    }
                    else
                    {
                        return;
                    }
                }
            }
                
            int length = s.Length;
            // Pinned so that the garbage collector cannot move the string while it is written
            // through the raw pointer.
            var pinned = GCHandle.Alloc(s, GCHandleType.Pinned);
            char* chars = (char*)((IntPtr)pinned.AddrOfPinnedObject());
            for (int i = 0; i < length; i++)
            {
                chars[i] = '\0';
            }
            pinned.Free();

        }

        /// <summary>
        /// A null s throws on s.Length; wipeSource uses the default behavior, so an interned source
        /// stays as it was.
        /// </summary>
        public static SecureString ToSecureString(this string s, bool wipeSource = false)
        {
            SecureString ss = new SecureString();
            for (int i = 0; i < s.Length; i++)
            {
                ss.AppendChar(s[i]);
            }
            if (wipeSource)
            {
                s.Wipe();
            }
            return ss;
        }

        /// <summary>
        /// Encodes to UTF-16 bytes, then converts those bytes to UTF-8.
        /// </summary>
        public static byte[] ToUTF8Bytes(this string s)
        {
            byte[] bytesShortened = Encoding.Unicode.GetBytes(s);
            return Encoding.Convert(Encoding.Unicode, Encoding.UTF8, bytesShortened);
        }

        /// <summary>
        /// Each UTF-8 byte is read back through Encoding.Default, so non-ASCII characters become
        /// several characters.
        /// </summary>
        public static string ToUTF8String(this string s)
        {
            return System.Text.Encoding.Default.GetString(s.ToUTF8Bytes());
        }

        static string UTF8BytesToString(byte[] utf8bytes)
        {
            return Helper.UTF8BytesToString(utf8bytes);
        }

        /// <summary>
        /// Encodes with Encoding.Default and decodes the bytes as UTF-8, the reverse path of
        /// ToUTF8String.
        /// </summary>
        public static string FromUTF8String(this string s)
        {
            return UTF8BytesToString(System.Text.Encoding.Default.GetBytes(s));
        }
        /// <summary>
        /// Index is the offset of Str in the source; a string element's Str keeps its delimiters
        /// and escape characters.
        /// </summary>
        public class StringElement
        {
            public bool IsString { get; set; }
            public int Index { get; set; }
            public string Str { get; set; }
        }

        /// <summary>
        /// Example with delimiter ' and escape \: a='x\'y' b gives non-string "a=" at 0, string
        /// "'x\'y'" at 2, and non-string " b" at 8. Empty input gives an empty list.
        /// </summary>
        public static IList<StringElement> SplitStringsAndNonStrings(
            this string sql
            , char[] stringDelimiters
            , char escapeChar = '\\')
        {
            IList<StringElement> result = new List<StringElement>();

            char currStringDelimiter = (char)0;

            bool escapeCharFound = false;

            int length = sql.Length;
            int i;
            int lastNonStringName = 0;
            int currStringNameIndex = 0;
            for (i = 0; i < length; i++)
            {
                char curr = sql[i];
                // The escape character counts only inside a string, and two in a row cancel each
                // other.
                if (curr == escapeChar) 
                {
                    if ((char)0 != currStringDelimiter)
                    {
                        if (escapeCharFound)
                        {
                            escapeCharFound = false;
                        }
                        else
                        {
                            escapeCharFound = true;
                        }
                    }
                }
                else
                {
                    // An escaped delimiter, or a different delimiter inside an open string, does
                    // not end the string.
                    if (stringDelimiters.Contains(curr))
                    {
                        if (escapeCharFound)
                        {
                            escapeCharFound = false;
                        }
                        else if (curr == currStringDelimiter)
                        {
                            currStringDelimiter = (char)0;
                            // The length includes the closing delimiter, so the element spans from
                            // the opening quote to the closing quote.
                            string str = sql.Substring(currStringNameIndex, i + 1 - currStringNameIndex);
                            // close a string
                            StringElement se = new StringElement();
                            se.IsString = true;
                            se.Index = currStringNameIndex;
                            se.Str = str;
                            result.Add(se);
                            // prepare for next string
                            currStringNameIndex = int.MaxValue;
                            // A string closing at the very end sets this to the length, so no
                            // empty trailing chunk is added.
                            lastNonStringName = i + 1;
                        }
                        else if ((char)0 == currStringDelimiter)
                        {
                            currStringDelimiter = curr;
                            currStringNameIndex = i;
                            if (i != lastNonStringName)
                            {
                                string str = sql.Substring(lastNonStringName, i - lastNonStringName);
                                StringElement se = new StringElement();
                                se.IsString = false;
                                se.Index = lastNonStringName;
                                se.Str = str;
                                result.Add(se);
                            }
                            // Held at MaxValue while a string is open; the closing branch sets it
                            // again.
                            lastNonStringName = int.MaxValue;
                        }
                    }
                    escapeCharFound = false;
                }
            }

            // last chunk
            if ((char)0 == currStringDelimiter)
            {
                // Unquoted text that remains after the last string is added as a final non-string
                // element.
                if (i != lastNonStringName)
                {
                    string str = sql.Substring(lastNonStringName, i - lastNonStringName);
                    StringElement se = new StringElement();
                    se.IsString = false;
                    se.Index = lastNonStringName;
                    se.Str = str;
                    result.Add(se);
                }
            }
            else
            {
                // An unterminated string becomes a string element that runs to the end of the
                // input.
                string str = sql.Substring(currStringNameIndex, i - currStringNameIndex);
                StringElement se = new StringElement();
                se.IsString = true;
                se.Index = currStringNameIndex;
                se.Str = str;
                result.Add(se);
            }

            return result;
        }

        public static IList<StringElement> SplitStringsAndNonStrings(
            this string sql
            , string stringDelimiters = "'"
            , char escapeChar = '\\')
        {
            return sql.SplitStringsAndNonStrings(
                stringDelimiters.ToCharArray()
                , escapeChar
                );
        }

        /// <summary>
        /// Copies the BSTR one UTF-16 unit at a time into a char array sized by SysStringLen, then
        /// clears the array and frees the BSTR whatever happens.
        /// </summary>
        public static string ToNonSecureString(this SecureString s)
        {
            string retval = string.Empty;
            IntPtr bstr = Marshal.SecureStringToBSTR(s);
            char[] cs = null;
            try
            {
                cs = new char[NativeMethods.SysStringLen(bstr)];
                int no = 0;
                int index = 0;
                while (true)
                {
                    Byte b1 = Marshal.ReadByte(bstr, index);
                    Byte b2 = Marshal.ReadByte(bstr, index + 1);
                    // Little-endian: for example, bytes 0x41 and 0x00 give 65, which is 'A'.
                    Int64 w = b1 + b2 * 256;
                    b1 = 0;
                    b2 = 0;
                    // The loop ends at the BSTR's terminating zero unit; an embedded zero ends it
                    // early and the rest of the array stays '\0'.
                    if (0 == w)
                    {
                        break;
                    }
                    cs[no++] = (char)w;
                    w = 0;
                    index += 2;
                }
                retval = new String(cs);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // ZeroFreeBSTR clears the unmanaged copy before freeing it, and the char array is
                // cleared after the string has been built.
                Marshal.ZeroFreeBSTR(bstr);
                if (cs != null)
                {
                    for (int i = 0; i < cs.Length; i++)
                    {
                        cs[i] = '\0';
                    }
                }
            }

            return retval;
        }

    }
}
