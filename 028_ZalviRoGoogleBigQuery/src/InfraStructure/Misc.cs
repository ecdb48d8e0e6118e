using System;
using System.Globalization;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    public static class Misc
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A time from the API (seconds or milliseconds since 1970-01-01 UTC, as text) as a local
        /// DateTime; null or empty gives null. In Auto mode a value above 1e11 is taken for
        /// milliseconds, and the mode found is kept for the next values.
        /// </summary>
        public static DateTime? GoogleDT2DotNetDT(string s, ref GoogleDT2DotNetDTMode mode)
        {
            if (string.IsNullOrEmpty(s)) return null;
            double v = double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (mode == GoogleDT2DotNetDTMode.Auto)
                mode = Math.Abs(v) > 1e11 ? GoogleDT2DotNetDTMode.Milliseconds : GoogleDT2DotNetDTMode.Seconds;
            return (mode == GoogleDT2DotNetDTMode.Milliseconds ? epoch.AddMilliseconds(v) : epoch.AddSeconds(v)).ToLocalTime();
        }

        public static DateTime? GoogleDT2DotNetDT(string s, GoogleDT2DotNetDTMode mode)
        {
            return GoogleDT2DotNetDT(s, ref mode);
        }
    }
}
