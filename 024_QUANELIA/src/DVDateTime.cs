/*
 * Decides whether a display string is special by trying three patterns in turn: digits only, a
 * name that starts with a letter, underscore or #, or digits followed by whitespace and such a
 * name.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace QUANELIA
{
	
	[Guid("176DF28C-8323-4862-ACA5-CBEB92160F3B")]
	[ComVisible(true)]
	public class DVDateTime : IDVDateTime
	{
        static Regex[] _RegexSpecial = { new Regex(@"^[0-9]+$", RegexOptions.Compiled),// do not accept only digit to avoid confusion with AsciiService because of code source 403
			new Regex(@"^[a-zA-Z_#ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ][a-zA-Z_#@ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ\.]*", RegexOptions.Compiled),
			new Regex(@"^[0-9]+\s[a-zA-Z_#ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ][a-zA-Z_#@ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜáíóúñÑ\.]*", RegexOptions.Compiled)
		};

		public bool IsDisplaySpecial(string ToCheck)
		{
			for (int i = 0; i < _RegexSpecial.Length; i++)
			{
				Match m = _RegexSpecial[i].Match(ToCheck);
				// The second and third patterns are anchored only at the start, so trailing
				// characters still match; the first pattern that matches returns true.
				if (m.Captures.Count != 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
