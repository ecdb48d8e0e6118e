using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZalviRo.Core.Bytes;

namespace ZalviRo.Core.Strings
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed. Suppression is OK here.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode", Justification = "Reviewed. Suppression is OK here.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]

    public static class Extensions
    {
        public static bool StartsWith(this string s, string [] searched)
        {
            foreach (var search in searched)
            {
                if (s.StartsWith(search))
                    return true;
            }
            return false;
        }
        public static bool Contains(this string s, string[] searched)
        {
            foreach (var search in searched)
            {
                if (s.Contains(search))
                    return true;
            }
            return false;
        }

        public static bool Contains(this string s, char[] searched)
        {
            foreach (var search in searched)
            {
                if (s.Contains(search))
                    return true;
            }
            return false;
        }

        public static bool ContainsOnly(this string s, string[] searched)
        {
            foreach (var search in searched)
            {
                if (!s.Contains(search))
                    return false;
            }
            return true;
        }

        public static bool ContainsOnly(this string s, char[] searched)
        {
            foreach (var search in searched)
            {
                if (!s.Contains(search))
                    return false;
            }
            return true;
        }


        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static string DefaultIfIsNullOrWhiteSpace(this string s, string defaultString)
        {
            if (s.IsNullOrWhiteSpace())
                return defaultString;
            return s;
        }

        private static string[] trueVals = new string[] { "true", "1", "yes" };
        private static string[] falseVals = new string[] { "false", "0", "no" };

        /// <summary>
        /// Empty or whitespace input returns defaultVal, or throws if there is none. Unparsable
        /// text returns defaultVal only when relaxedParse is set and a default exists; otherwise it
        /// throws.
        /// </summary>
        public static int ToInteger(this string s, int? defaultVal = null, bool relaxedParse = false)
        {
            int ret;
            if (string.IsNullOrWhiteSpace(s))
            {
                if (defaultVal == null)
                    throw BuildStringNotrecognizedInteger(true);

                return defaultVal.Value;
            }
            // Parsing uses the current culture, so group separators such as "1,000" follow the
            // machine's settings.
            s = s.Trim().ToLower();
            if (!int.TryParse(s, out ret))
            {
                if (!relaxedParse || defaultVal == null)
                    throw BuildStringNotrecognizedInteger(relaxedParse);

                return defaultVal.Value;
            }
            return ret;
        }

        public static long ToLong(this string s, long? defaultVal = null, bool relaxedParse = false)
        {
            long ret;
            if (string.IsNullOrWhiteSpace(s))
            {
                if (defaultVal == null)
                    throw BuildStringNotrecognizedInteger(true);

                return defaultVal.Value;
            }
            s = s.Trim().ToLower();
            if (!long.TryParse(s, out ret))
            {
                if (!relaxedParse || defaultVal == null)
                    throw BuildStringNotrecognizedInteger(relaxedParse);

                return defaultVal.Value;
            }
            return ret;
        }

        public static ulong ToULong(this string s, ulong? defaultVal = null, bool relaxedParse = false)
        {
            ulong ret;
            if (string.IsNullOrWhiteSpace(s))
            {
                if (defaultVal == null)
                    throw BuildStringNotrecognizedInteger(true);

                return defaultVal.Value;
            }
            s = s.Trim().ToLower();
            if (!ulong.TryParse(s, out ret))
            {
                if (!relaxedParse || defaultVal == null)
                    throw BuildStringNotrecognizedInteger(relaxedParse);

                return defaultVal.Value;
            }
            return ret;
        }

        public static double ToDouble(this string s, double? defaultVal = null, bool relaxedParse = false)
        {
            double ret;
            if (string.IsNullOrWhiteSpace(s))
            {
                if (defaultVal == null)
                    throw BuildStringNotrecognizedDouble(true);

                return defaultVal.Value;
            }
            s = s.Trim().ToLower();
            // double.TryParse uses the current culture, so "1.5" may fail where ',' is the decimal
            // separator.
            if (!double.TryParse(s, out ret))
            {
                if (!relaxedParse || defaultVal == null)
                    throw BuildStringNotrecognizedDouble(relaxedParse);

                return defaultVal.Value;
            }
            return ret;
        }

        public static bool ToBoolean(this string s, bool? defaultVal = null, bool relaxedParse = false)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                if (defaultVal == null)
                    throw BuildStringNotrecognizedBoolean(true);

                return defaultVal.Value;
            }
            s = s.Trim().ToLower();

            // Only "true", "1", "yes", "false", "0" and "no" are accepted, after trimming and
            // lowercasing. "Yes " therefore counts as true.
            if (trueVals.Contains(s))
                return true;

            if (falseVals.Contains(s))
                return false;

            if (!relaxedParse || defaultVal == null)
                throw BuildStringNotrecognizedBoolean(relaxedParse);

            return defaultVal.Value;
        }

        /// <summary>
        /// Parses a line following a CSV layout like: Adam, 26, "Michael, ""the slayer"" is his nickname"
        /// into a list of comma (and/or quotes) free strings
        /// </summary>
        /// <param name="line"></param>
        /// <param name="separator"></param>
        /// <param name="textQualifier"></param>
        /// <returns></returns>
        public static IEnumerable<string> ParseText(this string line, char separator = ' ', char textQualifier = '"')
        {
            // Null input yields no tokens. An empty string yields one empty token.
            if (line == null)
                yield break;

            char prevChar = '\0';
            char nextChar = '\0';
            char currChar = '\0';

            bool inString = false;

            StringBuilder token = new StringBuilder();
            for (int i = 0; i < line.Length; i++)
            {
                currChar = line[i];
                if (i > 0)
                    prevChar = line[i - 1];
                else
                    prevChar = '\0';

                if (i + 1 < line.Length)
                    nextChar = line[i + 1];
                else
                    nextChar = '\0';

                // Test for quote character                  
                if (currChar == textQualifier && (prevChar == '\0' || prevChar == separator || string.IsNullOrWhiteSpace(token.ToString())) && !inString)
                {
                    inString = true;
                }
                else if (currChar == textQualifier && nextChar == textQualifier && inString)
                {
                    token = token.Append(currChar);
                    i++;
                }
                else if (currChar == textQualifier && (nextChar == '\0' || nextChar == separator) && inString)
                {
                    inString = false;
                }
                else if (currChar == separator && !inString)
                {
                    yield return token.ToString();
                    token = token.Remove(0, token.Length);
                    continue;
                }
                else
                {
                    token = token.Append(currChar);
                }
            }
            yield return token.ToString();
        }



        private static FormatException BuildStringNotrecognizedInteger(bool becauseOfNullAndNoDefaultVal = false)
        {
            string toberet = "String was not recognized as a valid Integer";

            if (becauseOfNullAndNoDefaultVal)
                toberet += ", and no default value was provided";

            return new FormatException(toberet);
        }

        private static FormatException BuildStringNotrecognizedDouble(bool becauseOfNullAndNoDefaultVal = false)
        {
            string toberet = "String was not recognized as a valid Double";

            if (becauseOfNullAndNoDefaultVal)
                toberet += ", and no default value was provided or 'relaxed parse' is not enabled";

            return new FormatException(toberet);
        }

        private static FormatException BuildStringNotrecognizedBoolean(bool becauseOfNullAndNoDefaultVal = false)
        {
            string toberet = "String was not recognized as a valid Boolean (e.g: true, false, 1, 0, yes, no)";

            if (becauseOfNullAndNoDefaultVal)
                toberet += ", and no default value was provided";

            return new FormatException(toberet);
        }

        /// <summary>
        /// Determines whether the string matches the Chn criterias
        /// </summary>
        /// <param name="Chn">The chaine to test</param>
        /// <param name="Mask">The mask criterias string (can contains one or multiple star or questionMark wildcards)</param>
        /// <param name="Star">The star character to take into account in the mask string (default is '*')</param>
        /// <param name="QuestionMark">The question mark character to take into account in the mask string (default is '?')</param>
        /// <returns>True if the chaine matches the mask criterias, else false</returns>
        public static bool Like(this string s, string Mask, Char Star = '*', Char QuestionMark = '?')
        {
            return like(s, Mask, Star, QuestionMark);
        }

        /// <summary>
        /// Recursive wildcard matcher. '?' consumes exactly one character, a run of stars consumes
        /// zero or more, and every other character must match exactly, case included. For example,
        /// "abc" matches "a*c" and "a?c" but not "A*".
        /// </summary>
        private static bool like(string Chn, string Mask, Char Star, Char QuestionMark)
        {
            bool Ok = true;
            int ChainPos = 0;
            int MaskPos = 0;
            Ok = true;
            // The loop stops on the first mismatch, or when either the string or the mask runs
            // out.
            while (Ok && ChainPos < Chn.Length && MaskPos < Mask.Length)
            {
                // '?' never matches past the end, because the loop needs ChainPos < Chn.Length.
                // "ab" does not match "ab?".
                if (Mask[MaskPos] == QuestionMark)
                {
                    ChainPos = ChainPos + 1;
                    MaskPos = MaskPos + 1;
                }
                else if (Mask[MaskPos] == Star)
                {
                    Ok = false;
                    // ignore star when following another star
                    MaskPos = MaskPos + 1;
                    while (MaskPos < Mask.Length && Mask[MaskPos] == Star)
                    {
                        MaskPos = MaskPos + 1;
                    }

                    if (MaskPos == Mask.Length)
                    {
                        // star was last character in mask, force a match
                        Ok = true;
                    }
                    else
                    {
                        // find the first matching character
                        while (!(Ok) && ChainPos < Chn.Length)
                        {
                            Ok = like(Chn.Substring(ChainPos), Mask.Substring(MaskPos), Star, QuestionMark);
                            if (!(Ok))
                            {
                                ChainPos = ChainPos + 1;
                            }
                        }
                    }
                    // if the remainder of the string did not check out just break any more checks
                    ChainPos = Chn.Length;
                    MaskPos = Mask.Length;
                }
                else
                {
                    if (Chn[ChainPos] != Mask[MaskPos])
                    {
                        Ok = false;
                    }
                    else
                    {
                        ChainPos = ChainPos + 1;
                        MaskPos = MaskPos + 1;
                    }
                }
            }

            if (Ok)
            {
                // The string ran out first. The match holds only if everything left in the mask is
                // stars, so "ab" matches "ab**".
                if (MaskPos != Mask.Length)
                {
                    // Chn finished with Mask had not reached its end
                    // check if this is because of star or not
                    while (Ok && MaskPos < Mask.Length)
                    {
                        if (Mask[MaskPos] != Star)
                        {
                            Ok = false;
                        }
                        else
                        {
                            MaskPos = MaskPos + 1;
                        }
                    }
                }
                else if (ChainPos < Chn.Length)
                {
                    Ok = false;
                }
            }
            return Ok;
        }



        /// <summary>
        /// Determines whether the string matches the Chn criterias
        /// </summary>
        /// <param name="Chn">The chaine to test</param>
        /// <param name="Mask">One of the mask criterias string (can contains one or multiple star or questionMark wildcards)</param>
        /// <param name="Star">The star character to take into account in the mask string (default is '*')</param>
        /// <param name="QuestionMark">The question mark character to take into account in the mask string (default is '?')</param>
        /// <returns>True if the chaine matches on of the mask criterias, else false</returns>
        public static bool Like(this string s, string[] Masks, Char Star = '*', Char QuestionMark = '?')
        {
            foreach (var mask in Masks)
            {
                if (s.Like(mask, Star, QuestionMark))
                    return true;
            }
            return false;
        }



        /// <summary>
        /// Never throws on a start or length past the end; it returns what fits, or "". A negative
        /// startIndex still makes Substring throw. Example: "hello".SmartSubString(3, 10) gives
        /// "lo".
        /// </summary>
        public static string SmartSubString(this string s, int startIndex, int length)
        {
            int currentSize = s.Length;
            if (startIndex > currentSize)
                return string.Empty;
            int maxLength = currentSize - startIndex;
            if (maxLength > length)
                maxLength = length;

            if (maxLength < 0)
                return string.Empty;

            return s.Substring(startIndex, maxLength);
        }
        
        public static string SmartSubString(this string s, int startIndex)
        {
            return s.SmartSubString( startIndex, int.MaxValue);
        }

        /// <summary>
        /// Ensure that the string parameter has a unique reference in memory.
        /// This is particularly useful in areas where you know you're going to wipe the memory (See Wipe method), and can't take the chance to wipe interned strings.
        /// Example:
        /// for (int i=0;i&lt;5;i++)
        ///     myString = myString.EnsureUnique();
        ///     strBytes=myString.ToBytes();
        ///     Encryption(strBytes);
        ///     myString.Wipe();
        /// This trick allows for a unique reference to be created in memory for a value that would normally be interned at runtime. 
        /// In plain English, instead of using the unique-in-memory-reference string "password" provided by .NET runtime, it generates a string with a unique reference in memory with the same value ("password"), 
        /// that you can safely wipe afterwards without having to refer to/include all modules in the process.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String EnsureUnique(this string s)
        {
            // Hack to ensure a unique reference
            if (s == null)
                return null;
            // Concatenating and then cutting produces a new string instance, even for literals
            // that the runtime interns.
            return (" " + s).Substring(1);
        }

        /// <summary>
        /// Overwrites the string's characters in place through a pinned pointer. Every other
        /// reference to the same instance then reads NUL characters.
        /// </summary>
        public static void Wipe(this String s, WipeBehavior wipeBehavior = WipeBehavior.Zero)
        {
            if (s == null)
                return;

            // Check of the parameter is an interned string
            if (string.IsInterned(s) != null)
            {
                if ((wipeBehavior & WipeBehavior.AllowInterned)==0)
                {
                    if ((wipeBehavior & WipeBehavior.ThrowIfInterned) != 0)
                        throw new Exception("Can't wipe an interned string. Specify WipeFlags.IgnoreInterned or WipeFlags.AllowInterned for the wipeFlags parameter to avoid this exception");
                    else
                        return;
                }
            }
            int size = s.Length;
            unsafe
            {
                // Pinning stops the GC from moving the string while its characters are overwritten
                // through the raw pointer.
                var pin = GCHandle.Alloc(s, GCHandleType.Pinned);
                char* chars = (char*)pin.AddrOfPinnedObject();
                for (int i = 0; i < size; i++)
                    chars[i] = '\0';
                pin.Free();
            }
        }


        public static SecureString ToSecureString(this string s, bool wipeSource=false)
        {
            SecureString ss = new SecureString();

            for (int i = 0; i < s.Length; i++)
            {
                ss.AppendChar(s[i]);
            }
            // Runs after the SecureString is filled, so the copy is complete before the source is
            // cleared.
            if (wipeSource)
                Wipe(s);
            return ss;
        }

        public static string EmptyIfNull(this string s)
        {
            if (s == null)
                return string.Empty;
            return s;
        }


        public static string EmptyIfNullOrWhiteSpaces(this string s)
        {
            if (s.IsNullOrWhiteSpace())
                return string.Empty;
            return s;
        }

        /// <summary>
        /// Replaces every occurrence of oldValue with newValue, using the given comparison type to find the matches.
        /// You'd use this method over "String.Replace" because "String.Replace" has no overload taking a comparison type.
        /// </summary>
        /// <example>
        /// txt = "Everybody goes to the market"
        /// txt.Replace("GOES", "walks", StringComparison.CurrentCultureIgnoreCase);
        /// Will result in -> "Everybody walks to the market"
        /// </example>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <param name="comparisonType"></param>
        /// <returns></returns>
        public static string Replace(this string s, string oldValue, string newValue, StringComparison comparisonType)
        {
            // We could not use string.Replace here as it has no overload for a comparison
            // type. This comparison type is important for proper language handling.

            if (string.IsNullOrEmpty(oldValue))
                throw new ArgumentException("String cannot be of zero length.", "oldValue");

            // return the given value in certain cases
            if (string.IsNullOrWhiteSpace(s) || newValue == null)
                return s;

            // Replaces matches from left to right on a growing copy. The search restarts after the
            // inserted text, so the replacement is never scanned again. For example, "aa" with "a"
            // replaced by "ba" gives "baba".
            int foundAt;
            int startSearchFromIndex = 0;
            var inputIndexLength = oldValue.Length;
            var replaceStringLength = newValue.Length;

            while ((startSearchFromIndex < s.Length) && (foundAt = s.IndexOf(oldValue, startSearchFromIndex, comparisonType)) != -1)
            {
                var before = s.Substring(0, foundAt);
                var afterStart = foundAt + inputIndexLength;
                var afterLength = s.Length - foundAt - inputIndexLength;
                string after = string.Empty;
                if (afterLength > 0)
                    after = s.Substring(afterStart, afterLength);

                s = before + newValue + after;
                startSearchFromIndex = foundAt + replaceStringLength; // avoids an infinite loop
            }
            return s;
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source.IndexOf(toCheck, comp) >= 0;
        }

        /// <summary>
        /// https://en.wikipedia.org/wiki/List_of_file_signatures
        /// </summary>
        private static string rtfMagicNumber = "{\\rtf";

        public static bool StartsWithRtfMagicNumber(this string s)
        {
            return s.StartsWith(rtfMagicNumber);
        }

        public static string SampleRtfData = @"{\rtf1\ansi\ansicpg1252
{\fonttbl\f0\fswiss\fcharset0 Helvetica;}
{\colortbl;\red255\green255\blue255;\red0\green0\blue0;\red255\green255\blue255;}
\deftab720
\pard\pardeftab720\partightenfactor0

\f0\fs22 \cf2 \cb3 \expnd0\expndtw0\kerning0
\outl0\strokewidth0 \strokec2 SAMPLE_AUTHORIZATION_CODE}";

        public static string RtfToPlainText(this string rtfText)
        {
            // A RichTextBox is a Windows Forms control, so this needs a UI-capable thread and
            // creates a control on every call.
            using (var tmp = new RichTextBox() { Rtf = rtfText })
            {
                return tmp.Text;
            }

        }


        public static byte[] ToUTF8Bytes(this string s)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(s);
            return System.Text.Encoding.Convert(Encoding.Unicode, Encoding.UTF8, bytes);
        }

        public static string ToBase64String(this string s, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.UTF8;
            var stringbytes = encoding.GetBytes(s);
            return Convert.ToBase64String(stringbytes);
        }


        public static string ToBase64String(this string s, bool rfc7636Mode, Encoding encoding = null)
        {
            string ret = s.ToBase64String(encoding);
            if (rfc7636Mode)
            {
                ret = Rfc7636(ret);
            }
            return ret;
        }

        /// <summary>
        /// The base64url form used by RFC 7636: '=' padding is removed, '+' becomes '-', and '/'
        /// becomes '_'. Splitting on '=' keeps only the text before the first pad.
        /// </summary>
        private static string Rfc7636(string s)
        {
            // Remove the padding character, '=',    rfc7636 https://auth0.com/docs/api-auth/tutorials/authorization-code-grant-pkce
            s = s.Split('=')[0];
            // replace the + or / 
            s = s.Replace('+', '-');
            s = s.Replace('/', '_');
            return s;
        }

        public static string Base64ToBase64Url(this string base64String)
        {
            return Rfc7636(base64String);
        }

        /// <summary>
        /// URL: https://en.wikipedia.org/wiki/Base64
        /// Another variant, base64url, is used to encode data in filenames or URLs. This variant uses '-' and '_' as the last two characters to minimize the need for percent-encoding in URLs, where a + or / used to be a reserved characters (+ for encoding white space).
        /// https://base64.guru/standards/base64url
        /// </summary>
        /// <param name="base64UrlString"></param>
        /// <returns></returns>
        public static string Base64UrlToBase64(this string base64UrlString)
        {
            // add padding if not a modulo of 4
            string ret = base64UrlString;
            ret = ret.Replace("-", "+");
            ret = ret.Replace("_", "/");

            // Restores padding to a multiple of 4. For example, length 22 gives mod4 = 2 and two
            // '=' are added. A length with mod4 = 1 is not valid Base64 whatever padding is added.
            int mod4 = ret.Length % 4;
            if (mod4 > 0)
            {
                ret += new string('=', 4 - mod4);
            }
            return ret;
        }

        public static string FromBase64String(this string s, Encoding encoding = null)
        {
            var stringbytes = Convert.FromBase64String(s);
            if (encoding == null)
                encoding = Encoding.UTF8;

            return encoding.GetString(stringbytes);
        }

        public static byte[] FromBase64Bytes(this string s, Encoding encoding = null)
        {
            var stringbytes = Convert.FromBase64String(s);
            
            return stringbytes;
        }



        public static string ReplaceAll(this string s, string pattern, string replacementString, RegexOptions options = RegexOptions.CultureInvariant)
        {
            Regex substitutionRegex = new Regex(pattern, options);
            return substitutionRegex.Replace(s, replacementString);
        }
        public static string TrimIgnoreNull(this string s)
        {
            if (s == null)
                return null;
            return s.Trim();
        }

        public static string TrimRight (this string s, char[] charsToRemove)
        {
            if (s==null || charsToRemove == null)
            {
                return s;
            }
            int startItem = s.Length - 1;
            while (startItem >= 0 && charsToRemove.Contains(s[startItem]))
                startItem--; 

            s = s.Substring(0, startItem + 1);
            return s;
        }

        public static string TrimLeft(this string s, char[] charsToRemove)
        {
            if (s == null || charsToRemove == null)
            {
                return s;
            }
            int startItem = 0;
            while (startItem < s.Length && charsToRemove.Contains(s[startItem]))
                startItem++;

            s = s.Substring(startItem, s.Length - startItem);
            return s;
        }
        public static string Trim(this string s, char[] charsToRemove)
        {
            return s.TrimRight(charsToRemove).TrimLeft(charsToRemove);
        }

        private static char[] _crlfChars = new char[] { '\r', '\n' };
        public static string TrimRightCRLFs(this string s)
        {
            return s.TrimRight(_crlfChars);
        }
        public static string TrimLeftCRLFs(this string s)
        {
            return s.TrimLeft(_crlfChars);
        }
        public static string TrimCRLFs(this string s)
        {
            return s.Trim(_crlfChars);
        }
        
        public static string ReplaceCRLFs(this string s, string replacement = " ")
        {
            return s.TrimCRLFs().Replace("\r\n", replacement).Replace("\n", replacement).Replace("\r", replacement);
        }

       
        public static string ReplaceAccentedChars(this string s)
        {
            return s
                .ReplaceAll("[èéêë]", "e")
                .ReplaceAll("[ùúûü]", "u")
                .ReplaceAll("[ìíîï]", "i")
                .ReplaceAll("[àáâãäåª]", "a")
                .ReplaceAll("[ðòóôõö]", "o")
                .ReplaceAll("[ÈÉÊË]", "E")
                .ReplaceAll("[ÙÚÛÜ]", "U")
                .ReplaceAll("[ÌÍÏÎ]", "I")
                .ReplaceAll("[ÀÁÂÃÄÅ]", "A")
                .ReplaceAll("[ÔÒÓÔÕÖ]", "O")
                .ReplaceAll("[Š]", "S")
                .ReplaceAll("[Œ]", "OE")
                .ReplaceAll("[Æ]", "AE")
                .ReplaceAll("[œ]", "oe")
                .ReplaceAll("[æ]", "ae")
                .ReplaceAll("[Ž]", "Z")
                .ReplaceAll("[¸´‘’]", "'")
                .ReplaceAll("[“”]", "\"")
                .ReplaceAll("[•·]", ".")
                .ReplaceAll("[–—]", "-")
                .ReplaceAll("[˜]", " ")
                .ReplaceAll("[™]", "TM")
                .ReplaceAll("[š]", "s")
                .ReplaceAll("[ž]", "z")
                .ReplaceAll("[Ÿ¥Ý]", "Y")
                .ReplaceAll("[¡]", "!")
                .ReplaceAll("[¢]", "c")
                .ReplaceAll("[£]", "L")
                .ReplaceAll("[×¤]", "x")
                .ReplaceAll("[¦]", "|")
                .ReplaceAll("[§¶]", "$")
                .ReplaceAll("[¨]", "..")
                .ReplaceAll("[©]", "(c)")
                .ReplaceAll("[®]", "(r)")
                .ReplaceAll("[¼]", "1/4")
                .ReplaceAll("[½]", "1/2")
                .ReplaceAll("[¾]", "3/4")
                .ReplaceAll("[¿]", "?")
                .ReplaceAll("[Ç]", "C")
                .ReplaceAll("[¿]", "?")
                .ReplaceAll("[Ð]", "D")
                .ReplaceAll("[Ñ]", "N")
                .ReplaceAll("[Øø]", "0")
                .ReplaceAll("[Þ]", "P")
                .ReplaceAll("[ß]", "B")
                .ReplaceAll("[ç]", "c")
                .ReplaceAll("[ñ]", "n")
                .ReplaceAll("[÷]", "/")
                .ReplaceAll("[þ]", "p")
                .ReplaceAll("[ýÿ]", "y");
        }



        /// <summary>
        /// This method converts an even length hex string to a byte array
        /// </summary>
        /// <param name="s">The hex encoded string to convert</param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(this string s)
        {
            // Each byte takes two hex digits, so an odd length is rejected before any parsing.
            // Either case of the digits is accepted.
            int NumberChars = s.Length;
            if (NumberChars % 2 != 0)
                throw new ArgumentException("String length shoud be an even number");

            NumberChars /= 2;
            byte[] bytes = new byte[NumberChars];

            for (int i = 0; i < NumberChars; i++)
                bytes[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);

            return bytes;
        }

        /// <summary>
        /// This method converts an array of bytes to a hex-encoded string
        /// </summary>
        /// <param name="bytes">The bytes to convert to hex</param>
        /// <returns>The hex-encoded string</returns>
        public static string ByteArrayToHexString(this byte[] bytes)
        {
            // Encode byte array to c hex string
            var bytearr = new byte[1];
            StringBuilder str = new StringBuilder();
            for (int i = 0, l = bytes.Length; i < l; i++)
            {
                bytearr[0] = bytes[i];
                // BitConverter gives two uppercase digits per single byte with no dash, so {0x0A,
                // 0xFF} becomes "0AFF".
                str.Append(BitConverter.ToString(bytearr));
            }
            return str.ToString();
        }












        /// <summary>
        /// Returns the string value of a SecureString, it is take care of wipping the BSTR pointer to 0s .
        /// </summary>
        /// <param name="s"></param>
        /// <param name="noLongerSecure">The string equivalence of the SecureString. It can be deleted by wipping it, e.g: Extensions.Wipe(noLongerSecure)</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2101:SpecifyMarshalingForPInvokeStringArguments", MessageId = "0")]
        public static string ToNonSecureString(this SecureString s, out string noLongerSecure)
        {

            noLongerSecure = string.Empty;
            var ptr = Marshal.SecureStringToBSTR(s);
            char[] noLongerSecureChs = null;
            try
            {
                // The array is sized from the BSTR's own length prefix. The loop below stops early
                // at the first NUL character.
                noLongerSecureChs = new char[NativeMethods.SysStringLen(ptr)];

                Int64 i = 0;
                long j = 0;
                while (true)
                {

                    // Reads each UTF-16 code unit as a little-endian byte pair: low byte first,
                    // then high byte times 256.
                    byte b1 = Marshal.ReadByte(ptr, (int)i);
                    byte b2 = Marshal.ReadByte(ptr, (int)(i + 1));
                    Int64 raw = b1 + b2 * 256;
                    b1 = 0;
                    b2 = 0;
                    if (raw == 0)
                        break;
                    
                    noLongerSecureChs[j++] = (char)raw;
                    raw = 0;
                    i += 2;
                }
                // The resulting string is an ordinary managed copy that the caller must Wipe. Only
                // the BSTR and the temporary array are cleared here.
                noLongerSecure = new string(noLongerSecureChs);
            }
            catch (Exception)
            {
                throw;
            }

            finally
            {
                // ZeroFreeBSTR zeroes the unmanaged copy before freeing it, on success or failure.
                Marshal.ZeroFreeBSTR(ptr);

                // Wipe the array
                if (noLongerSecureChs != null)
                {
                    for (int i = 0; i < noLongerSecureChs.Length; i++)
                    {
                        noLongerSecureChs[i] = '\0';
                    }
                }
            }

            return noLongerSecure;
        }
        public static string ToNonSecureString(this SecureString s)
        {
            string noLongerSecure;
            ToNonSecureString(s, out noLongerSecure);
            return noLongerSecure;
        }


        /// <summary>
        /// Passes through a plain string, which is wiped in finally even if building the new
        /// SecureString fails.
        /// </summary>
        public static SecureString Clone(this SecureString ss)
        {
            string str = null;
            try
            {
                str = ss.ToNonSecureString();
                return str.ToSecureString();
            }
            finally
            {
                if (str != null)
                {
                    str.Wipe();
                }
            }
        }

        /// <summary>
        /// Uses culture-sensitive string.CompareTo on the decoded values. Both temporary plain
        /// copies are wiped, even if a decode throws.
        /// </summary>
        public static int CompareTo(this SecureString x, SecureString y)
        {
            string xStr = null;
            string yStr = null;
            try
            {
                xStr = x.ToNonSecureString();
                yStr = y.ToNonSecureString();
                return xStr.CompareTo(yStr);
            }
            finally
            {
                if (xStr != null)
                {
                    xStr.Wipe();
                }
                if (yStr != null)
                {
                    yStr.Wipe();
                }
            }
        }
        public static int CompareTo(this SecureString x, string yStr)
        {
            string xStr = null;
            try
            {
                xStr = x.ToNonSecureString();
                return xStr.CompareTo(yStr);
            }
            finally
            {
                if (xStr != null)
                {
                    xStr.Wipe();
                }
            }
        }
        public static int CompareTo(this string x, SecureString y)
        {
            // Negated so the sign matches the order (x, y). int.MinValue cannot occur here,
            // because CompareTo returns small values.
            return -y.CompareTo(x);
        }

        public static string ToBase64String(this SecureString s, Encoding encoding = null)
        {
            string str = s.ToNonSecureString();
            try
            {
                if (encoding == null)
                    encoding = Encoding.UTF8;

                return Convert.ToBase64String(encoding.GetBytes(str));
            }
            finally
            {
                str.Wipe();
            }
        }
        public static SecureString FromBase64SecureString(this SecureString s, Encoding encoding = null)
        {
            if (s == null)
                return null;
            string str = null;
            try
            {
                str = s.ToNonSecureString();
                return FromBase64String(str , encoding).ToSecureString();
            }
            finally
            {
                if (str != null)
                {
                    str.Wipe();
                }
            }
        }

        /// <summary>
        /// Wipe should always be set to true in prod!!! (It's false by default only because VS's javascript editor start complaining)
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encoding"></param>
        /// <param name="wipe"></param>
        /// <returns></returns>
        public static SecureString ToBase64SecureString(this string s, Encoding encoding = null, bool wipe = false)
        {
            string sToBeWiped = null;
            try
            {
                sToBeWiped = s.ToBase64String(encoding);
                return sToBeWiped.ToSecureString(wipe);
            }
            finally
            {
                if (sToBeWiped != null)
                {
                    sToBeWiped.Wipe();
                }
                if (wipe)
                {
                    s.Wipe();
                }
            }
        }

        /// <summary>
        /// Wipe should always be set to true in prod!!! (It's false by default only because VS's javascript editor start complaining)
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encoding"></param>
        /// <param name="wipe"></param>
        /// <returns></returns>
        public static SecureString FromBase64String2(this string s, Encoding encoding = null, bool wipe = false)
        {
            // An invalid Base64 input throws here, before there is any buffer that would need
            // wiping.
            var stringbytes = Convert.FromBase64String(s);
            try
            {
                if (encoding == null)
                    encoding = Encoding.UTF8;

                return encoding.GetString(stringbytes).ToSecureString(wipe);
            }
            finally
            {
                stringbytes.Wipe();
            }
        }



        //Tricks to ensure conversion between int and enum. See http://stackoverflow.com/a/351988
        public static TEnum ToEnum<TEnum>(this string s, TEnum defaultValue, bool throwOnInvalidOption = true, bool allowEmptyString = true)
            where TEnum : struct, IConvertible
            => s.ToEnum<TEnum, TEnum>(defaultValue, throwOnInvalidOption, allowEmptyString);

        /// <summary>
        /// A numeric string is converted directly, even if no member has that value, so "42" passes
        /// unchecked. Names are parsed case-insensitively as TEnumToParse and then converted by
        /// value to TEnum. Whitespace with allowEmptyString false falls into parsing and hits the
        /// unknown-value path.
        /// </summary>
        public static TEnum ToEnum<TEnum, TEnumToParse>(this string s, TEnum defaultValue, bool throwOnInvalidOption = true, bool allowEmptyString = true)
            where TEnum : struct, IConvertible
            where TEnumToParse : struct, IConvertible
        {
            TEnum ret;
            if (string.IsNullOrWhiteSpace(s) && allowEmptyString == true)
            {
                ret = defaultValue;
                return ret;
            }
            int i;
            if (int.TryParse(s, out i))
                ret = (TEnum)Enum.ToObject(typeof(TEnum), i);
            else
            {
                ret = defaultValue;
                TEnumToParse temp;
                // When parsing fails and throwOnInvalidOption is false, defaultValue is returned.
                if (Enum.TryParse(s, true, out temp))
                    ret = (TEnum)Enum.ToObject(typeof(TEnum), temp);
                else if (throwOnInvalidOption)
                    throw new Exception("Unknown value [" + s + "] for enum of type [" + typeof(TEnum).FullName + "]");
            }
            return ret;
        }
    }
}
