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
    public static class DVQS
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

        public static void SetUAL(NameValueCollection qs, string value) { Set(qs, UALKey, value); }
        public static void SetMenuAlias(NameValueCollection qs, string value) { Set(qs, MenuAliasKey, value); }
        public static void SetMenuItemId(NameValueCollection qs, string value) { Set(qs, MenuItemIdKey, value); }
        public static void SetRelativePath(NameValueCollection qs, string value) { Set(qs, RelativePathKey, value); }
        public static void SetItemType(NameValueCollection qs, string value) { Set(qs, ItemTypeKey, value); }
        public static void SetItemName(NameValueCollection qs, string value) { Set(qs, ItemNameKey, value); }
        public static void SetNav(NameValueCollection qs, string value) { Set(qs, NavKey, value); }
    }
}
