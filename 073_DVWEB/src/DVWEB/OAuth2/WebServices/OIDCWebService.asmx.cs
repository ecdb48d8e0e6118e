/*
 * SOAP service for OIDC helpers. GetOIDCInfo returns a new OIDCInformation and ignores its
 * arguments. Token does the authorization-code exchange for the caller: it posts a form with the
 * code, redirect URI, and the configured client id and secret to the configured token URI. It
 * includes code_verifier when one is given and returns the raw response body. The flags and extra
 * arguments are not read.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Services;
using ZalviRo.Core.Threading.Tasks;
using ZalviRo.Net;
using startup = DVWEB.Global;


namespace DVWEB.oauth2.WebServices
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class OIDCWebService : System.Web.Services.WebService
    {
        [WebMethod]
        public OIDCInformation GetOIDCInfo(int flags, string extra)
        {
            return new OIDCInformation();
        }

        [WebMethod]
        public string Token(string code, string redirect_uri, string code_verifier,  int flags, string extra)
        {
            // Only null selects the plain branch; an empty string still takes the PKCE branch and
            // sends an empty code_verifier.
            bool isPKCE = code_verifier != null;
            if (isPKCE)
            {
                string responseString;
                List<KeyValuePair<string, string>> keyValuePair = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair <string, string>("grant_type", "authorization_code"),
                        new KeyValuePair <string, string>("client_id", Global.OAuth2GlobalProperties.Client_ID),
                        new KeyValuePair <string, string>("redirect_uri", redirect_uri),
                        new KeyValuePair <string, string>("code_verifier", code_verifier),
                        new KeyValuePair <string, string>("code", code),
                        new KeyValuePair <string, string>("client_secret", Global.OAuth2GlobalProperties.ClientSecret)
                    };
                // new Uri throws UriFormatException when TokenUri is not an absolute URI.
                var uri = new Uri(startup.OAuth2GlobalProperties.TokenUri);
                var httpClient = new HttpClient();

                var content = new FormUrlEncodedContent(keyValuePair);
                // WaitWithEvents blocks until each task ends. HttpClient does not throw on an
                // error status, so an error body from the token endpoint is returned to the caller
                // as it is.
                responseString = httpClient.PostAsync(uri, content).WaitWithEvents().Content.ReadAsStringAsync().WaitWithEvents();
                return responseString;
            }
            else
            {
                // Same form without code_verifier, for callers that did not use PKCE.
                string responseString;
                List<KeyValuePair<string, string>> keyValuePair = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair <string, string>("grant_type", "authorization_code"),
                        new KeyValuePair <string, string>("client_id", Global.OAuth2GlobalProperties.Client_ID),
                        new KeyValuePair <string, string>("redirect_uri", redirect_uri),
                        new KeyValuePair <string, string>("code", code),
                        new KeyValuePair <string, string>("client_secret", Global.OAuth2GlobalProperties.ClientSecret)
                    };
                var uri = new Uri(startup.OAuth2GlobalProperties.TokenUri);
                var httpClient = new HttpClient();

                  var content = new FormUrlEncodedContent(keyValuePair);
                responseString = httpClient.PostAsync(uri, content).WaitWithEvents().Content.ReadAsStringAsync().WaitWithEvents();
                return responseString;
            }
        }
    }
}
