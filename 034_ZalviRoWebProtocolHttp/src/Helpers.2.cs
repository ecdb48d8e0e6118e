namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using System.Security.Cryptography;

    public static class Helpers
    {
        /// <summary>
        /// Replace " by \" and \ by \\ (with \ the escape character of course).
        /// </summary>
        /// <param name="s">string to quote.</param>
        /// <returns>quoted s.</returns>
        public static string Quote(string s)
        {
            s = s.Replace(@"\", @"\\");
            s = s.Replace(@"""", @"\""");
            return s;
        }

        /// <summary>
        /// Removes the escapes added by Quote, in the reverse order. A sequence such as \\"
        /// unquotes differently from the input Quote would have produced it from.
        /// </summary>
        public static string Unquote(string s)
        {
            s = s.Replace(@"\""", @"""");
            s = s.Replace(@"\\", @"\");
            return s;
        }
    }
}
