/*
 * Keeps per-user settings and identifiers in HTTP cookies through one pair of private Get and Set
 * helpers; PWD is the exception and lives in session state. Each public property, or static
 * Get/Set method pair, fixes a cookie name, an expiry computed from a Global timeout, and a
 * CryptoMode. From the mode, the helpers either keep the value as plain text or pass it through an
 * AESProvider built from Application or Session state. Reads look first at a cookie already placed
 * on the current response, so a value set earlier in the same request is seen at once. Any
 * exception inside the helpers is swallowed: a read then returns an empty string and a write
 * changes nothing.
 */
using System;
using System.Linq;
using System.Web;
using ZalviRo.Security.Cryptography;

namespace DVWEB
{
    public static class DWCookie
    {
        /// <summary>
        /// Selects how a cookie value is transformed. None stores it as is, while Session and
        /// Application pass it through an AESProvider configured as in New.
        /// </summary>
        private enum CryptoMode
        {
            None,
            Session,
            Application
        }

        #region Private

        /// <summary>
        /// Returns null for CryptoMode.None, so callers must only use the result in the Session and
        /// Application cases, as the ternaries in Get, Set and SetRequest do. Both modes read byte
        /// arrays from Application state, and Session mode also needs an active session for its
        /// SessionID.
        /// </summary>
        private static AESProvider New(CryptoMode crypted)
        {
            AESProvider aes = null;
            if (crypted == CryptoMode.Session)
            {
                aes = new AESProvider();
                // Initializes from the session ID string plus the Base64 text of the RMKey bytes,
                // so the same cookie handled under a different session ID is processed with
                // different input.
                aes.Initialize(HttpContext.Current.Session.SessionID.ToString(), Convert.ToBase64String((byte[])HttpContext.Current.Application["RMKey"]));
            }
            else if (crypted == CryptoMode.Application)
            {
                aes = new AESProvider();
                // Uses the raw RMKey and RMIV bytes from Application state, which is shared by all
                // sessions, so the result does not depend on the session.
                aes.Initialize((byte[])HttpContext.Current.Application["RMKey"], (byte[])HttpContext.Current.Application["RMIV"]);
            }
            return aes;
        }

        private static string Get(HttpContext context, string name, DateTime expires, CryptoMode crypted)
        {
            try
            {
                AESProvider aes = New(crypted);
                // AllKeys is checked before indexing because the Response.Cookies indexer adds an
                // empty cookie for an unknown name, and that cookie would then be sent to the
                // client.
                HttpCookie cookie = HttpContext.Current.Response.Cookies.AllKeys.Contains(name) ? HttpContext.Current.Response.Cookies[name] : null;
                if (cookie == null || cookie.Value == null)
                {
                    // Falls back to the cookie the client sent when nothing with a value has been
                    // set on this response yet.
                    cookie = context.Request.Cookies[name];
                }
                if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
                {
                    // An empty value returns empty without going through Decrypt.
                    return crypted == CryptoMode.None ? cookie.Value : aes.Decrypt(cookie.Value);
                }
            }
            catch { }
            // Reached for a missing or empty cookie and after any exception, such as no session or
            // a Decrypt failure, so callers cannot tell these cases apart.
            return string.Empty;
        }

        private static string Get(string name, DateTime expires, CryptoMode crypted)
        {
            return Get(HttpContext.Current, name, expires, crypted);
        }

        /// <summary>
        /// The branch depends on whether the client sent the cookie, not on whether the response
        /// already holds it.
        /// </summary>
        private static void Set(HttpContext context, string name, string value, DateTime expires, CryptoMode crypted, bool httpOnly)
        {
            try
            {
                AESProvider aes = New(crypted);
                HttpCookie cookie = context.Request.Cookies[name];
                if (cookie == null)
                {
                    cookie = new HttpCookie(name);
                    cookie.HttpOnly = httpOnly;
                    cookie.Value = crypted == CryptoMode.None ? value : aes.Encrypt(value);
                    cookie.Expires = expires;
                    // Adding the cookie to the response also makes the value visible to Get later
                    // in the same request.
                    context.Response.Cookies.Add(cookie);
                }
                else
                {
                    // Indexing Response.Cookies creates the response cookie when absent, so this
                    // branch also works on the first write in a request, and a second Set in one
                    // request updates the same response cookie.
                    context.Response.Cookies[name].HttpOnly = httpOnly;
                    context.Response.Cookies[name].Value = crypted == CryptoMode.None ? value : aes.Encrypt(value);
                    context.Response.Cookies[name].Expires = expires;
                }
            }
            catch { }
        }

        private static void Set(string name, string value, DateTime expires, CryptoMode crypted, bool httpOnly)
        {
            Set(HttpContext.Current, name, value, expires, crypted, httpOnly);
        }

        /// <summary>
        /// Defaults HttpOnly to true, so cookies written through this overload are hidden from
        /// client-side script.
        /// </summary>
        private static void Set(string name, string value, DateTime expires, CryptoMode crypted)
        {
            Set(HttpContext.Current, name, value, expires, crypted, true);
        }

        /// <summary>
        /// Writes into the incoming request's cookie collection rather than the response, so
        /// nothing reaches the client; later reads of Request.Cookies in this request see the
        /// value. HttpOnly is not set here.
        /// </summary>
        private static void SetRequest(string name, string value, DateTime expires, CryptoMode crypted)
        {
            try
            {
                AESProvider aes = New(crypted);
                HttpCookie cookie = HttpContext.Current.Request.Cookies[name];
                if (cookie == null)
                {
                    cookie = new HttpCookie(name);
                    cookie.Value = crypted == CryptoMode.None ? value : aes.Encrypt(value);
                    cookie.Expires = expires;
                    HttpContext.Current.Request.Cookies.Add(cookie);
                }
                else
                {
                    HttpContext.Current.Request.Cookies[name].Value = crypted == CryptoMode.None ? value : aes.Encrypt(value);
                    HttpContext.Current.Request.Cookies[name].Expires = expires;
                }
            }
            catch { }
        }

        #endregion

        #region Public

        public static string Theme
        {
            get
            {
                // Example: with themes {A, B} and DefaultTheme B, a cookie holding A returns A,
                // while a missing or unlisted value returns B. If B were not listed, A, the first
                // entry, would be returned. An empty theme list makes themes[0] throw. The getter
                // never writes the cookie back.
                string value = Get("DVTheme", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
                string[] themes = Global.Themes(false);
                if (themes.Any(s => s == value))
                {
                    return value;
                }
                else if (themes.Any(s => s == Global.DefaultTheme))
                {
                    return Global.DefaultTheme;
                }
                else
                {
                    return themes[0];
                }
            }
            set
            {
                Set("DVTheme", value, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            }
        }

        public static string Language
        {
            get
            {
                string value = Get("DVLanguage", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
                // The browser's language list decides only when there is no cookie; its entries
                // are tried in the order the browser sent them.
                if (value == string.Empty)
                {
                    if (HttpContext.Current.Request.UserLanguages != null)
                    {
                        foreach (String language in HttpContext.Current.Request.UserLanguages)
                        {
                            foreach (String languageRef in Global.Languages)
                            {
                                // Case-insensitive prefix match: a browser entry en matches
                                // whichever of en-GB or en-US comes first in Global.Languages.
                                if (languageRef.ToLowerInvariant().StartsWith(language.ToLowerInvariant()))
                                {
                                    value = languageRef;
                                    break;
                                }
                            }
                            // Stops at the first browser language that matched, so earlier browser
                            // preferences win over later ones.
                            if (value != string.Empty)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A cookie value counts only if it equals a listed language exactly, case
                    // included. Otherwise it is dropped and the en-US default applies, without
                    // consulting the browser.
                    bool isLanguageInList = false;
                    foreach (String languageRef in Global.Languages)
                    {
                        if (value == languageRef)
                        {
                            isLanguageInList = true;
                            break;
                        }
                    }
                    if (!isLanguageInList)
                    {
                        value = string.Empty;
                    }
                }
                if (value == string.Empty)
                {
                    // The en-US fallback is returned but not stored, so the next request repeats
                    // the detection.
                    value = "en-US";
                }
                else
                {
                    // A detected or valid value is written back on every read with HttpOnly false,
                    // making it readable by client script and pushing its expiry forward.
                    Set("DVLanguage", value, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, false);
                }
                return value;
            }
            set
            {
                Set("DVLanguage", value, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, false);
            }
        }

        public static string LanguageFormats
        {
            get
            {
                string value = Get("DVLanguageFormats", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
                // Without its own cookie, this follows Language, which may itself write
                // DVLanguage, while DVLanguageFormats stays unset. A stored value is not checked
                // against Global.Languages and is rewritten to refresh its expiry.
                if (value == string.Empty)
                {
                    value = Language;
                }
                else
                {
                    Set("DVLanguageFormats", value, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
                }
                return value;
            }
            set
            {
                Set("DVLanguageFormats", value, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            }
        }

        public static string CheckCode
        {
            get
            {
                // The expiry is in minutes from CookieTimeoutIDs, unlike the day-based navigation
                // cookies. Session mode ties the value to the current session ID.
                return Get("CheckCode", DateTime.Now.AddMinutes(Global.CookieTimeoutIDs), CryptoMode.Session);
            }
            set
            {
                Set("CheckCode", value, DateTime.Now.AddMinutes(Global.CookieTimeoutIDs), CryptoMode.Session);
            }
        }

        public static string D7CookieID
        {
            get
            {
                return GetD7CookieID(HttpContext.Current);
            }
            set
            {
                SetD7CookieID(HttpContext.Current, value);
            }
        }

        public static string GetD7CookieID(HttpContext context)
        {
            // Stored as plain text, with an expiry of D7CookieTimeout minutes from now.
            return Get(context, "D7CookieID", DateTime.Now.AddMinutes(Global.D7CookieTimeout), CryptoMode.None);
        }

        public static void SetD7CookieID(HttpContext context, string value)
        {
            Set(context, "D7CookieID", value, DateTime.Now.AddMinutes(Global.D7CookieTimeout), CryptoMode.None, true);
        }

        public static string UID
        {
            get
            {
                // Application mode processes the value with the shared RMKey/RMIV pair rather than
                // anything specific to the session.
                return Get("UID", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.Application);
            }
            set
            {
                Set("UID", value, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.Application);
            }
        }

        // the password stays on the server, in the session: it is never sent to the client
        public static string PWD
        {
            get
            {
                // Returns empty when the session holds nothing under this key; a non-string stored
                // there would make the cast throw.
                return (string)HttpContext.Current.Session[DWState._PWD] ?? string.Empty;
            }
            set
            {
                HttpContext.Current.Session[DWState._PWD] = value;
            }
        }

        public static string PurgeDBKeepLast
        {
            get
            {
                return Get("PurgeDBKeepLast", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            }
            set
            {
                Set("PurgeDBKeepLast", value, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            }
        }

        public static bool DisplayHomePage
        {
            get
            {
                return GetDisplayHomePage(HttpContext.Current);
            }
            set
            {
                SetDisplayHomePage(HttpContext.Current, value);
            }
        }

        public static bool GetDisplayHomePage(HttpContext context)
        {
            // Defaults to true when no cookie exists. A cookie that does not parse, for example
            // yes, makes TryParse set the result to false rather than keep the default.
            bool displayHomePage = true;
            string displayHomePageFull = Get(context, "DisplayHomePage", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!String.IsNullOrEmpty(displayHomePageFull))
            {
                Boolean.TryParse(displayHomePageFull, out displayHomePage);
            }
            return displayHomePage;
        }

        public static void SetDisplayHomePage(HttpContext context, bool value)
        {
            // bool.ToString writes True or False, which Boolean.TryParse reads back without regard
            // to case.
            Set(context, "DisplayHomePage", value.ToString(), DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, true);
        }

        public static bool OWCCubeEnabled
        {
            get
            {
                return GetOWCCubeEnabled(HttpContext.Current);
            }
            set
            {
                SetOWCCubeEnabled(HttpContext.Current, value);
            }
        }

        public static bool GetOWCCubeEnabled(HttpContext context)
        {
            bool OWCCubeEnabled = false;
            string OWCCubeEnabledFull = Get(context, "OWCCubeEnabled", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!String.IsNullOrEmpty(OWCCubeEnabledFull))
            {
                Boolean.TryParse(OWCCubeEnabledFull, out OWCCubeEnabled);
            }
            else
            {
                // With no cookie, the default comes from the browser's ActiveXControls capability
                // instead of a constant, and it is not saved.
                OWCCubeEnabled = context.Request.Browser.ActiveXControls;
            }
            return OWCCubeEnabled;
        }

        public static void SetOWCCubeEnabled(HttpContext context, bool value)
        {
            Set(context, "OWCCubeEnabled", value.ToString(), DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, true);
        }


        public static bool RSSFeedsMinimized
        {
            get
            {
                return GetRSSFeedsMinimized(HttpContext.Current);
            }
            set
            {
                SetRSSFeedsMinimized(HttpContext.Current, value);
            }
        }

        public static bool GetRSSFeedsMinimized(HttpContext context)
        {
            // Follows the same pattern as GetDisplayHomePage: true when absent, false for any
            // unparsable value.
            bool RSSFeedsMinimized = true;
            string RSSFeedsMinimizedFull = Get(context, "RSSFeedsMinimized", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!String.IsNullOrEmpty(RSSFeedsMinimizedFull))
            {
                Boolean.TryParse(RSSFeedsMinimizedFull, out RSSFeedsMinimized);
            }
            return RSSFeedsMinimized;
        }

        public static void SetRSSFeedsMinimized(HttpContext context, bool value)
        {
            Set(context, "RSSFeedsMinimized", value.ToString(), DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, true);
        }


        public static bool WebMenuShowIDs
        {
            get
            {
                return GetWebMenuShowIDs(HttpContext.Current);
            }
            set
            {
                SetWebMenuShowIDs(HttpContext.Current, value);
            }
        }

        public static bool GetWebMenuShowIDs(HttpContext context)
        {
            bool WebMenuShowIDs = false;
            string WebMenuShowIDsFull = Get(context, "WebMenuShowIDs", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!String.IsNullOrEmpty(WebMenuShowIDsFull))
            {
                Boolean.TryParse(WebMenuShowIDsFull, out WebMenuShowIDs);
            }
            else
            {
                // Uses the same ActiveXControls default as GetOWCCubeEnabled when no cookie is
                // present.
                WebMenuShowIDs = context.Request.Browser.ActiveXControls;
            }
            return WebMenuShowIDs;
        }

        public static void SetWebMenuShowIDs(HttpContext context, bool value)
        {
            Set(context, "WebMenuShowIDs", value.ToString(), DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, true);
        }

        #endregion

    }
}
