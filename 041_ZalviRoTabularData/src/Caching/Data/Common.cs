/*
 * Reads and strips the special caching entries from a parameter set. Each method looks up its key,
 * converts the value, then removes the key from the Values dictionary, so later steps such as key
 * building no longer see it. The key strings are the same as the special field names declared in
 * FieldInfoCache.
 */
using ZalviRo.Core.Strings;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.OrmCache;
using ZalviRo.TabularData.OrmCache.Indexes;

namespace ZalviRo.TabularData.Caching.Data
{
    class Common
    {
        /// <summary>
        /// Returns minutes to keep, 0 for off, a negative value for always refresh, or null for the
        /// default. For example, " 30 " gives 30, "OFF" gives 0 and "yes" gives null. A missing or
        /// null entry is treated as empty text, which also gives null.
        /// </summary>
        public static int? GetCachingMode(IParametersEntityValues parametersValues)
        {
            if (!parametersValues.Values.TryGetValue("<caching>", out object caching)) caching = string.Empty;
            string sCaching = (caching ?? string.Empty).ToString().Trim();
            int? cachingMode;
            if (int.TryParse(sCaching, out int cachingMode2)) cachingMode = cachingMode2;
            else
            {
                // 525600 is the number of minutes in a 365-day year, so permanent becomes
                // -5256000. Being negative, it always refreshes the cache, and DataCache uses its
                // magnitude, ten years, as the time to live.
                if (string.Compare(sCaching, "off", true) == 0) cachingMode = 0;
                else if (string.Compare(sCaching, "permanent", true) == 0) cachingMode = -10 * 525600;
                else cachingMode = null;
            }

            parametersValues.Values.Remove("<caching>");

            return cachingMode;
        }

        public static Scope GetScope(IParametersEntityValues parametersValues)
        {
            if (!parametersValues.Values.TryGetValue("<scope>", out object scope)) scope = string.Empty;
            string sScope = (scope ?? string.Empty).ToString().Trim();
            // Unrecognised or empty text falls back to Scope.Default.
            Scope scope2 = sScope.ToEnum<Scope>(Scope.Default);
            parametersValues.Values.Remove("<scope>");

            return scope2;
        }

        public static IIndexesDefinition GetIndexes(IParametersEntityValues parametersValues)
        {
            // A missing key returns null and leaves the dictionary untouched; a present key is
            // removed even when its value is null.
            if (!parametersValues.Values.TryGetValue("<index>", out object _ids)) return null;
            else
            {
                IIndexesDefinition result = _ids == null ? null : IndexesDefinition.FromString(_ids.ToString());
                parametersValues.Values.Remove("<index>");
                return result;
            }
        }

        public static string GetSynonym(IParametersEntityValues parametersValues)
        {
            if (!parametersValues.Values.TryGetValue("<synonym>", out object _synonym)) return null;
            else
            {
                string synonym = (_synonym ?? string.Empty).ToString();
                parametersValues.Values.Remove("<synonym>");
                return synonym;
            }
        }
    }
}
