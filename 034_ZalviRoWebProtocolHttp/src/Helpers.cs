/*
 * Escapes backslashes before quotes so the inserted escapes are not doubled; Unquote undoes the
 * steps in reverse.
 */
using System;

namespace ZalviRo.Web.Protocol.Http
{
	public static class Helpers
	{
		public static string Quote(string s)
		{
			s = s.Replace("\\", @"\\");
			s = s.Replace("\"", "\\\"");
			return s;
		}

		public static string Unquote(string s)
		{
			s = s.Replace("\\\"", "\"");
			s = s.Replace(@"\\", "\\");
			return s;
		}
	}
}
