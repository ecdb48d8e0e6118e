/*
 * Computes HTTP Digest values with MD5: HA1 from username, realm and password, HA2 from method and
 * URI, and the response from both plus the nonce and optional qop fields. The header-based
 * instance method parses an Authorization header, while the static overloads take the values
 * directly. Each path first runs DetermineHashFlags, which picks ISO-8859-1 or UTF-8 for the whole
 * calculation and may rewrite the username. GenerateResponseHeader works the other way round,
 * building a client header from plain credentials through a one-user password provider.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Web.Security;
using System.Security.Cryptography;

namespace ZalviRo.Web.Protocol.Http
{
    public class CalculateDigestResponse : ICalculateDigestResponse
    {
        /// <summary>
        /// When set, supplies HA1 instead of hashing the provider's password; only the header-based
        /// CalculateResponse uses it.
        /// </summary>
        public ICalculateDigestHA1 CalculateDigestHA1 { get; set; }
        /// <summary>
        /// Holds the HA1 from the last header-based CalculateResponse call.
        /// </summary>
        public string HA1 { get; set; }

        public string CalculateResponse(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            // Fetch all the values in the HTTP Authenticate Header 
            IDictionary<string, string> valsInAuthHeader = DigestAuthenticate.GetValsInAuthHeader(authHeader);
            // The indexer throws KeyNotFoundException when nonce, uri, realm or username is
            // absent, while charset, qop, nc and cnonce default to empty.
            string nonce = valsInAuthHeader["nonce"];
            string uri = valsInAuthHeader["uri"];

            string realm = valsInAuthHeader["realm"];
            string username = valsInAuthHeader["username"];

            string charset;
            if (!valsInAuthHeader.TryGetValue("charset", out charset)) { charset = string.Empty; }
            // Lowercased so that "UTF-8" matches the exact "utf-8" test in DetermineHashFlags.
            charset = charset.ToLower();

            string qop;
            if (!valsInAuthHeader.TryGetValue("qop", out qop)) { qop = string.Empty; }
            string nc;
            if (!valsInAuthHeader.TryGetValue("nc", out nc)) { nc = string.Empty; }
            string cnonce;
            if (!valsInAuthHeader.TryGetValue("cnonce", out cnonce)) { cnonce = string.Empty; }

            AuthenticateToolsHashFlagsEnum hashFlagsHA1;
            AuthenticateToolsHashFlagsEnum hashFlagsHA2;
            AuthenticateToolsHashFlagsEnum hashFlagsResponse;

            // Must run before HA1 is computed, because it may rewrite username and its flags drive
            // every MD5 call below.
            DetermineHashFlags(iContextProps, iProvidePassword, ref username, charset, out hashFlagsHA1, out hashFlagsHA2, out hashFlagsResponse);

            string HA1;
            if (this.CalculateDigestHA1 == null)
            {
                HA1 = CalculateHA1(hashFlagsHA1, iProvidePassword, username, realm);
            }
            else
            {
                // The injected calculator gets the possibly rewritten username and picks its own
                // encoding from charset and context.
                HA1 = this.CalculateDigestHA1.GetHA1(iContextProps, username, realm, charset);
            }
            // Stored so DigestAuthenticate can read it back after the response is computed.
            this.HA1 = HA1;

            // calculate the response always with the Request-URI of the Request-Line
            // https://tools.ietf.org/html/rfc2616#section-5.1.2
            // if request URI was somehow modified during proxy routing and reverse proxy server did not
            // buildback the orignal request URI, don't try to fix it in the code here.
            return CalculateResponse(iContextProps, hashFlagsHA2, hashFlagsResponse, HA1, uri, nonce, qop, nc, cnonce);
        }

        public string CalculateResponse(IContextProps iContextProps, IProvidePassword iProvidePassword, string nonce, string uri, string realm, string username, string charset)
        {
            // Forwards null qop, nc and cnonce, so the response uses the form without qop.
            return CalculateResponse(iContextProps, iProvidePassword, nonce, uri, realm, username, charset, null, null, null);
        }

        public static string CalculateResponse(IContextProps iContextProps, IProvidePassword iProvidePassword, string nonce, string uri, string realm, string username, string charset, string qop, string nc, string cnonce)
        {
            AuthenticateToolsHashFlagsEnum hashFlagsHA1;
            AuthenticateToolsHashFlagsEnum hashFlagsHA2;
            AuthenticateToolsHashFlagsEnum hashFlagsResponse;

            DetermineHashFlags(iContextProps, iProvidePassword, ref username, charset, out hashFlagsHA1, out hashFlagsHA2, out hashFlagsResponse);

            // Unlike the header path, this overload always hashes the provider's password and
            // takes no injected HA1 calculator.
            string HA1 = CalculateHA1(hashFlagsHA1, iProvidePassword, username, realm);

            // calculate the response always with the Request-URI of the Request-Line
            // https://tools.ietf.org/html/rfc2616#section-5.1.2
            // if request URI was somehow modified during proxy routing and reverse proxy server did not
            // buildback the orignal request URI, don't try to fix it in the code here.

            string HA2 = CalculateHA2(iContextProps, hashFlagsHA2, uri);

            return CalculateResponse(hashFlagsResponse, HA1, HA2, nonce, qop, nc, cnonce);
        }

        public static void DetermineHashFlags(IContextProps iContextProps, IProvidePassword iProvidePassword, ref string username, string charset, out AuthenticateToolsHashFlagsEnum hashFlagsHA1, out AuthenticateToolsHashFlagsEnum hashFlagsHA2, out AuthenticateToolsHashFlagsEnum hashFlagsResponse)
        {
            // The flag depends on the browser, the username and, when the provider returns one,
            // the password.
            hashFlagsHA1 = getHashFlag(iContextProps, username, charset, iProvidePassword);

            // Only when ISO-8859-1 was not chosen and the client declared charset "utf-8" is the
            // username passed through a UTF-8 to UTF-16 conversion and decoded again.
            if (hashFlagsHA1 != AuthenticateToolsHashFlagsEnum.ISO_8859_1 && charset == "utf-8")
            {
                //re-encode username from utf-8 to unicode
                var bytes = Encoding.UTF8.GetBytes(username);
                var unicodeBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, bytes);
                username = Encoding.Unicode.GetString(unicodeBytes);
            }

            // HA2 and the response always use the same encoding as HA1.
            hashFlagsHA2 = hashFlagsHA1;
            hashFlagsResponse = hashFlagsHA1;
        }

        /// <summary>
        /// Runs the flag logic only for its effect on the username and returns the username the
        /// digest will use; the flags are discarded.
        /// </summary>
        public static string CheckAndUpdateUserNameAccordingToContext(IContextProps iContextProps, IProvidePassword iProvidePassword, string username, string charset)
        {
            AuthenticateToolsHashFlagsEnum hashFlagsHA1;
            AuthenticateToolsHashFlagsEnum hashFlagsHA2;
            AuthenticateToolsHashFlagsEnum hashFlagsResponse;

            DetermineHashFlags(iContextProps, iProvidePassword, ref username, charset, out hashFlagsHA1, out hashFlagsHA2, out hashFlagsResponse);
            return username;
        }

        public static string CalculateHA1(IContextProps iContextProps, IProvidePassword iProvidePassword, string username, string realm, string charset)
        {
            // The username is used as given here, with no charset conversion on this path.
            AuthenticateToolsHashFlagsEnum hashFlags = getHashFlag(iContextProps, username, charset, iProvidePassword);

            return CalculateHA1(hashFlags, iProvidePassword, username, realm);
        }

        public static string CalculateHA1(AuthenticateToolsHashFlagsEnum hashFlags, IProvidePassword iProvidePassword, string username, string realm)
        {
            IAuthenticateTools iAuthenticateTools = new AuthenticateTools();
            // The realm is spliced into the format, so user "u", realm "r" and password "p" hash
            // "u:r:p".
            string HA1 = iAuthenticateTools.PerformMD5("{0}:" + realm + ":{1}", username, iProvidePassword, hashFlags);
            return HA1;
        }

        public static string CalculateHA2(IContextProps iContextProps, AuthenticateToolsHashFlagsEnum hashFlags, string uri)
        {
            // Reads the HttpMethod property, e.g. "GET", and calls ToString on it, so the property
            // must be set.
            string httpMethod = iContextProps.GetProp((int)ContextPropsKeysEnum.HttpMethod).ToString();

            return CalculateHA2(hashFlags, uri, httpMethod);
        }
        public static string CalculateHA2(AuthenticateToolsHashFlagsEnum hashFlags, string uri, string httpMethod)
        {
            IAuthenticateTools iAuthenticateTools = new AuthenticateTools();

            // For method GET and uri "/a" this hashes "GET:/a".
            string HA2 = iAuthenticateTools.PerformMD5(httpMethod + ":" + uri, hashFlags);
            return HA2;
        }
        public static string CalculateResponse(IContextProps iContextProps, AuthenticateToolsHashFlagsEnum hashFlagsHA2, AuthenticateToolsHashFlagsEnum hashFlags, string HA1, string uri, string nonce, string qop, string nc, string cnonce)
        {
            string HA2 = CalculateHA2(iContextProps, hashFlagsHA2, uri);
            return CalculateResponse(hashFlags, HA1, HA2, nonce, qop, nc, cnonce);
        }

        public static string CalculateResponse(AuthenticateToolsHashFlagsEnum hashFlags, string HA1, string HA2, string nonce, string qop, string nc, string cnonce)
        {
            string response;
            IAuthenticateTools iAuthenticateTools = new AuthenticateTools();
            // A null or empty qop selects the short form MD5(HA1:nonce:HA2); otherwise nc, cnonce
            // and qop sit between nonce and HA2 in that order.
            if (String.IsNullOrEmpty(qop))
            {
                response = iAuthenticateTools.PerformMD5(HA1 + ":" + nonce + ":" + HA2, hashFlags);
            }
            else
            {
                response = iAuthenticateTools.PerformMD5(String.Format("{0}:{1}:{2}:{3}:{4}:{5}", HA1, nonce, nc, cnonce, qop, HA2), hashFlags);
            }
            return response;
        }

        public static string GenerateNonce(int sizeDefautIs17)
        {
            // GetNonZeroBytes fills every byte with a random value other than zero.
            var rng = new RNGCryptoServiceProvider();
            var nonce = new byte[sizeDefautIs17];

            rng.GetNonZeroBytes(nonce);

            // Each byte becomes two hex characters, so a size of 17 gives a 34-character nonce.
            return byteToHexString(nonce);
        }

        public static IContextProps GenerateDefaultContextProps()
        {
            // Sets the same browser IE and GET method defaults that the CustomContextProps
            // constructor already applies.
            var icp = new CustomContextProps();
            icp.Set(ContextPropsKeysEnum.Browser, CustomContextProps.BrowserIE);
            icp.Set(ContextPropsKeysEnum.HttpMethod, CustomContextProps.HttpMethodGet);
            return icp;
        }

        public static IContextProps GenerateContextPropsIfNull(object obj)
        {
            // A non-null object that does not implement IContextProps yields null here, not the
            // default props.
            if (obj != null) { return obj as IContextProps; }
            return GenerateDefaultContextProps();
        }

        /// <param name="opaque">optional</param>
        public static string GenerateResponseHeader(IContextProps iContextProps, string username, string password, string realm, string nonce, string uri, bool charsetUtf8, string qop, string nc, string cnonce, string opaque)
        {
            // Rejects any qop other than empty or auth before any other work is done.
            checkQopIsSupported(qop);

            if (iContextProps == null) { iContextProps = GenerateDefaultContextProps(); }

            // Wraps the given credentials in a one-user provider so the server-side calculation
            // path can be reused.
            var iPp = new CustomProvidePassword();
            iPp.AddUser(username, password);
            string response = CalculateResponse(
                iContextProps
                , iPp
                , nonce
                , uri
                , realm
                , username
                , charsetUtf8 ? "utf-8" : string.Empty
                , qop
                , nc
                , cnonce
            );

            // Helpers.Quote is applied to every quoted value, and the algorithm is written as MD5.
            string ret = string.Format("Digest username=\"{0}\",realm=\"{1}\",nonce=\"{2}\",uri=\"{3}\",algorithm=MD5,response=\"{4}\"", Helpers.Quote(username), Helpers.Quote(realm), Helpers.Quote(nonce), Helpers.Quote(uri), Helpers.Quote(response));

            if (charsetUtf8)
            {

                ret += ", charset=\"utf-8\""; //always UTF8 for the moment
            }
            // The qop, nc and cnonce fields are appended only when qop is non-empty, and qop is
            // always written as auth.
            if (!String.IsNullOrEmpty(qop))
            {
                ret += ", qop=\"auth\", nc=\"" + nc + "\", cnonce=\"" + cnonce + "\"";
            }

            return ret;
        }

        public static string GenerateResponseHeader(IContextProps iContextProps, string username, string password, string realm, string nonce, string uri)
        {
            // Passes null qop, nc and cnonce, so the header has no qop fields.
            return GenerateResponseHeader(iContextProps, username, password, realm, nonce, uri, null, null, null);
        }

        public static string GenerateResponseHeader(IContextProps iContextProps, string username, string password, string realm, string nonce, string uri, string qop, string nc, string cnonce)
        {
            // Default props are used when iContextProps is null.
            iContextProps = GenerateContextPropsIfNull(iContextProps);

            // charsetUtf8 is true only when the browser property equals "IE", the default, so
            // callers using defaults get charset utf-8 in both the hash and the header.
            bool charsetUtf8 = iContextProps.GetProp((int)ContextPropsKeysEnum.Browser).ToString() == CustomContextProps.BrowserIE;
            return GenerateResponseHeader(iContextProps, username, password, realm, nonce, uri, charsetUtf8, qop, nc, cnonce, null);
        }
        private static string byteToHexString(byte[] hash)
        {
            var hexString = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                hexString.Append(hash[i].ToString("x2"));
            }

            return hexString.ToString();
        }
        private static bool stringCanBeISO8859_1Encoded(string s)
        {
            // Characters missing from ISO-8859-1 come back as '?' after the round trip, so "é"
            // passes while "€" fails the byte comparison below.
            var iso8859_1Encoding = Encoding.GetEncoding("ISO-8859-1");
            // Encode the string in a sixteen-bit-per-encoding.
            byte[] bytes = Encoding.Unicode.GetBytes(s);

            // convert it to an 8-bit encoding
            byte[] isoBytes = Encoding.Convert(Encoding.Unicode, iso8859_1Encoding, bytes);

            // convert it back to a sixteen-bit encoding
            byte[] uniBytes = Encoding.Convert(iso8859_1Encoding, Encoding.Unicode, isoBytes);

            // if length is not the same then total conversion is false
            if (uniBytes.Length != bytes.Length)
            {
                return false;
            }

            // for each byte, if not equal, get out and return false
            for (int i = 0; i < uniBytes.Length; i++)
            {
                if (uniBytes[i] != bytes[i])
                {
                    return false;
                }
            }

            // otherwise, DO return true
            return true;
        }

        private static bool checkBrowserForISO8859_1Encoding(string browser, string user, string password)
        {
            // A null browser counts as empty, and the Chrome test ignores case.
            browser = (browser ?? string.Empty).ToLower();
            if ("chrome" == browser) {
                return false;
            }

            // A known password must be representable too, so user "josé" with password "€uro"
            // gives false; when no password is known only the username decides.
            if (password != null)
            {
                //we really can't know the user you think you have typed because stored user is not encoded
                //same reason for password
                if (stringCanBeISO8859_1Encoded(user) && stringCanBeISO8859_1Encoded(password))
                {
                    return true;
                }
            }
            else if (stringCanBeISO8859_1Encoded(user))
            {
                //we really can't know the user you think you have typed because stored user is not encoded
                return true;
            }

            return false;

        }

        ///Username encoded as ISO if encoding is ISO and UTF-8 otherwise. Outputs = ISO if encoding is ISO and UTF-16 otherwise
        private static AuthenticateToolsHashFlagsEnum getHashFlag(IContextProps iContextProps, string username, string charset, IProvidePassword iProvidePassword)
        {
            string password = null;
            try
            {
                AuthenticateToolsHashFlagsEnum hashFlags;
                bool iso8859_1Encoding = false;
                // A provider failure is ignored and leaves password null, so only the username
                // decides the encoding.
                if (iProvidePassword != null) { try{password = iProvidePassword.GetPassword(username, 0, null);}catch(Exception dontcare){} }
                // Calls ToString on the browser property, so a context without that property
                // throws here.
                string browser = iContextProps.GetProp((int)ContextPropsKeysEnum.Browser).ToString();
                iso8859_1Encoding = checkBrowserForISO8859_1Encoding (browser, username, password);
                if (iso8859_1Encoding)
                {
                    hashFlags = AuthenticateToolsHashFlagsEnum.ISO_8859_1;
                }
                else
                {
                    // Every other case uses UTF_8; Default and ASCII are never chosen here.
                    hashFlags = AuthenticateToolsHashFlagsEnum.UTF_8;
                }

                return hashFlags;
            }
            finally
            {
				password = String.Empty;
            }
        }

        private static void checkQopIsSupported(string qop)
        {
            // The check ignores case, so "AUTH" passes while "auth-int" throws
            // NotSupportedException.
            if (!string.IsNullOrEmpty(qop) && qop.ToLower() != "auth")
            {
                throw new NotSupportedException("only empty or \"auth\" qop is currently supported");
            }
        }

    }
}
