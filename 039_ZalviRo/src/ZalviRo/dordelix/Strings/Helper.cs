/*
 * Null-tolerant string helpers, a recursive wildcard matcher, a substring that clamps its range
 * instead of throwing for out-of-range ends, and a conversion from UTF-8 bytes to string. The
 * Strings.Extensions methods forward to these.
 */
using System;
using System.Text;

namespace ZalviRo.dordelix.Strings
{
    // ReSharper disable once InconsistentNaming
    public static class Helper
    {

        public static string EmptyIfNull(string s)
        {
            if (null == s)
            {
                return string.Empty;
            }
            return s;
        }

        /// <summary>
        /// DBNull becomes empty only when checkDbNullToo is set; any other value uses its ToString.
        /// </summary>
        public static string EmptyIfNull(object obj, bool checkDbNullToo = false)
        {
            if (null == obj)
            {
                return string.Empty;
            }
            if (checkDbNullToo && (obj is DBNull))
            {
                return string.Empty;
            }
            return obj.ToString();
        }

        public static bool IsNullOrEmpty(string s)
        {
            if (null == s)
            {
                return true;
            }
            if (string.Empty == s)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks both strings and handles a Star by retrying the rest of the mask against each
        /// remaining suffix. Example: Like("abc","a*c") fails on "bc" and succeeds on "c". An empty
        /// name with an empty mask matches, but a non-empty name with an empty mask does not.
        /// </summary>
        public static bool Like(string Chn, string Mask, char Star, char QuestionMark)
        {
            bool Found = true;
            int ChnIdx = 0;
            int MaskIdx = 0;
            while (Found && ((ChnIdx < Chn.Length) && (MaskIdx < Mask.Length)))
            {
                if (Mask[MaskIdx] == QuestionMark)
                {
                    ChnIdx++;
                    MaskIdx++;
                }
                else
                {
                    // Consecutive stars are collapsed, and a star that ends the mask matches all
                    // remaining characters.
                    if (Mask[MaskIdx] == Star)
                    {
                        Found = false;
                        MaskIdx++;
                        while ((MaskIdx < Mask.Length) && (Mask[MaskIdx] == Star))
                            MaskIdx++;

                        if (MaskIdx == Mask.Length)
                            Found = true;
                        else
                            while (!Found && (ChnIdx < Chn.Length))
                            {
                                Found |= Like(Chn.Substring(ChnIdx), Mask.Substring(MaskIdx), Star, QuestionMark);
                                if (!Found)
                                    ChnIdx++;
                            }
                        // The recursive call has already judged the rest of the input, so both
                        // indexes are moved to the end to stop the outer loop.
                        ChnIdx = Chn.Length;
                        MaskIdx = Mask.Length;
                    }
                    else
                    if (Chn[ChnIdx] != Mask[MaskIdx])
                        Found = false;
                    else
                    {
                        ChnIdx++;
                        MaskIdx++;
                    }
                }
            }

            if (Found)
            {
                // When the name runs out first, only stars may be left in the mask:
                // Like("ab","ab*") is true and Like("ab","ab?") is false.
                if (MaskIdx != Mask.Length)
                {
                    while (Found && (MaskIdx < Mask.Length))
                    {
                        if (Mask[MaskIdx] != Star)
                            Found = false;
                        else
                            MaskIdx++;
                    }
                }
                else
                    if (ChnIdx < Chn.Length)
                    Found = false;
            }

            return Found;
        }

        public static bool Like(string Chn, string Mask)
        {
            return Like(Chn, Mask, '*', '?');
        }

        /// <summary>
        /// Example: "hello" with start 3 and length 10 gives "lo"; start 5 gives ""; start 6 gives
        /// "" instead of throwing.
        /// </summary>
        public static string SmartSubString(string s, Int32 startIndex, Int32 length)
        {
            Int32 sLen = s.Length;

            if (startIndex > sLen)
            {
                return string.Empty;
            }

            Int32 remainingLen = sLen - startIndex;

            if (remainingLen > length)
            {
                remainingLen = length;
            }

            // A negative length reaches this point and returns an empty string.
            if (remainingLen < 0)
            {
                // because of MaxValue-Conversion ...
                return string.Empty;
            }

            return s.Substring(startIndex, remainingLen);

        }
        public static string SmartSubString(string s, Int32 startIndex)
        {
            return SmartSubString(s, startIndex, Int32.MaxValue);
        }
        /// <summary>
        /// Converts the UTF-8 bytes to UTF-16 bytes, then decodes them.
        /// </summary>
        public static string UTF8BytesToString(byte[] utf8bytes)
        {
            byte[] bytesShortened = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, utf8bytes);
            return Encoding.Unicode.GetString(bytesShortened);
        }

    }
}
