using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace DVBLL
{
    /// <summary>The query-string arguments of a run of a menu item (output, sheet and cell, language, cache, paging).</summary>
    public static partial class DVQS
    {
        public const string SheetNameKey = "__sh";
        public const string CellKey = "__c";
        public const string CacheTimeoutKey = "__ct";
        public const string PageNumberKey = "__pg";
        public const string SaveOutputKey = "__so";
        public const string ParamValueOptionsKey = "__pvo";
        /// <summary>The id each request of Query.ashx gets: it is not part of the run it asks for.</summary>
        public const string RequestIdKey = "__reqId";
        // WebQuery.ashx's own switches ("1": the Atom feed / the Google data table of the item)
        public const string AtomFeedKey = "atom";
        public const string GoogleDataTableKey = "gdt";

        /// <summary>Which value a parameter takes when the request gives none.</summary>
        public enum ParamValueOptions
        {
            DefaultValuesNotMandatory,
            FirstValue
        }

        public static string GetOptions(NameValueCollection qs) { return Get(qs, OptionsKey); }
        public static string GetSheetName(NameValueCollection qs) { return Get(qs, SheetNameKey); }
        public static string GetCell(NameValueCollection qs) { return Get(qs, CellKey); }
        public static string GetLanguage(NameValueCollection qs) { return Get(qs, LanguageKey); }
        public static string GetExec(NameValueCollection qs) { return Get(qs, ExecKey); }
        public static string GetAtomFeed(NameValueCollection qs) { return Get(qs, AtomFeedKey); }
        public static string GetGoogleDataTable(NameValueCollection qs) { return Get(qs, GoogleDataTableKey); }
        public static string GetSaveOutput(NameValueCollection qs) { return Get(qs, SaveOutputKey); }
        public static void SetSaveOutput(NameValueCollection qs, string value) { Set(qs, SaveOutputKey, value); }
        public static void RemoveFormat(NameValueCollection qs) { Set(qs, FormatKey, null); }

        /// <summary>Minutes the browser may keep the output; 0 (also when absent or not a number): not at all.</summary>
        public static int GetCacheTimeout(NameValueCollection qs)
        {
            int minutes;
            return int.TryParse(Get(qs, CacheTimeoutKey), out minutes) ? minutes : 0;
        }

        /// <summary>The page of a paged output; 0 (also when absent): the output itself.</summary>
        public static int GetPageNumber(NameValueCollection qs)
        {
            int page;
            return int.TryParse(Get(qs, PageNumberKey), out page) ? page : 0;
        }

        public static ParamValueOptions? GetParamValueOptions(NameValueCollection qs)
        {
            ParamValueOptions value;
            return Enum.TryParse(Get(qs, ParamValueOptionsKey), out value) ? value : (ParamValueOptions?)null;
        }

        public static void SetParamValueOptions(NameValueCollection qs, ParamValueOptions value) { Set(qs, ParamValueOptionsKey, value.ToString()); }

        /// <summary>True when a parameter's value is the web query's request for it (SetWebQueryParam).</summary>
        public static bool ContainsWebQueryParam(NameValueCollection qs)
        {
            return qs.AllKeys.Any(k => k != null && k.StartsWith(ParamKeyPrefix) && qs[k] == "[\"" + k + "\",\"" + k + "\"]");
        }

        /// <summary>True when the request gives a value for one of the parameters.</summary>
        public static bool ContainsEndUserParameters(NameValueCollection qs)
        {
            return qs.AllKeys.Any(k => k != null && k.StartsWith(ParamKeyPrefix));
        }

        /// <summary>The query string without the id of the request: the same run asked twice has the same key.</summary>
        public static NameValueCollection CleanupQS(NameValueCollection qs)
        {
            NameValueCollection cleaned = HttpUtility.ParseQueryString(string.Empty);
            foreach (string key in qs.AllKeys)
                if (key != RequestIdKey)
                    foreach (string value in qs.GetValues(key) ?? new string[] { null })
                        cleaned.Add(key, value);
            return cleaned;
        }
    }
}
