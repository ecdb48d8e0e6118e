/*
 * Validates HTTP Digest Authorization headers. Authenticate parses the header into name-value
 * pairs, enforces qop when AuthRequired is set and checks the nonce through an optional
 * IValidateDigestNonce. It then has CalculateDigestResponse compute the expected response and
 * compares that with the client's. On success it keeps the username, the provider's password and
 * the HA1 used; header parsing first shields the uri value, which may contain quotes or commas,
 * before a regular expression splits the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.Core.Strings;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http
{
    [Guid("2BFFFB49-0137-44bf-A2B6-C76D3813DF42")]
    [ComVisible(true)]
    public class DigestAuthenticate : IValidateDigestNonce, IDigestAuthenticate
    {
        /// <summary>
        /// Matches name=value, where the value is either a quoted run without inner quotes or an
        /// unquoted token ending at a quote, space, comma, tab, CR or LF.
        /// </summary>
        static Regex regExAuthHeader = new Regex(@"(?<name>\w+)=(""(?<val>[^""]*)""|(?<val>[^"" ,\t\r\n]+))", RegexOptions.Compiled);
        /// <summary>
        /// Keys that may follow uri; the nearest one after uri=" marks where the uri value ends.
        /// </summary>
        static string[] keysToLookupAfterUriEq = new string[] { "username=\"", "realm=\"", "nonce=\"", "cnonce=\"", "nc=", "algorithm=", "response=\"", "qop=\"", "charset=" };
        /// <summary>
        /// Quotes inside the uri are swapped for this private-use character so the quoted branch of
        /// the regex does not stop early, and are swapped back after matching.
        /// </summary>
        private static string Utf16PrivateUseAreaFirstChar = "\uE000";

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

        IValidateDigestNonce iValidateDigestNonce = null;

        public DigestAuthenticate()
        {
        }

        public DigestAuthenticate(IValidateDigestNonce iValidateDigestNonce)
        {
            this.iValidateDigestNonce = iValidateDigestNonce;
        }

        public IValidateDigestNonce IValidateDigestNonce { get { return iValidateDigestNonce; } set { iValidateDigestNonce = value; } }

        public bool AuthRequired { get; set; }

        #region IDigestAuthenticate Members

        public string HA1 { get; set; }

        /// <summary>
        /// Attempts to authenticate against what was read in Request.Headers["Authorizaton"]
        /// </summary>
        /// <param name="authHeader">
        /// gets it from Request.Headers["Authorizaton"]
        /// </param>
        /// <returns></returns>
        public bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            IDictionary<string, string> valsInAuthHeader = GetValsInAuthHeader(authHeader);

            string qop;
            if (!valsInAuthHeader.TryGetValue(QOP, out qop)) { qop = string.Empty; }
            // The comparison with auth is case-sensitive and happens before the nonce check.
            if (AuthRequired && qop != AUTH) { throw new AuthenticateException("Quality Of Protection was expected to be auth, but [qop=auth] was not found in reponse authentication header", AuthenticateExceptionEnum.QopEqualAuthExpected); }
            // Set before the checks below, so UserName holds the last attempted user even on
            // failure; a missing username throws KeyNotFoundException.
            userName = valsInAuthHeader[USERNAME];
            if (!IsValidNonce(valsInAuthHeader)) { return false; }

            string response = valsInAuthHeader[RESPONSE];

            // Ok, now that we have the cliend's response, compare it to what we expect it to be
            // If they match, the authentic client has sent in a request with a correct username & password
            string myResponse = calculateResponse(iContextProps, authHeader, iProvidePassword);
            // The expected response is lowercase hex and the comparison is ordinal, so an
            // uppercase client response fails.
            bool res = myResponse == response;
            // The password is fetched again only after a match.
            if (res) { this.password = iProvidePassword.GetPassword(userName, 0, null); } //store password for api to be used with token based requests
            return res;
        }

        protected string userName = null;
        public string UserName { get { return userName; } }

        protected string password = null;
        /// <summary>
        /// Returns the authenticated password. Param IProvidePassword must not return null.
        /// </summary>
        public string Password { get { return password; } }

        #endregion IDigestAuthenticate Members

        static int IndexOfKey(string authHeader, string strToFind)
        {
            // Trying ",key" first avoids matching "nonce=\"" inside "cnonce=\"" and similar
            // overlaps; without a comma match it falls back to the first plain occurrence.
            int ret = authHeader.IndexOf("," + strToFind);
            if (ret >= 0) { return ret; }
            ret = authHeader.IndexOf(strToFind);
            return ret;
        }

        public static IDictionary<string, string> GetValsInAuthHeader(string authHeader)
        {
            //uri is encoded in utf-8 and needs special treatment

            int startIndexOfUri;

            startIndexOfUri = authHeader.IndexOf("uri=\"");
            int endIndexOfUri = int.MaxValue;
            int iFoo;
            foreach (var key in keysToLookupAfterUriEq)
            {
                iFoo = IndexOfKey(authHeader, key);
                if (iFoo >= 0 && iFoo > startIndexOfUri && iFoo < endIndexOfUri)
                {
                    // Steps back to the last quote before the key, which closes uri, and then one
                    // more character to the last uri character; in uri="/x",nonce="n" it lands on
                    // the x.
                    iFoo = authHeader.LastIndexOf("\"", iFoo) - 1;
                    if (iFoo >= 0 && iFoo > startIndexOfUri)
                    {
                        endIndexOfUri = iFoo;
                    }
                }
            }

            // Stays int.MaxValue when no known key follows uri, and in that case the header is
            // parsed unchanged.
            if (endIndexOfUri != int.MaxValue)
            {
                //found an uri
                var strUri = authHeader.SmartSubString(startIndexOfUri + 5, endIndexOfUri - startIndexOfUri - 5 + 1);
                strUri = strUri.Replace("\"", Utf16PrivateUseAreaFirstChar);

                // Rebuilds the header with the shielded uri and resumes at endIndexOfUri + 2, just
                // past the closing quote.
                authHeader = authHeader.SmartSubString(0, startIndexOfUri) + "uri=\"" + strUri + "\"" + authHeader.SmartSubString(endIndexOfUri + 2);
            }


            //extract all other values and unquote if quoted
            IDictionary<string, string> ret = regExAuthHeader.Matches(authHeader).Cast<Match>().ToDictionary(m => m.Groups["name"].Value, m => Helpers.Unquote(m.Groups["val"].Value));

            //uri decoding and fusion with others.
            string strUriCorrected = null;
            // The dictionary comes from ToDictionary, which throws ArgumentException on a repeated
            // parameter name; this loop then puts the quotes back into uri.
            foreach (var kvp in ret)
            {
                if (kvp.Key == URI)
                {
                    strUriCorrected = kvp.Value.Replace(Utf16PrivateUseAreaFirstChar, "\"");
                }
            }

            if (strUriCorrected != null) { ret[URI] = strUriCorrected; }

            return ret;
        }


        #region IValidateDigestNonce Members
        public int TimeoutInMinutes
        {
            get { return iValidateDigestNonce.TimeoutInMinutes; }
            set { throw new NotImplementedException(); }
        }

        public bool IsValidNonce(IDictionary<string, string> valsInAuthHeader)
        {

            // With no validator, every nonce is accepted.
            if (iValidateDigestNonce == null) { return true; }
            return iValidateDigestNonce.IsValidNonce(valsInAuthHeader);
        }

        public void Add(string nonce)
        {
            // Storing nonces needs a validator, so having none raises an AuthenticateException.
            if (iValidateDigestNonce == null) { throw new AuthenticateException("iValidateDigestOnce is null", AuthenticateExceptionEnum.NoIValidateDigestOnce); }
            iValidateDigestNonce.Add(nonce);
        }

        #endregion IValidateDigestNonce Members

        public string GenerateNonce()
        {
            throw new NotImplementedException();
        }

        private string calculateResponse(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            // A new calculator is made on each call and given this instance's calculateDigestHA1;
            // when that is null, HA1 is hashed from the provider's password.
            ICalculateDigestResponse iCalculateDigestResponse = new CalculateDigestResponse();

            iCalculateDigestResponse.CalculateDigestHA1 = this.calculateDigestHA1;

            string response = iCalculateDigestResponse.CalculateResponse(iContextProps, authHeader, iProvidePassword);
            // Copies back the HA1 the calculator used.
            HA1 = iCalculateDigestResponse.HA1;
            return response;
        }
        protected ICalculateDigestHA1 calculateDigestHA1 = null;

        public void Dispose()
        {
            // Resets the stored password string.
            password = string.Empty;
        }
    }
}
