/*
 * Finishes an implicit-flow sign-in on the callback that receives the provider's tokens in the
 * query string. It accepts them only when the state matches the one OIDCHttpModule saved in the
 * session, then stores them in OAuth2SessionData. It sets the user from a verified ID token whose
 * nonce matches the session or, when there is no ID token, from user info fetched with the access
 * token. It then redirects onward, or, if any step fails, clears the OAuth2 session data and
 * redirects to Error.aspx.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using System.Security;
using ZalviRo.Core.Strings;
using DVBLL.OAuth2;
using DVBLL.OAuth2.Jwt;
using Jose;
using ZalviroHelpers = ZalviRo.Core;

namespace DVWEB.oauth2
{
    public class OAuth2AuthenticatedStep2 : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            var session = context.Session;
            var request = context.Request;
            var response = context.Response;
            string access_token_ns = null;
            string id_token_ns = null;

            try
            {
                // the tokens are taken only as the answer to the sign-in this session started (OIDCHttpModule's state)
                var state = request.QueryString["state"];
                // A missing state, or one that differs from session "oauth2:state", rejects the
                // request before any token is read.
                if (state == null || state != session["oauth2:state"] as string)
                {
                    throw new SecurityException("invalid OAuth2 state");
                }

                var access_tokenSS = request.QueryString["access_token"].ToSecureString(true);
                var id_token = request.QueryString["id_token"];
                var id_tokenSS = id_token == null ? null : id_token.ToSecureString(true);
                // The tokens are stored before validation; if a later step fails, the error path
                // clears them again.
                OAuth2SessionData.AccessToken = access_tokenSS;
                OAuth2SessionData.IdToken = id_tokenSS;
                access_token_ns = access_tokenSS.ToNonSecureString();
                if (id_tokenSS != null) id_token_ns = id_tokenSS.ToNonSecureString();
                
                if (id_token_ns != null)
                {
                    var certificates = CertificateUtilities.LoadAndPrepareModulusAndExponentFromCertsLocation(
                        Global.OAuth2GlobalProperties.JwtCertificateFilePath);
                    JwsAlgorithm algorithm = id_token_ns.GetAlgorithm();
                    string jsonSerializedPayload =
                        id_token_ns.ValidateAndGetPayload(algorithm, certificates);
                    // the ID token answers this sign-in only with the nonce OIDCHttpModule sent for it
                    if ((string)Newtonsoft.Json.Linq.JObject.Parse(jsonSerializedPayload)["nonce"] != session["oauth2:nonce"] as string)
                    {
                        throw new SecurityException("invalid OIDC nonce");
                    }
                    CommonOIDC.SetDVUserFromOpenIdToken(context, jsonSerializedPayload,
                        DVWEB.oauth2.WebServices.StaticSechlpSXZalviRoUserPasswordCallbackWS.GetInstance());
                }
                else
                {
                    CommonOIDC.ReadUserInfoAndSetDVUserWithAccessToken(context, access_token_ns,
                        DVWEB.oauth2.WebServices.StaticSechlpSXZalviRoUserPasswordCallbackWS.GetInstance());
                }

                var target_page_after_authenticated = context.Session["oauth2:target_page_after_authenticated"];

                string url;
                // With a saved target page the browser is sent to token.ashx, where OIDCHttpModule
                // discards the session token and starts a new authorization; application path
                // "/DVWEB" gives "/DVWEB/oauth2/token.ashx".
                if (target_page_after_authenticated != null)
                {
                    var targetPageAfterAuthenticated = new UriBuilder(ZalviRo.ZalviroUri.RebuildOriginalUri(request, request.Url))
                    {
                        Path = request.ApplicationPath//on revient à la racine, on vas donc chercher le OAuth2AuthorizedByCodePKCE.aspx dans le token.ashx
                    };
                    targetPageAfterAuthenticated.Path += "/oauth2/token.ashx";
                    url = targetPageAfterAuthenticated.Uri.ToString();
                }
                else
                {
                    // redirect back to the homepage
                    var uriBuilder = new UriBuilder
                    {
                        Scheme = request.Url.Scheme,
                        Host = request.Url.Host,
                        Path = System.Web.VirtualPathUtility.ToAbsolute("~/")
                    };
                    url = uriBuilder.Uri.ToString();
                }

                ZalviRo.Core.Win32.Kernel.OutputDebugString("OAuth2AuthenticatedStep2targetPage, redirecting to " + url + "\n");
                response.Redirect(url);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Response.Redirect ends the request by raising ThreadAbortException; rethrowing
                // it keeps a successful redirect out of the error path.
                throw;
            }
            catch (Exception ex)
            {
                response.Clear();
                context.Session["lastError"] = ex;
                // The empty catch absorbs anything Redirect raises, and the finally clears the
                // OAuth2 session data in every case.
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
                // Runs on every exit, including the aborting redirect and the error path, so each
                // plain-text token copy made above is passed to Wipe.
                if (access_token_ns != null) access_token_ns.Wipe();
                if (id_token_ns != null) id_token_ns.Wipe();
            }
            response.Flush();
        }

        /// <summary>
        /// Returning false means ASP.NET creates a new handler instance for each request instead of
        /// reusing this one.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
