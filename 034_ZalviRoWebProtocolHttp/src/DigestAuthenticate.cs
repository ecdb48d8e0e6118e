/*
 * Server-side HTTP Digest authentication. Authenticate parses the client header with
 * GetValsInAuthHeader, can insist on qop=auth, consults an optional nonce validator, then
 * recomputes the expected response through CalculateDigestResponse and compares it with the
 * client's. On success it fetches and keeps the password, and it exposes the HA1 it used.
 * GetValsInAuthHeader shields the uri value, which may contain quotes and commas, before a regex
 * splits the name=value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Runtime.InteropServices;
using ZalviRo.Core.Strings;

namespace ZalviRo.Web.Protocol.Http
{
    [ComVisible(true)]
    [Guid("2BFFFB49-0137-44bf-A2B6-C76D3813DF42")]
    public class DigestAuthenticate : IAuthenticate, IZalviRoWebProtocollHttpAuthenticate
        , IValidateDigestNonce, IDigestAuthenticate
        , IDisposable
    {

        #region various constants
        public const string USERNAME = "username";
        public const string REALM = "realm";
        public const string NONCE = "nonce";
        public const string URI = "uri";
        public const string QOP = "qop";
        public const string AUTH = "auth";
        public const string NC = "nc";
        public const string CNONCE = "cnonce";
        public const string CHARSET = "charset";
        public const string RESPONSE = "response";
        public const string UTF8 = "utf-8";
        #endregion

        /// <summary>
        /// Matches name="quoted value" or name=bare-token. The bare form stops at a quote, space,
        /// comma, tab or newline, and both forms fill the same val group.
        /// </summary>
        private static System.Text.RegularExpressions.Regex regExAuthHeader = new System.Text.RegularExpressions.Regex(@"(?<name>\w+)=(""(?<val>[^""]*)""|(?<val>[^"" ,\t\r\n]+))", System.Text.RegularExpressions.RegexOptions.Compiled);
        private IValidateDigestNonce iValidateDigestNonce = null;
        protected string userName;
        protected string password;
        protected ICalculateDigestHA1 calculateDigestHA1 = null;

        public IValidateDigestNonce IValidateDigestNonce
        {
            get
            {
                return iValidateDigestNonce;
            }
            set
            {
                iValidateDigestNonce = value;
            }
        }

        public DigestAuthenticate()
        {
        }

        public DigestAuthenticate(IValidateDigestNonce iValidateDigestNonce)
        {
            this.iValidateDigestNonce = iValidateDigestNonce;
        }

        public bool AuthRequired { get; set; }

        public string HA1 { get; set; }

        public bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            var valsInAuthHeader = GetValsInAuthHeader(authHeader);

            string qop;
            if (!valsInAuthHeader.TryGetValue(QOP, out qop))
            {
                qop = string.Empty;
            }
            // Checked only when AuthRequired is set. The comparison is case-sensitive, so
            // qop="Auth" is rejected.
            if (AuthRequired && qop != AUTH)
            {
                throw new AuthenticateException("Quality Of Protection was expected to be auth, but [qop=auth] was not found in reponse authentication header", AuthenticateExceptionEnum.QopEqualAuthExpected);
            }

            // username and response are required; a header without either one throws
            // KeyNotFoundException from the indexer.
            userName= valsInAuthHeader[USERNAME];
            if (!IsValidNonce(valsInAuthHeader))
            {
                return false;
            }

            string response = valsInAuthHeader[RESPONSE];
            // The expected response is computed again from the whole header, and this call also
            // sets HA1.
            bool ret= fixedTimeEquals(calculateResponse(iContextProps, authHeader, iProvidePassword), response);
            if (ret)
            {
                // A second provider lookup, so the stored password is the provider's current value
                // for userName.
                password = iProvidePassword.GetPassword(userName, 0, null);
            }
            return ret;
        }

        public string UserName
        {
            get
            {
                return userName;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
        }

        /// <summary>
        /// Placeholder that stands in for double quotes inside the uri value while the regex runs,
        /// then is turned back into quotes.
        /// </summary>
        static private string Utf16PrivateUseAreaFirstChar = "\uE000";
        /// <summary>
        /// Keys that may follow uri; the earliest one found after uri= marks where the uri value
        /// ends. nc, algorithm and charset have no opening quote because their values can be bare.
        /// </summary>
        static string[] keysToLookupAfterUriEq = new string[] 
                { 
                    USERNAME + @"=""",
                    REALM + @"=""",
                    NONCE + @"=""",
                    CNONCE + @"=""",
                    NC + @"=",
                    "algorithm=",
                    RESPONSE + @"=""",
                    QOP + @"=""",
                    CHARSET+@"="
                };
        /// <summary>
        /// Prefers the key preceded by a comma, so "nonce=" is not found inside "cnonce=". Without
        /// a comma it falls back to the plain key, for example when the key directly follows
        /// "Digest ".
        /// </summary>
        static int IndexOfKey(string authHeader, string strToFind)
        {
            int i = authHeader.IndexOf("," + strToFind);
            if (i >= 0)
            {
                return i;
            }
            i = authHeader.IndexOf(strToFind);
            return i;
        }

        static public IDictionary<string, string> GetValsInAuthHeader(string authHeader)
        {
            // Position of uri=", or -1 when the header has no quoted uri.
            int indexUriEqual = authHeader.IndexOf(URI + "=\"");

            int minEodURI = int.MaxValue;

            foreach (var s in keysToLookupAfterUriEq)
            {
                int i = IndexOfKey(authHeader, s);
                if (i >= 0)
                {
                    if (i > indexUriEqual)
                    {
                        if (i < minEodURI)
                        {
                            // Steps back from the key to the quote that closes the previous value,
                            // then one character more, landing on the last character of the uri.
                            // For example, in uri="/a",response="x" the key is at 8, the quote at
                            // 7, and the end is 6, which is 'a'.
                            i = authHeader.LastIndexOf('\"', i) - 1;
                            if ((i >= 0) && (i > indexUriEqual))
                            {
                                minEodURI = i;
                            }
                        }
                    }
                }
            }

            if (minEodURI != int.MaxValue)
            {
                // Takes the text between uri=" (5 characters) and that end, hides inner quotes
                // with the placeholder, and rebuilds the header so the regex sees one quoted
                // token. The example above gives "/a", and the rest resumes at the comma.
                string strURI= authHeader.SmartSubString(indexUriEqual + 5, minEodURI - indexUriEqual - 5 + 1);
                strURI = strURI.Replace("\"", Utf16PrivateUseAreaFirstChar);
                authHeader = authHeader.SmartSubString(0, indexUriEqual) + URI + @"=""" + strURI + "\"" + authHeader.SmartSubString(minEodURI + 2);
            }

            // Repeated parameter names make ToDictionary throw, and every value passes through
            // Helpers.Unquote.
            var ret = regExAuthHeader.Matches(authHeader).Cast<Match>()
                .ToDictionary(m => m.Groups["name"].Value, m => Helpers.Unquote(m.Groups["val"].Value));
            string uri= null;
            foreach(var kvp in ret)
            {
                if (kvp.Key == URI)
                {
                    // Puts back the quotes that the placeholder hid in the uri.
                    uri = kvp.Value.Replace(Utf16PrivateUseAreaFirstChar, "\"");
                }
            }
            if (uri != null)
            {
                ret[URI] = uri;

            }

            return ret;
        }


        #region IValidateDigestNonce Members

        public int TimeoutInMinutes
        {
            get
            {
                return iValidateDigestNonce.TimeoutInMinutes;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// returns true if no iValidateDigestOnce was set
        /// </summary>
        public bool IsValidNonce(IDictionary<string, string> valsInAuthHeader)
        {
            if (iValidateDigestNonce == null)
            {
                return true;
            }
            return iValidateDigestNonce.IsValidNonce(valsInAuthHeader);
        }

        /// <summary>
        /// Registers a nonce with the validator; without a validator it throws
        /// AuthenticateException with NoIValidateDigestOnce.
        /// </summary>
        public void Add(string nonce)
        {
            if (iValidateDigestNonce == null)
            {
                throw new AuthenticateException("iValidateDigestOnce is null", AuthenticateExceptionEnum.NoIValidateDigestOnce);
            }
            iValidateDigestNonce.Add(nonce);
        }

        #endregion

        public string GenerateNonce()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same accumulate-all comparison as in AuthenticateTools: every character of a is visited,
        /// and two nulls count as equal.
        /// </summary>
        private static bool fixedTimeEquals(string a, string b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            int diff = a.Length ^ b.Length;
            for (int i = 0; i < a.Length; i++)
            {
                diff |= a[i] ^ (i < b.Length ? b[i] : 0);
            }
            return diff == 0;
        }

        private string calculateResponse(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            // Creates a new calculator on each call and gives it this instance's
            // calculateDigestHA1. Its HA1 is copied back so that callers can read it after
            // Authenticate.
            ICalculateDigestResponse iCalculateDigestResponse = new CalculateDigestResponse();
            iCalculateDigestResponse.CalculateDigestHA1 = calculateDigestHA1;
            string response = iCalculateDigestResponse.CalculateResponse(iContextProps, authHeader, iProvidePassword);
            HA1 = iCalculateDigestResponse.HA1;
            return response;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Clears only the stored password; UserName and HA1 keep their values.
            password = string.Empty;
        }

        #endregion
    }
}
