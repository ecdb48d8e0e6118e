/*
 * Parses braced literals of the forms {ts '...'}, {d '...'} and {t '...'} into DateTime values.
 * The parser matches one of two compiled patterns, strict or permissive, and takes the first match
 * group that captured anything. That group's text (ts, d or t) picks the branch, and the numeric
 * parts sit in the groups just after it. A d value comes back at midnight, a t value on day 1 of
 * year 1, and input that matches no branch raises ArgumentException.
 */
using System;
using System.Text.RegularExpressions;

namespace ZalviRo.RENRINO.Output.Common
{
    internal class Ddi
    {
        private static Regex strictDdiStandardDateTimeRegEx = new Regex(strictDdiStandardDateTimePattern, RegexOptions.Compiled);
        private static Regex permissiveDdiStandardDateTimeRegEx = new Regex(permissiveDdiStandardDateTimePattern, RegexOptions.Compiled);

        /// <summary>
        /// Groups 1-8 belong to ts (tag, year, month, day, hour, minute, second, optional
        /// fraction), 9-12 to d and 13-16 to t. The parser reads values at offsets from the tag
        /// group, so this numbering must stay in step with those offsets.
        /// </summary>
        private const string strictDdiStandardDateTimePattern = @"^[{](?:([t][s])[ ][']([\d]{4})[-]([\d]{2})[-]([\d]{2})[ ]([\d]{2})[:]([\d]{2})[:]([\d]{2})[\.]?(.+)?['])|(?:([d])[ ][']([\d]{4})[-]([\d]{2})[-]([\d]{2})['])|(?:([t])[ ][']([\d]{2})[:]([\d]{2})[:]([\d]{2})['])[}]";
        /// <summary>
        /// Uses the same group numbering as the strict pattern, but allows text between the tag and
        /// the quote and any non-digits between parts. Parts may have one or two digits and the
        /// year up to four, while ts seconds still need exactly two.
        /// </summary>
        private const string permissiveDdiStandardDateTimePattern = @"^[{](?:([t][s])[ ][^']*[']([\d]{1,4})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{2})[^\d]*?.?(.+)?['])|(?:([d])[ ][^']*[']([\d]{1,4})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})['])|(?:([t])[ ][^']*[']([\d]{1,2})[^\d]*([\d]{1,2})[^\d]*([\d]{1,2})['])[}]";

        /// <summary>
        /// Uses the strict pattern; this is the overload the Google DataTable writer calls.
        /// </summary>
        internal static DateTime DdiStandardFormatToDateTime(string s)
        {
            return DdiStandardFormatToDateTime(s, strict: true);
        }

        internal static Regex GetRegExForDdiStandardDateTimeToDateTime(bool strict = true)
        {
            if (strict) return Ddi.strictDdiStandardDateTimeRegEx;
            else return Ddi.permissiveDdiStandardDateTimeRegEx;
        }

        internal static DateTime DdiStandardFormatToDateTime(string s, bool strict)
        {
            Regex regex = GetRegExForDdiStandardDateTimeToDateTime(strict);
            return DdiStandardFormatToDateTime(s, regex);
        }

        internal static DateTime DdiStandardFormatToDateTime(string s, Regex regex)
        {
            // When nothing matches, no group has captures, so the loop finds no tag and control
            // reaches the throw.
            Match m = regex.Match(s);
            for (int j = 1; j < m.Groups.Count; ++j)
            {
                Group g = m.Groups[j];
                if (g.Captures.Count > 0)
                {
                    // The first group with a capture is always a tag, because each branch's tag
                    // comes before its values. For {t '07:08:09'}, groups 1-12 are empty, group 13
                    // holds "t", and hours, minutes and seconds come from groups 14, 15 and 16.
                    string type = g.Captures[0].Value;
                    switch (type)
                    {
                        case "ts":
                            // TS 'YYYY-MM-DD HH:MM:SS[.NNN]'
                            int ms = 0;
                            // The fraction is cut to its first three characters, so ".1234567"
                            // becomes 123 ms, and a shorter one is padded, so ".5" gives 500 ms.
                            if (m.Groups.Count - 1 >= j + 7)
                            {
                                CaptureCollection cc = m.Groups[j + 7].Captures;
                                if (cc.Count > 0)
                                {
                                    string msStr = cc[0].Value;
                                    if (msStr.Length > 3) msStr = msStr.Substring(0, 3);
                                    msStr = msStr.PadRight(3, '0');
                                    ms = int.Parse(msStr);
                                }
                            }
                            // Parts that the permissive pattern lets through, such as month 13 or
                            // hour 25, make the DateTime constructor throw
                            // ArgumentOutOfRangeException.
                            return new DateTime(
                                int.Parse(m.Groups[j + 1].Captures[0].Value), // y
                                int.Parse(m.Groups[j + 2].Captures[0].Value), // m
                                int.Parse(m.Groups[j + 3].Captures[0].Value), // d
                                int.Parse(m.Groups[j + 4].Captures[0].Value), // h
                                int.Parse(m.Groups[j + 5].Captures[0].Value), // m
                                int.Parse(m.Groups[j + 6].Captures[0].Value), // s
                                ms // ms
                                );
                        case "d":
                            // D 'YYYY-MM-DD'
                            return new DateTime(
                                int.Parse(m.Groups[j + 1].Captures[0].Value), // y
                                int.Parse(m.Groups[j + 2].Captures[0].Value), // m
                                int.Parse(m.Groups[j + 3].Captures[0].Value)  // d
                                );
                        case "t":
                            // Time 'hh:mm:ss'
                            return new DateTime(1, 1, 1,
                                int.Parse(m.Groups[j + 1].Captures[0].Value), // h
                                int.Parse(m.Groups[j + 2].Captures[0].Value), // m
                                int.Parse(m.Groups[j + 3].Captures[0].Value)  // s
                                );
                        default:
                            break;
                    }
                }
            }

            throw new ArgumentException("Date/Time not recognized [" + s + "]");
        }
    }
}
