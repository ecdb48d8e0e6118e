namespace ZalviRo.Core.Legacy
{
    public static class StringExtensions
    {
        /// <summary>Encloses s in the delimiter, doubling the delimiters it holds (ZalviRo.Data.Helper.QuoteString).</summary>
        public static string QuoteString(this string s, string delim)
        {
            return ZalviRo.Data.Helper.QuoteString(s, delim);
        }
    }
}
