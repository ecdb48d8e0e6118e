/*
 * Tests a string against three patterns and reports whether any matches: all digits, a name-like
 * token, or digits, one whitespace character and a name-like token.
 */
using System.Text.RegularExpressions;

namespace ZalviRo.RENRINO.Project
{
    public class ZalviRoDateTimeParameter
    {
        private static Regex[] _RegexSpecial = new Regex[] {
            new Regex(@"^[0-9]+$", RegexOptions.Compiled),
            new Regex(@"^[a-zA-Z_#ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ][a-zA-Z_#@ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ\.]*", RegexOptions.Compiled),
            new Regex(@"^[0-9]+\s[a-zA-Z_#ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ][a-zA-Z_#@ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ\.]*", RegexOptions.Compiled),
        };
        public static bool IsDisplaySpecial(string ToCheck)
        {
            // The last two patterns anchor only the start, so any trailing text still matches.
            for (int a = 0; a < _RegexSpecial.Length; a++)
                if (_RegexSpecial[a].Match(ToCheck).Captures.Count > 0)
                    return true;
            return false;
        }
    }
}
