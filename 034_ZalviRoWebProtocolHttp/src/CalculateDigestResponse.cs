/*
 * Computes HTTP Digest (MD5) values. HA1 comes from username, realm and password; HA2 comes from
 * the HTTP method and uri; the response comes from HA1, nonce and HA2, plus nc, cnonce and qop
 * when qop is present. DetermineHashFlags chooses one text encoding for all three hashes:
 * ISO-8859-1 when the browser is not Chrome and the user and password fit that encoding, UTF-8
 * otherwise. The instance method parses a client header and can hand HA1 to an
 * ICalculateDigestHA1. The static helpers also build a client Authorization header value from
 * plain credentials, create nonces and supply default context properties.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Web.Security;
using ZalviRo.Core;

namespace ZalviRo.Web.Protocol.Http
{
    public class CalculateDigestResponse : ICalculateDigestResponse
    {
        /// <summary>
        /// When set, the header-based CalculateResponse asks this object for HA1, passing the
        /// charset, instead of hashing the provider's password here.
        /// </summary>
        public ICalculateDigestHA1 CalculateDigestHA1 { get; set; }

        /// <summary>
        /// HA1 used by the most recent header-based CalculateResponse call.
        /// </summary>
        public string HA1 { get; set; }

        public string CalculateResponse(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            var valsInAuthHeader = DigestAuthenticate.GetValsInAuthHeader(authHeader);

            // nonce, uri, realm and username are required, and the indexer throws
            // KeyNotFoundException if the header lacks any of them. charset, qop, nc and cnonce
            // default to empty.
            string nonce = valsInAuthHeader[DigestAuthenticate.NONCE];
            string uri = valsInAuthHeader[DigestAuthenticate.URI];
            string realm = valsInAuthHeader[DigestAuthenticate.REALM];
            string username = valsInAuthHeader[DigestAuthenticate.USERNAME];
            string charset;
            if (!valsInAuthHeader.TryGetValue(DigestAuthenticate.CHARSET, out charset))
            {
                charset = string.Empty;
            }
            // Lowercased so that "UTF-8" matches the constant "utf-8" tested in
            // DetermineHashFlags.
            charset = charset.ToLower();

            string qop;
            if (!valsInAuthHeader.TryGetValue(DigestAuthenticate.QOP, out qop))
            {
                qop = string.Empty;
            }
            string nc;
            if (!valsInAuthHeader.TryGetValue(DigestAuthenticate.NC, out nc))
            {
                nc = string.Empty;
            }
            string cnonce;
            if (!valsInAuthHeader.TryGetValue(DigestAuthenticate.CNONCE, out cnonce))
            {
                cnonce = string.Empty;
            }

            AuthenticateToolsHashFlagsEnum hashFlagsHA1;
            AuthenticateToolsHashFlagsEnum hashFlagsHA2;
            AuthenticateToolsHashFlagsEnum hashFlagsResponse;

            // username is passed by ref because, with charset utf-8 and a non-ISO encoding, it is
            // re-encoded before it goes into HA1.
            DetermineHashFlags(iContextProps, iProvidePassword, ref username, charset, out hashFlagsHA1, out hashFlagsHA2, out hashFlagsResponse);

            string ha1;
            if (CalculateDigestHA1 == null)
            {
                ha1 = CalculateHA1(hashFlagsHA1, iProvidePassword, username, realm);
            }
            else
            {
                // The external calculator receives the username as DetermineHashFlags left it and
                // the lowercased charset.
                ha1 = CalculateDigestHA1.GetHA1(iContextProps, username, realm, charset);
            }
            HA1 = ha1;
            // HA2 is computed inside this overload from the context's HTTP method and uri.
            return CalculateResponse(iContextProps, hashFlagsHA2, hashFlagsResponse, ha1, uri, nonce, qop, nc, cnonce);
        }

        public string CalculateResponse(IContextProps iContextProps, IProvidePassword iProvidePassword, string nonce, string uri, string realm, string username, string charset)
        {
            // Passes null qop, nc and cnonce, so the response uses the short form
            // MD5(HA1:nonce:HA2).
            return CalculateResponse(iContextProps, iProvidePassword, nonce, uri, realm, username, charset, null, null, null);
        }

        public static string CalculateResponse(IContextProps iContextProps, IProvidePassword iProvidePassword, string nonce, string uri, string realm, string username, string charset, string qop, string nc, string cnonce)
        {
            AuthenticateToolsHashFlagsEnum hashFlagsHA1;
            AuthenticateToolsHashFlagsEnum hashFlagsHA2;
            AuthenticateToolsHashFlagsEnum hashFlagsResponse;

            DetermineHashFlags(iContextProps, iProvidePassword, ref username, charset, out hashFlagsHA1, out hashFlagsHA2, out hashFlagsResponse);

            string ha1 = CalculateHA1(hashFlagsHA1, iProvidePassword, username, realm);
            string ha2 = CalculateHA2(iContextProps, hashFlagsHA2, uri);

            return CalculateResponse(hashFlagsResponse, ha1, ha2, nonce, qop, nc, cnonce);
        }

        public static void DetermineHashFlags(IContextProps iContextProps, IProvidePassword iProvidePassword, ref string username, string charset, out AuthenticateToolsHashFlagsEnum hashFlagsHA1, out AuthenticateToolsHashFlagsEnum hashFlagsHA2, out AuthenticateToolsHashFlagsEnum hashFlagsResponse)
        {
            // getHashFlag only ever returns ISO_8859_1 or UTF_8, and HA2 and the response copy
            // that choice below, so all three hashes use one encoding.
            hashFlagsHA1= getHashFlag(iContextProps, username, charset, iProvidePassword);

            // With charset utf-8 and UTF_8 hashing, the username goes through UTF-8 bytes, a
            // conversion to UTF-16 and decoding back. Well-formed text keeps its characters, while
            // unpaired surrogates come back as U+FFFD.
            if (hashFlagsHA1 != AuthenticateToolsHashFlagsEnum.ISO_8859_1
                   && charset == DigestAuthenticate.UTF8)
            {
                byte[] utf8_bytes = Encoding.UTF8.GetBytes(username);
                byte[] unicode_bytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, utf8_bytes);
                username = Encoding.Unicode.GetString(unicode_bytes);
            }
            hashFlagsHA2 = hashFlagsHA1;
            hashFlagsResponse = hashFlagsHA1;
        }

        /// <summary>
        /// Runs only the encoding decision, for its effect on username, and returns the possibly
        /// adjusted name. Callers can then use the same name the hashes use.
        /// </summary>
        public static string CheckAndUpdateUserNameAccordingToContext(IContextProps iContextProps, IProvidePassword iProvidePassword, string username, string charset)
        {
            AuthenticateToolsHashFlagsEnum hashFlagsHA1;
            AuthenticateToolsHashFlagsEnum hashFlagsHA2;
            AuthenticateToolsHashFlagsEnum hashFlagsResponde;
            DetermineHashFlags(iContextProps, iProvidePassword, ref username, charset, out hashFlagsHA1, out hashFlagsHA2, out hashFlagsResponde);
            return username;
        }


        public static string CalculateHA1(IContextProps iContextProps, IProvidePassword iProvidePassword, string username, string realm, string charset)
        {
            AuthenticateToolsHashFlagsEnum hashFlags = getHashFlag(iContextProps, username, charset, iProvidePassword);
            return CalculateHA1(hashFlags, iProvidePassword, username, realm);
        }

        public static string CalculateHA1(AuthenticateToolsHashFlagsEnum hashFlags, IProvidePassword iProvidePassword, string username, string realm)
        {
            // The realm is joined into the format, then the user and password fill {0} and {1}.
            // For example, user "u", realm "r" and password "p" give the MD5 of "u:r:p".
            return new AuthenticateTools().PerformMD5("{0}:" + realm + ":{1}", username, iProvidePassword, hashFlags);
        }


        public static string CalculateHA2(IContextProps iContextProps, AuthenticateToolsHashFlagsEnum hashFlags, string uri)
        {
            // The HTTP method is read from the context; GenerateDefaultContextProps and the
            // CustomContextProps constructor set it to GET.
            string httpMethod = iContextProps.GetProp((int)ContextPropsKeysEnum.HttpMethod).ToString();
            return CalculateHA2(hashFlags, uri, httpMethod);
        }

        public static string CalculateHA2(AuthenticateToolsHashFlagsEnum hashFlags, string uri, string httpMethod)
        {
            // Hashes "METHOD:uri", for example "GET:/dir/index.html".
            return new AuthenticateTools().PerformMD5(httpMethod + ":" + uri, hashFlags);
        }

        public static string CalculateResponse(IContextProps iContextProps, AuthenticateToolsHashFlagsEnum hashFlagsHA2, AuthenticateToolsHashFlagsEnum hashFlags, string HA1, string uri, string nonce, string qop, string nc, string cnonce)
        {
            var HA2 = CalculateHA2(iContextProps, hashFlagsHA2, uri);
            return CalculateResponse(hashFlags, HA1, HA2, nonce, qop, nc, cnonce);
        }

        public static string CalculateResponse(AuthenticateToolsHashFlagsEnum hashFlags, string HA1, string HA2, string nonce, string qop, string nc, string cnonce)
        {
            string response;
            var tools = new AuthenticateTools();
            // Without qop the response is MD5(HA1:nonce:HA2). With qop it is
            // MD5(HA1:nonce:nc:cnonce:qop:HA2), for example with nc "00000001" and qop "auth"
            // placed between the nonce and HA2.
            if (String.IsNullOrEmpty(qop))
            {
                response = tools.PerformMD5(HA1 + ":" + nonce + ":" + HA2, hashFlags);
            }
            else
            {

                response = tools.PerformMD5(
                     String.Format("{0}:{1}:{2}:{3}:{4}:{5}", HA1, nonce, nc, cnonce, qop, HA2)
                     , hashFlags);
            }
            return response;
        }

        /// <summary>
        /// Fills the buffer with non-zero random bytes and returns them as lowercase hex, so a size
        /// of 17 gives 34 characters.
        /// </summary>
        public static string GenerateNonce(int sizeDefautIs17)
        {
            var rng = new RNGCryptoServiceProvider();

            var nonce = new byte[sizeDefautIs17];
            rng.GetNonZeroBytes(nonce);
            return byteToHexString(nonce);
        }

        public static IContextProps GenerateDefaultContextProps()
        {
            // Browser "IE" lets getHashFlag consider ISO-8859-1, and GET is the method that goes
            // into HA2.
            var ret = new CustomContextProps();
            ret.Set(ContextPropsKeysEnum.Browser, CustomContextProps.BrowserIE);
            ret.Set(ContextPropsKeysEnum.HttpMethod, CustomContextProps.HttpMethodGet);
            return ret;
        }

        public static IContextProps GenerateContextPropsIfNull(object obj)
        {
            // A non-null object that does not implement IContextProps becomes null through the as
            // cast; it is not replaced by defaults.
            if (obj != null)
            {
                return obj as IContextProps;
            }
            return GenerateDefaultContextProps();
        }

        public static string GenerateResponseHeader(IContextProps iContextProps, string username, string password, string realm, string nonce, string uri, bool charsetUtf8, string qop, string nc, string cnonce, string opaque)
        {
            // Rejects any qop other than empty or "auth" (compared case-insensitively) before any
            // hashing.
            checkQopIsSupported(qop);

            if (iContextProps == null)
            {
                iContextProps = GenerateDefaultContextProps();
            }

            // A one-user in-memory provider lets the server-side hash code compute the response
            // from the plain password.
            var tmp = new CustomProvidePassword();
            tmp.AddUser(username, password);

            // charsetUtf8 chooses charset "utf-8" or empty, and that value steers
            // DetermineHashFlags.
            string response = CalculateResponse(iContextProps, tmp, nonce, uri, realm, username, charsetUtf8 ? DigestAuthenticate.UTF8 : string.Empty, qop, nc, cnonce);

            // Each value goes through Helpers.Quote before being placed between quotes, and the
            // algorithm is always written as MD5.
            string headerValue = String.Format("Digest username=\"{0}\",realm=\"{1}\",nonce=\"{2}\",uri=\"{3}\",algorithm=MD5,response=\"{4}\""
                                , Helpers.Quote(username)
                                , Helpers.Quote(realm)
                                , Helpers.Quote(nonce)
                                , Helpers.Quote(uri)
                                , Helpers.Quote(response));

            if (charsetUtf8)
            {
                headerValue += ", " + DigestAuthenticate.CHARSET + "=\"" + DigestAuthenticate.UTF8 + "\"";
            }

            if (!String.IsNullOrEmpty(qop))
            {
                // The qop value is written as the constant "auth", whatever case the caller used.
                // nc and cnonce are inserted without Helpers.Quote.
                headerValue += ", " + DigestAuthenticate.QOP + "=\"" + DigestAuthenticate.AUTH + "\", " + DigestAuthenticate.NC + "=\"" + nc + "\", " + DigestAuthenticate.CNONCE + "=\"" + cnonce + "\"";
            }

            return headerValue;
        }

        public static string GenerateResponseHeader(IContextProps iContextProps, string username, string password, string realm, string nonce, string uri)
        {
            return GenerateResponseHeader(iContextProps, username, password, realm, nonce, uri, null, null, null);
        }

        public static string GenerateResponseHeader(IContextProps iContextProps, string username, string password, string realm, string nonce, string uri, string qop, string nc, string cnonce)
        {
            iContextProps = GenerateContextPropsIfNull(iContextProps);

            // utf-8 is requested exactly when the Browser property equals "IE". With a null
            // context the default is IE, so utf-8 is sent.
            bool isIE = (iContextProps.GetProp((int)ContextPropsKeysEnum.Browser).ToString() == CustomContextProps.BrowserIE);
            return GenerateResponseHeader(iContextProps, username, password, realm, nonce, uri, isIE, qop, nc, cnonce, null);
        }

        private static string byteToHexString(byte[] hash)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }


        /// <summary>
        /// Checks that s survives a UTF-16 → ISO-8859-1 → UTF-16 round trip byte for byte.
        /// Characters above U+00FF are replaced by the encoder and so fail the check; for example
        /// "é" (U+00E9) passes and "€" fails.
        /// </summary>
        private static bool stringCanBeISO8859_1Encoded(string s)
        {
            Encoding iso = Encoding.GetEncoding("ISO-8859-1");
            var unicodeBytes = Encoding.Unicode.GetBytes(s);
            var isoBytes = Encoding.Convert(Encoding.Unicode, iso, unicodeBytes);
            var unicodeBytesCheck = Encoding.Convert(iso, Encoding.Unicode, isoBytes);

            if (unicodeBytesCheck.Length != unicodeBytes.Length)
            {
                return false;
            }
            for (int i = 0; i < unicodeBytesCheck.Length; ++i)
            {
                if (unicodeBytesCheck[i] != unicodeBytes[i])
                {
                    return false;
                }
            }


            return true;
        }

        private static bool checkBrowserForISO8859_1Encoding(string browser, string user, string password)
        {
            // This test is case-insensitive, unlike the exact "Chrome" test in BasicAuthenticate,
            // and a null browser counts as empty.
            browser = (browser ?? string.Empty).ToLower();

            if ("chrome" == browser)
            {
                return false;
            }

            // A null password, meaning no provider or a failed lookup, leaves the decision to the
            // username alone.
            if (password != null)
            {
                if (stringCanBeISO8859_1Encoded(user) && stringCanBeISO8859_1Encoded(password))
                {
                    return true;
                }
            }
            else if (stringCanBeISO8859_1Encoded(user))
            {
                return true;
            }
            return false;
        }

        private static AuthenticateToolsHashFlagsEnum getHashFlag(IContextProps iContextProps, string username, string charset, IProvidePassword iProvidePassword)
        {
            string password = null;
            try
            {
                //check for password only if IProvidePassword is defined
                if (iProvidePassword != null)
                {
                    try
                    {
                        // The password is looked up only to test whether it can be encoded. Lookup
                        // errors are swallowed and treated as no password.
                        password = iProvidePassword.GetPassword(username, 0, null);
                    }
                    catch (Exception)
                    {
                    }
                }

                // A null Browser property makes ToString throw here, and the exception propagates
                // past the finally block.
                if (checkBrowserForISO8859_1Encoding(iContextProps.GetProp((int)ContextPropsKeysEnum.Browser).ToString(), username, password))
                {
                    return AuthenticateToolsHashFlagsEnum.ISO_8859_1;
                } 
                return AuthenticateToolsHashFlagsEnum.UTF_8;
            }
            finally
            {
                #region clean up
                password = string.Empty;
                #endregion
            }
        }

        private static void checkQopIsSupported(string qop)
        {
            if (!String.IsNullOrEmpty(qop) && qop.ToLower() != DigestAuthenticate.AUTH)
            {
                throw new NotSupportedException("only empty or \"" + DigestAuthenticate.AUTH + "\" qop is currently supported");
            }
        }

    }
}
