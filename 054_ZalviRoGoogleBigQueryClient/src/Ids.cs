/*
 * Decides whether characters and strings may be used as identifiers. The first character must be
 * an ASCII letter or underscore. Later characters of a path identifier may also be digits or
 * hyphens. Later characters of a column identifier may add digits but not hyphens.
 */
using System;
using System.Linq;

namespace ZalviRo.Google.BigQuery.Client
{
    public class Ids
    {
        static string allowedFirstCharsForID = @"abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_";
        /// <summary>
        /// Hyphen is accepted only here, so "my-set" passes as a path identifier but would be
        /// rewritten for a column.
        /// </summary>
        static string allowedCharsForPathID = allowedFirstCharsForID + @"-1234567890";
        static string allowedCharsForColumnID = allowedFirstCharsForID + @"1234567890";

        internal static bool IsCharAllowedForPathIdentifier(char c)
        {
            return allowedCharsForPathID.Contains(c);
        }
        internal static bool IsCharAllowedForColumnIdentifier(char c)
        {
            return allowedCharsForColumnID.Contains(c);
        }
        internal static bool IsCharAllowedForIdentifier1stChar(char c)
        {
            return allowedFirstCharsForID.Contains(c);
        }
        internal static bool IsValidPathIdentifier(string s)
        {
            // Rejecting null or empty first keeps the s[0] read below from failing.
            if (string.IsNullOrEmpty(s)) return false;
            if (!IsCharAllowedForIdentifier1stChar(s[0])) return false;

            for (int i = 1; i < s.Length; i++)
            {
                if (!IsCharAllowedForPathIdentifier(s[i])) return false;
            }

            return true;
        }

        /*
         * Column identifiers must contain only letters (a-z, A-Z), numbers (0-9), or underscores (_), and must start with a letter or underscore.
         * https://cloud.google.com/bigquery/query-reference#identifiers
         */
    }
}
