/*
 * Completes the OAuth2 authorization-code-with-PKCE callback. Page_Load checks the returned state
 * against the session and posts the code and the session's code verifier to the token endpoint. It
 * then turns the JSON reply into a signed-in user: an ID token is checked against certificates
 * from the configured file, and without one the access token is used to read user information.
 * Both tokens are stored in OAuth2SessionData before the browser goes to the page saved in
 * session, or else to the site root. Any failure stores the error in session, redirects to
 * Error.aspx and clears the OAuth2 session data.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Exceptions;
using ZalviRo.Configuration;
using ZalviRo.Net;
using ZalviRo.Core.Threading.Tasks;
using DVBLL.OAuth2;
using DVBLL.OAuth2.Api;
using System.Collections.Concurrent;
using DVBLL.OAuth2.Jwt;
using ZalviRo;
using System.Diagnostics.PerformanceData;
using ZalviRo.Core;
using ZalviroHelpers = ZalviRo.Core;

namespace DVWEB.oauth2
{
    public class OAuth2AuthorizedByCodePKCE : System.Web.UI.Page
	{
        protected System.Web.UI.HtmlControls.HtmlForm form1;
		
		protected void Page_Load(object sender, EventArgs e)
		{
            var context = this.Context;
            var session = Session;
            var request = Request;
            var response = Response;
            // Plain-string token copies are declared outside the try so the finally block can wipe
            // them whichever way the method leaves.
            string access_token_ns = null;
            string id_token_ns = null;
            string client_secret_ns = null;

            try
            {
                // STEP 3. Receiving and validating results from the server
                //If the response is valid (the token is granted), the browser receives a code
                string state = Request.QueryString["state"];
                // The state echoed back in the query string must equal the value stored in session
                // before the browser was sent to the provider; a missing or different value aborts
                // the flow.
                if (state == null || state != session["oauth2:state"].ToString())
                {
                    throw new Exception("invalid OAuth2 state");
                }

                //STEP 4. Exchange the code for access token and ID token
                //The app's backend server makes a LOCAL HTTPS POST request to the server's Token endpoint URI to swap the code for an access token.
                string code = Request.QueryString["code"];

                var formVariables = new List<KeyValuePair<string, string>>();
                formVariables.Add(new KeyValuePair<string, string>("grant_type", "authorization_code")); //mandatory
                formVariables.Add(new KeyValuePair<string, string>("client_id", Global.OAuth2GlobalProperties.Client_ID)); //mandatory
                // The token endpoint compares redirect_uri with the one from the authorization
                // request, so it is rebuilt from this page's URL with the query removed, e.g.
                // .../OAuth2AuthorizedByCodePKCE.aspx?code=a&state=b becomes
                // .../OAuth2AuthorizedByCodePKCE.aspx.
                var redirect_uri = new System.UriBuilder(request.Url);
                redirect_uri.Query = null;
                formVariables.Add(new KeyValuePair<string, string>("redirect_uri", redirect_uri.Uri.ToString())); //mandatory
                var code_verifier = session["oauth2:code_verifier"];
                // The verifier lives only in session, so once the session is lost the code can no
                // longer be redeemed and the user has to start again.
                if (code_verifier == null)
                {
                    throw new Exception("session has expired, please try again.");
                }
                formVariables.Add(new KeyValuePair<string, string>("code_verifier", code_verifier.ToString())); //mandatory when response_type=code
                formVariables.Add(new KeyValuePair<string, string>("code", code)); //mandatory when response_type=code

                // The secret is sent only when the flag is on and the configured secret is not
                // null.
                if (Global.OAuth2GlobalProperties.TokenEndpointNeedsClientSecretInPKCEMode)
                {
                    var client_secret = Global.OAuth2GlobalProperties.ClientSecret;
                    if (client_secret != null)
                    {
                        formVariables.Add(new KeyValuePair<string, string>("client_secret", client_secret)); //optional, not sure anybody uses it, used with Google ?
                    }
                }

                var tokenEndpoint = new Uri(Global.OAuth2GlobalProperties.TokenUri);

                var httpClient = new System.Net.Http.HttpClient();
                var formContent = new System.Net.Http.FormUrlEncodedContent(formVariables);
                // Both async calls are waited on synchronously, so the page thread is held until
                // the token endpoint answers.
                var httpResponseMessage = httpClient.PostAsync(tokenEndpoint, formContent).WaitWithEvents(delay: 100);
                var responseString = httpResponseMessage.Content.ReadAsStringAsync().WaitWithEvents(delay: 100);
                // Any status of 400 or above becomes an exception carrying the reason phrase and,
                // when present, the response body, which ends on the error page through the catch
                // below.
                if ((int)httpResponseMessage.StatusCode >= 400)
                {
                    throw new Exception("StatusCode=" + httpResponseMessage.ReasonPhrase + (responseString == null ? string.Empty : System.Environment.NewLine + responseString));
                }

                var authorizedResponse = ResponseBase.FromJson<AuthorizedResponse>(responseString);

                // With an ID token the user comes from its verified payload; the algorithm is read
                // from the token itself and the signature is checked against the loaded
                // certificates before the payload is used.
                if (authorizedResponse.id_token != null)
                {//only with openid connect, this contains the DV logon as well as other information
                    var certificates = CertificateUtilities.LoadAndPrepareModulusAndExponentFromCertsLocation(Global.OAuth2GlobalProperties.JwtCertificateFilePath);
                    var algorithm = authorizedResponse.id_token.GetAlgorithm();
                    string jsonSerializedPayload = authorizedResponse.id_token.ValidateAndGetPayload(algorithm, certificates);
                    CommonOIDC.SetDVUserFromOpenIdToken(context, jsonSerializedPayload,
                        DVWEB.oauth2.WebServices.StaticSechlpSXZalviRoUserPasswordCallbackWS.GetInstance());
                }
                else
                {
                    CommonOIDC.ReadUserInfoAndSetDVUserWithAccessToken(context, authorizedResponse.access_token,
                        DVWEB.oauth2.WebServices.StaticSechlpSXZalviRoUserPasswordCallbackWS.GetInstance());
                }

                // The session keeps the secure forms; the plain copies are taken so the finally
                // block can wipe them.
                var access_tokenSS = authorizedResponse.access_token.ToSecureString(true);
                var id_tokenSS = authorizedResponse.id_token == null ? null : authorizedResponse.id_token.ToSecureString(true);
                OAuth2SessionData.AccessToken = access_tokenSS;
                OAuth2SessionData.IdToken = id_tokenSS;
                access_token_ns = access_tokenSS.ToNonSecureString();
                if (id_tokenSS != null) id_token_ns = id_tokenSS.ToNonSecureString();

                // Redirect back to the originally requested page, or to the homepage
                var targetPage = context.Session["oauth2:target_page_after_authenticated"];
                string url;
                if (targetPage != null)
                {
                    url = targetPage.ToString();
                }
                else
                {
                    var uriBuilder = new UriBuilder
                    {
                        Scheme = request.Url.Scheme,
                        Host = request.Url.Host,
                        Path = System.Web.VirtualPathUtility.ToAbsolute("~/")
                    };
                    url = uriBuilder.Uri.ToString();
                }

                response.Redirect(url);
            }
            catch (System.Threading.ThreadAbortException)
            {// ignore these, happens when response.Redirect is called but no harm done
            }
            catch (Exception ex)
            {
                var message = ex.GetMessage(true, 5, true, true, 0);
                ZalviRo.Core.Win32.Kernel.OutputDebugString(message);
                // Only the flattened message is kept in session, in a fresh exception that
                // replaces the original.
                ex = new Exception(message);//otherwise old invalidations etc. cause trouble
                response.Clear();
                context.Session["lastError"] = ex;
                // The inner catch stops the redirect's thread abort or any other failure from
                // escaping, and the finally clears the OAuth2 session data so a retry starts
                // clean.
                try
                {
                    response.Redirect("~/Error.aspx", true/*Ends Response*/);
                }
                catch
                {
                }
                finally
                {
                    DVBLL.OAuth2.OAuth2SessionData.Clear(context.Session);
                }
                return;
            }
            finally
            {
                // Runs on success, failure and redirect alike, wiping every plain-string copy that
                // was set.
                if (client_secret_ns != null) client_secret_ns.Wipe();
                if (access_token_ns != null) access_token_ns.Wipe();
                if (id_token_ns != null) id_token_ns.Wipe();
            }

            response.Flush();
        }
    }
}
