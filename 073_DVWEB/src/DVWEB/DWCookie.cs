/*
 * Keeps per-user settings and identifiers in browser cookies, plus a password that stays in the
 * session, through typed static properties of one class. Every property passes a fixed cookie
 * name, an expiry and a crypto mode to the private Get and Set helpers. Those helpers build an AES
 * provider from application and session state and read or write the cookie. Get looks at the
 * outgoing response before the incoming request, so a value set earlier in the same request is
 * read back. Failures inside the helpers are swallowed: Get then yields an empty string and Set
 * writes nothing.
 */
using ZalviRo.Security.Cryptography;
using System;
using System.Linq;
using System.Web;

namespace DVWEB
{
    public static class DWCookie
    {
        /// <summary>
        /// Picks how a cookie value is stored: as plain text, encrypted with a key tied to the
        /// current session, or encrypted with the application-wide key and IV.
        /// </summary>
        enum CryptoMode
        {
            None,
            Session,
            Application
        };
        /// <summary>
        /// Returns null for None; callers only touch the provider when the mode is not None, so the
        /// null is never used.
        /// </summary>
        static AESProvider New(CryptoMode crypted)
        {
            AESProvider cryptoProvider = null;

            if (crypted == CryptoMode.Session)
            {
                cryptoProvider = new AESProvider();
                // The key material is the session ID joined to the Base64 of the application key,
                // with a fixed salt. A Session-encrypted cookie therefore only decrypts within the
                // session that wrote it. In a new session, Get returns the empty string whenever
                // decryption throws.
                cryptoProvider.Initialize(HttpContext.Current.Session.SessionID.ToString() + Convert.ToBase64String((byte[])HttpContext.Current.Application["RMKey"]), "un peu de sel");
            }
            else if (crypted == CryptoMode.Application)
            {
                cryptoProvider = new AESProvider();
                // Application mode passes the stored key and IV bytes straight in, so the value
                // stays readable across sessions for as long as those application entries are
                // unchanged.
                cryptoProvider.Initialize((byte[])HttpContext.Current.Application["RMKey"], (byte[])HttpContext.Current.Application["RMIV"]);
            }

            return cryptoProvider;
        }

        static string Get(HttpContext context, string name, DateTime expires, CryptoMode crypted)
        {
            try
            {
                AESProvider cryptoProvider = New(crypted);

                HttpCookie cookie;
                // The AllKeys check comes first because indexing Response.Cookies by a missing
                // name adds an empty cookie to the response.
                if (HttpContext.Current.Response.Cookies.AllKeys.Contains(name))
                    cookie = HttpContext.Current.Response.Cookies[name];
                else
                    cookie = null;

                // A response cookie with a null value falls through to the request cookie, so a
                // pending write with no value does not hide what the browser sent.
                if(cookie == null || cookie.Value == null)
                   cookie = context.Request.Cookies[name];

                // An empty value returns the empty string without decryption. A decryption
                // exception lands in the catch and gives the same empty result.
                if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
                    return crypted == CryptoMode.None ? cookie.Value : cryptoProvider.Decrypt(cookie.Value);
            }
            catch (Exception)
            { }

            return string.Empty;
        }

        static string Get(string name, DateTime expires, CryptoMode crypted)
        {
            return Get(HttpContext.Current, name, expires, crypted);
        }

        static void Set(HttpContext context, string name, string value, DateTime expires, CryptoMode crypted, bool httpOnly)
        {
            try
            {
                AESProvider cryptoProvider = New(crypted);

                // Only the request is checked. If the browser sent this cookie, the else branch
                // edits Response.Cookies[name], which the indexer creates when absent.
                HttpCookie cookie = context.Request.Cookies[name];

                if (cookie == null)
                {
                    cookie = new HttpCookie(name);
                    cookie.HttpOnly = httpOnly;
                    cookie.Value = crypted == CryptoMode.None ? value : cryptoProvider.Encrypt(value);
                    cookie.Expires = expires;
                    context.Response.Cookies.Add(cookie);
                }
                else
                {
                    context.Response.Cookies[name].HttpOnly = httpOnly;
                    context.Response.Cookies[name].Value = crypted == CryptoMode.None ? value : cryptoProvider.Encrypt(value);
                    context.Response.Cookies[name].Expires = expires;
                }
            }
            catch
            {
            }
        }

        static void Set(string name, string value, DateTime expires, CryptoMode crypted, bool httpOnly)
        {
            Set(HttpContext.Current, name, value, expires, crypted, httpOnly);
        }

        static void Set(string name, string value, DateTime expires, CryptoMode crypted)
        {
            // This overload always marks the cookie HttpOnly.
            Set(HttpContext.Current, name, value, expires, crypted, true);
        }

        /// <summary>
        /// Writes only to the incoming request's collection, so nothing reaches the browser; later
        /// reads in this request fall back to it when the response holds no such cookie.
        /// </summary>
        static void SetRequest(string name, string value, DateTime expires, CryptoMode crypted)
        {
            try
            {
                AESProvider cryptoProvider = New(crypted);

                HttpCookie cookie = HttpContext.Current.Request.Cookies[name];

                if (cookie == null)
                {
                    cookie = new HttpCookie(name);
                    cookie.Value = crypted == CryptoMode.None ? value : cryptoProvider.Encrypt(value);
                    cookie.Expires = expires;
                    HttpContext.Current.Request.Cookies.Add(cookie);
                }
                else
                {
                    HttpContext.Current.Request.Cookies[name].Value = crypted == CryptoMode.None ? value : cryptoProvider.Encrypt(value);
                    HttpContext.Current.Request.Cookies[name].Expires = expires;
                }
            }
            catch
            {
            }
        }

        public static string Theme { 
            get
            { 
                // A missing or unknown theme falls back to Global.DefaultTheme, then to the first
                // listed theme. That last step needs Global.Themes to return at least one entry.
                string theme = Get("DVTheme", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);

                var themes = Global.Themes(false);

                if (themes.Any((s) => s == theme))
                    return theme;
                else if (themes.Any((s) => s == Global.DefaultTheme))
                    return Global.DefaultTheme;
                else
                    return themes[0];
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
                string language = Get("DVLanguage", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);

                // With no cookie, the current thread culture name is tried. It is empty only for
                // the invariant culture, and only then are the browser languages consulted.
                if (string.IsNullOrEmpty(language))
                    language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

                if (language == string.Empty)
                {
                    if (HttpContext.Current.Request.UserLanguages != null)
                    {
                        foreach (string browseLang in HttpContext.Current.Request.UserLanguages)
                        {
                            foreach (string lang in Global.Languages)
                            {
                                // Matching is a case-insensitive prefix test of each configured
                                // language against each browser language. For example, browser
                                // "fr" matches a configured "fr-FR", and the first browser
                                // language with any match wins.
                                if (lang.ToLowerInvariant().StartsWith(browseLang.ToLowerInvariant()))
                                {
                                    language = lang;
                                    break;
                                }
                            }

                            if (language != string.Empty)
                                break;
                        }
                    }
                }
                else
                {
                    // A cookie or culture value must equal a configured language exactly;
                    // otherwise it is cleared. It then becomes "en-US" without the
                    // browser-language loop being tried.
                    bool found = false;
                    foreach (string lang in Global.Languages)
                    {
                        if (language == lang)
                        {
                            found = true;
                            break;
                        }

                    }
                    if (!found)
                        language = string.Empty;
                }

                if (language == string.Empty)
                    language = "en-US";//by default 
                else
                    Set("DVLanguage", language, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, false);

                return language;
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
                string lang = Get("DVLanguageFormats", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);

                // With no cookie, formats follow Language, and that getter may itself write the
                // DVLanguage cookie. A stored value is rewritten to extend its expiry.
                if (lang == string.Empty)
                    lang = Language;
                else
                    Set("DVLanguageFormats", lang, DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);

                return lang;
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
                // The expiry is in minutes rather than days, and Session encryption makes the code
                // unreadable once the session changes.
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
            // Stored as plain text with its own minute-based timeout; the context overloads let
            // callers supply a context instead of HttpContext.Current.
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
                // Application encryption lets the UID survive new sessions, unlike CheckCode.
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
                // A missing session entry gives the empty string rather than null.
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
            bool dhp = true;
            // Defaults to true when the cookie is absent. An unparsable value such as "yes" makes
            // bool.TryParse set dhp to false, so bad input reads as false, not as the default.
            string vdhp = Get(context, "DisplayHomePage", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!string.IsNullOrEmpty(vdhp))
                bool.TryParse(vdhp, out dhp);

            return dhp;
        }
        public static void SetDisplayHomePage(HttpContext context, bool value)
        {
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
            bool owcCube = false;
            string vowcCube = Get(context, "OWCCubeEnabled", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!string.IsNullOrEmpty(vowcCube))
                bool.TryParse(vowcCube, out owcCube);
            else
                owcCube = context.Request.Browser.ActiveXControls;

            return owcCube;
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
            // Defaults to true, as DisplayHomePage does; unparsable text gives false.
            bool rssFeedsMinimized = true;
            string vrssFeedsMinimized = Get(context, "RSSFeedsMinimized", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!string.IsNullOrEmpty(vrssFeedsMinimized))
                bool.TryParse(vrssFeedsMinimized, out rssFeedsMinimized);

            return rssFeedsMinimized;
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
            bool webMenuShowID = false;
            string vwebMenuShowID = Get(context, "WebMenuShowIDs", DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None);
            if (!string.IsNullOrEmpty(vwebMenuShowID))
                bool.TryParse(vwebMenuShowID, out webMenuShowID);
            else
                webMenuShowID = context.Request.Browser.ActiveXControls;

            return webMenuShowID;
        }
        public static void SetWebMenuShowIDs(HttpContext context, bool value)
        {
            // Booleans are stored as bool.ToString text ("True" or "False"), which bool.TryParse
            // reads back case-insensitively.
            Set(context, "WebMenuShowIDs", value.ToString(), DateTime.Now.AddDays(Global.CookieTimeoutNav), CryptoMode.None, true);
        }
    }
}
