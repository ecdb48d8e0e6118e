using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace DVBLL
{
    /// <summary>
    /// The portal's query-string arguments: one getter (and setter where pages build links) per key.
    /// A getter gives null when the key is absent.
    /// </summary>
    public static partial class DVQS
    {
        // forms authentication's own key for the page asked before the sign-in
        public const string ReturnUrlKey = "ReturnUrl";
        public const string LogoutKey = "logout";
        public const string UidKey = "uid";
        public const string PwdKey = "pwd";
        public const string UALKey = "ual";
        public const string MenuAliasKey = "__ma";
        public const string MenuItemIdKey = "__mi";
        public const string RelativePathKey = "__rp";
        public const string ItemTypeKey = "__it";
        public const string ItemNameKey = "__in";
        public const string NavKey = "__nav";
        public const string ContentKey = "__content";
        public const string DWStateKey = "__dws";
        public const string FormatKey = "__f";
        public const string OptionsKey = "__o";
        public const string ExecKey = "__x";
        public const string TypeKey = "__t";
        public const string LanguageKey = "__l";
        public const string DateFolderKey = "__df";
        public const string DateItemKey = "__di";
        public const string FromViewTypeKey = "__fv";
        public const string TaskNameKey = "__tn";
        public const string ScheduleNameKey = "__sn";
        public const string VemExportIdKey = "__ve";
        public const string CookieIDKey = "__ci";
        public const string ForceCubExtKey = "__cub";
        // a parameter of a menu item travels under this prefix and its name
        public const string ParamKeyPrefix = "__p_";

        private static string Get(NameValueCollection qs, string key)
        {
            return qs == null ? null : qs[key];
        }

        private static void Set(NameValueCollection qs, string key, string value)
        {
            if (value == null)
                qs.Remove(key);
            else
                qs[key] = value;
        }

        /// <summary>
        /// "?k1=v1&amp;k2=v2" with keys and values URL-encoded; empty when there is nothing to pass.
        /// </summary>
        public static string BuildQS(NameValueCollection qs)
        {
            if (qs == null || qs.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            foreach (string key in qs.AllKeys)
            {
                string[] values = qs.GetValues(key) ?? new string[] { string.Empty };
                foreach (string value in values)
                {
                    sb.Append(sb.Length == 0 ? '?' : '&');
                    if (key != null)
                        sb.Append(HttpUtility.UrlEncode(key)).Append('=');
                    sb.Append(HttpUtility.UrlEncode(value));
                }
            }
            return sb.ToString();
        }

        /// <summary>The query string as it came, for a link to the same request.</summary>
        public static string RebuildQS(NameValueCollection qs)
        {
            return BuildQS(qs);
        }

        /// <summary>The key under which the parameter of that name travels.</summary>
        public static string GetParamKey(string paramName)
        {
            return ParamKeyPrefix + paramName;
        }

        /// <summary>
        /// The value given for the parameter; null when none is. A number typed with one of the
        /// decimal separators of the portal's languages comes back with '.'.
        /// </summary>
        public static string GetParamValue(NameValueCollection qs, DVParam param, string[] decimalSeparators)
        {
            string value = Get(qs, GetParamKey(param.ParamName));
            if (value == null || decimalSeparators == null)
                return value;
            foreach (string separator in decimalSeparators)
            {
                decimal d;
                if (!string.IsNullOrEmpty(separator) && separator != "." && value.Contains(separator)
                    && decimal.TryParse(value.Replace(separator, "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out d))
                    return value.Replace(separator, ".");
            }
            return value;
        }

        public static void SetParamValue(NameValueCollection qs, string paramKey, string value) { Set(qs, paramKey, value); }
        /// <summary>An Excel web query asks the user for the value: ["key","key"].</summary>
        public static void SetWebQueryParam(NameValueCollection qs, string paramKey) { Set(qs, paramKey, "[\"" + paramKey + "\",\"" + paramKey + "\"]"); }
        /// <summary>A QlikView script fills the value from its variable $(key).</summary>
        public static void SetQlikViewParam(NameValueCollection qs, string paramKey) { Set(qs, paramKey, "$(" + paramKey + ")"); }

        /// <summary>The query string without the portal's own keys: what is left are the values of parameters.</summary>
        public static NameValueCollection PurgeQS(NameValueCollection qs)
        {
            var purged = new NameValueCollection();
            foreach (string key in qs.AllKeys)
                if (key != null && !key.StartsWith("__") && key != ReturnUrlKey && key != LogoutKey && key != UidKey && key != PwdKey && key != UALKey)
                    purged[key] = qs[key];
            return purged;
        }

        public static string GetReturnUrl(NameValueCollection qs) { return Get(qs, ReturnUrlKey); }
        public static string GetLogout(NameValueCollection qs) { return Get(qs, LogoutKey); }
        public static string GetUid(NameValueCollection qs) { return Get(qs, UidKey); }
        public static string GetPwd(NameValueCollection qs) { return Get(qs, PwdKey); }
        public static string GetUAL(NameValueCollection qs) { return Get(qs, UALKey); }
        public static string GetMenuAlias(NameValueCollection qs) { return Get(qs, MenuAliasKey); }
        public static string GetMenuItemId(NameValueCollection qs) { return Get(qs, MenuItemIdKey); }
        public static string GetRelativePath(NameValueCollection qs) { return Get(qs, RelativePathKey); }
        public static string GetItemType(NameValueCollection qs) { return Get(qs, ItemTypeKey); }
        public static string GetItemName(NameValueCollection qs) { return Get(qs, ItemNameKey); }
        public static string GetNav(NameValueCollection qs) { return Get(qs, NavKey); }
        public static string GetContent(NameValueCollection qs) { return Get(qs, ContentKey); }
        public static string GetDWState(NameValueCollection qs) { return Get(qs, DWStateKey); }
        public static string GetFormat(NameValueCollection qs) { return Get(qs, FormatKey); }
        public static new string GetType(NameValueCollection qs) { return Get(qs, TypeKey); }

        public static void SetUAL(NameValueCollection qs, string value) { Set(qs, UALKey, value); }
        public static void SetMenuAlias(NameValueCollection qs, string value) { Set(qs, MenuAliasKey, value); }
        public static void SetMenuItemId(NameValueCollection qs, string value) { Set(qs, MenuItemIdKey, value); }
        public static void SetRelativePath(NameValueCollection qs, string value) { Set(qs, RelativePathKey, value); }
        public static void SetItemType(NameValueCollection qs, string value) { Set(qs, ItemTypeKey, value); }
        public static void SetItemName(NameValueCollection qs, string value) { Set(qs, ItemNameKey, value); }
        public static void SetNav(NameValueCollection qs, string value) { Set(qs, NavKey, value); }
        public static void SetItemType(NameValueCollection qs, DVFileItemType value) { Set(qs, ItemTypeKey, ((int)value).ToString()); }
        public static void SetFormat(NameValueCollection qs, string value) { Set(qs, FormatKey, value); }
        public static void SetOptions(NameValueCollection qs, string value) { Set(qs, OptionsKey, value); }
        public static void SetExec(NameValueCollection qs, string value) { Set(qs, ExecKey, value); }
        public static void RemoveExec(NameValueCollection qs) { Set(qs, ExecKey, null); }
        public static void SetType(NameValueCollection qs, string value) { Set(qs, TypeKey, value); }
        public static void SetLanguage(NameValueCollection qs, string value) { Set(qs, LanguageKey, value); }
        public static void SetUid(NameValueCollection qs, string value) { Set(qs, UidKey, value); }
        public static void SetPwd(NameValueCollection qs, string value) { Set(qs, PwdKey, value); }
        public static string GetDateFolder(NameValueCollection qs) { return Get(qs, DateFolderKey); }
        public static void SetDateFolder(NameValueCollection qs, string value) { Set(qs, DateFolderKey, value); }
        public static void SetDateItem(NameValueCollection qs, string value) { Set(qs, DateItemKey, value); }
        public static void SetFromViewType(NameValueCollection qs, string value) { Set(qs, FromViewTypeKey, value); }
        public static string GetTaskName(NameValueCollection qs) { return Get(qs, TaskNameKey); }
        public static string GetScheduleName(NameValueCollection qs) { return Get(qs, ScheduleNameKey); }
        public static void SetTaskName(NameValueCollection qs, string value) { Set(qs, TaskNameKey, value); }
        public static void SetScheduleName(NameValueCollection qs, string value) { Set(qs, ScheduleNameKey, value); }
        // the readers of the menu and folder pages
        public static string GetDateItem(NameValueCollection qs) { return Get(qs, DateItemKey); }
        public static string GetFromViewType(NameValueCollection qs) { return Get(qs, FromViewTypeKey); }
        public static string GetVemExportId(NameValueCollection qs) { return Get(qs, VemExportIdKey); }
        public static string GetCookieID(NameValueCollection qs) { return Get(qs, CookieIDKey); }
        public static string GetForceCubExt(NameValueCollection qs) { return Get(qs, ForceCubExtKey); }
    }
}
