/*
 * Runs an OpenID Connect sign-in for each request to a non-exempt path when OAuth2 is enabled in
 * the global settings. Once session state is available, ManageAuthentication does one of three
 * things: it accepts tokens arriving in the query string, restores the user from a token already
 * in the session, or marks the response 401 and saves a fresh state (and a PKCE verifier) in the
 * session. Later in the same request, OnPreRequestHandlerExecute sees that 401 and redirects the
 * browser to the provider's authorization endpoint, using either the authorization-code flow with
 * PKCE or the implicit flow with a nonce. The fields _state, _code_challenge and _disablePKCE
 * carry values from the first handler to the second, so the two must run in that order within one
 * request.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using System.Security.Authentication;
using System.Security.Principal;
using DVBLL.OAuth2;
using DVBLL.OAuth2.Api;
using DVBLL.OAuth2.Jwt;
using Jose;
using ZalviRo.Core.Configuration;
using ZalviRo.Core.Exceptions;
using ZalviRo.Core.Strings;

namespace DVWEB.Code.OAuth2OIDC
{
    ///<summary>
    ///    An HttpModule that starts the OAuth2/OIDC login flow
    /// </summary>
    public class OIDCHttpModule : IHttpModule, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Absolute virtual paths that ManageAuthentication skips, among them the pages that
        /// receive the provider's answer, so reaching them does not start yet another sign-in.
        /// Matching ignores case and is done against request.FilePath, so in an application at
        /// "/DVWEB", "~/Logout.aspx" matches "/DVWEB/logout.aspx".
        /// </summary>
        private static HashSet<string> _ignoredPages;

        static OIDCHttpModule()
        {
            _ignoredPages = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/oauth2/OAuth2Authenticated.aspx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/oauth2/OAuth2AuthenticatedStep2.ashx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/oauth2/OAuth2AuthorizedByCodePKCE.aspx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/Logout.ashx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/Error.aspx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/SessionTimeout.aspx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/Logout.aspx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/MasterPageView.js"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/ActiveTheme.ashx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/dvrss.ashx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/CheckCode.ashx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/Tasks/ExportTask.aspx"));
            _ignoredPages.Add(System.Web.VirtualPathUtility.ToAbsolute("~/WebMenusBrowserService.asmx"));
        }

        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += OnApplicationAuthenticateRequest;
            context.EndRequest += OnApplicationEndRequest;
            // We need this so the 401 aren't handled by Web forms Authentication objects
            // This has to be kept in sync with IIS (= anonymous authentication has to be active in IIS Management)
            context.PostAcquireRequestState += OnPostAcquireRequestState;
            context.PreRequestHandlerExecute += OnPreRequestHandlerExecute;
        }

        /// <summary>
        /// Acts on the status set earlier in this request: a 401 becomes a redirect to the
        /// authorization endpoint, and a 500 becomes a short plain-text reply that ends the
        /// request.
        /// </summary>
        private void OnPreRequestHandlerExecute(Object sender, EventArgs e)
        {
            var context = HttpContext.Current;
            var session = context.Session;
            var response = context.Response;

            if (response.StatusCode == 401)
            {
                var request = context.Request;
                // The full original URL, query included, is rebuilt and then cut down to scheme,
                // host and application path to form the callback address.
                var uriBuilder = new UriBuilder(ZalviRo.ZalviroUri.RebuildOriginalUri(request, request.Url));
                session["oauth2:self_service_dashboard_auth_query_string"] = uriBuilder.Query;
                uriBuilder.Path = request.ApplicationPath;
                var query = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
                // If the incoming request carries a redirect_uri that passes
                // IsLocalRedirectTarget, it replaces the target page ManageAuthentication stored,
                // so the user lands there after sign-in.
                string target_page_after_authenticated = query["redirect_uri"];
                uriBuilder.Query = string.Empty;
                query = System.Web.HttpUtility.ParseQueryString(string.Empty);

                if (!string.IsNullOrWhiteSpace(target_page_after_authenticated)
                    && IsLocalRedirectTarget(target_page_after_authenticated, uriBuilder.Host, request.Url.Host))
                {
                    session["oauth2:target_page_after_authenticated"] = target_page_after_authenticated;
                }

                string redirectUri;
                string authUri;
                // _disablePKCE is true for oauth20.htm and token.ashx requests, so those always
                // take the implicit branch even when PKCE is configured.
                if (Global.OAuth2GlobalProperties.PKCE && !_disablePKCE)
                {
                    // Example: application path "/DVWEB" gives the callback path
                    // "/DVWEB/oauth2/OAuth2AuthorizedByCodePKCE.aspx", and TrimEnd keeps an
                    // application at "/" from producing a double slash.
                    uriBuilder.Path = uriBuilder.Path.TrimEnd('/') + "/oauth2/OAuth2AuthorizedByCodePKCE.aspx";
                    redirectUri = uriBuilder.Uri.ToString();
                    //
                    // GET https://server.example.com/authorize?response_type=code
                    //     &client_id=s6BhdRkqt3&state=af0ifjsldkj
                    //     &redirect_uri=https%3A%2F%2Fclient%2Eexample%2Ecom%2Fcb
                    //     HTTP/1.1
                    //
                    // Host: server.example.com
                    authUri = Global.OAuth2GlobalProperties.AuthUri + "?state=" + System.Web.HttpUtility.UrlEncode(_state)
                        + (string.IsNullOrWhiteSpace(Global.OAuth2GlobalProperties.Scope) ? string.Empty : ("&scope=" + Global.OAuth2GlobalProperties.Scope))
                        + "&redirect_uri=" + redirectUri
                        + "&response_type=code"
                        + "&client_id=" + System.Web.HttpUtility.UrlEncode(Global.OAuth2GlobalProperties.Client_ID)
                        + "&code_challenge=" + System.Web.HttpUtility.UrlEncode(_code_challenge)
                        + "&code_challenge_method=S256";
                }
                else
                {
                    uriBuilder.Path = uriBuilder.Path.TrimEnd('/') + "/oauth2/OAuth2Authenticated.aspx";
                    redirectUri = uriBuilder.Uri.ToString();
                    // a new nonce for each sign-in, which OAuth2AuthenticatedStep2 finds again in the ID token
                    var nonce = Guid.NewGuid().ToString();
                    session["oauth2:nonce"] = nonce;
                    // The state sent here is the one OAuth2AuthenticatedStep2 compares with the
                    // session before it accepts the returned tokens.
                    authUri = Global.OAuth2GlobalProperties.AuthUri + "?state=" + System.Web.HttpUtility.UrlEncode(_state)
                        + (string.IsNullOrWhiteSpace(Global.OAuth2GlobalProperties.Scope) ? string.Empty : ("&scope=" + Global.OAuth2GlobalProperties.Scope))
                        + "&redirect_uri=" + redirectUri
                        + "&response_type=id_token token"
                        + "&client_id=" + System.Web.HttpUtility.UrlEncode(Global.OAuth2GlobalProperties.Client_ID)
                        //ajout nonce pour éviter replay attacks
                        + "&nonce=" + System.Web.HttpUtility.UrlEncode(nonce) + "#";
                }
                ZalviRo.Core.Win32.Kernel.OutputDebugString("OIDC HttpModule, redirecting to " + authUri + "\n");
                // Response.Redirect with default arguments ends the request by raising
                // ThreadAbortException, so nothing after this runs for a 401.
                response.Redirect(authUri);
            }
            else if (response.StatusCode == 500)
            {
                // Reached when OnPostAcquireRequestState caught an exception and set the status to
                // 500; CompleteRequest skips the page handler.
                response.ContentType = "text/plain";
                response.Write("faute");
                context.ApplicationInstance.CompleteRequest();
            }
        }

        private void OnApplicationAuthenticateRequest(Object sender, EventArgs e)
        {
            var context = HttpContext.Current;
            var request = context.Request;
            var response = context.Response;
        }

        /// <summary>
        /// Written by ManageAuthentication and read by OnPreRequestHandlerExecute within one
        /// request; ASP.NET gives each HttpApplication instance its own module instance, and that
        /// instance serves one request at a time.
        /// </summary>
        string _state;
        bool _disablePKCE;
        string _code_challenge;

        public void OnPostAcquireRequestState(Object sender, EventArgs e)
        {
            var context = HttpContext.Current;
            var response = context.Response;

            try
            {
                if (context.Session != null)
                {
                    ManageAuthentication(sender, e);
                }
            }
            catch (Exception ex)
            {
                // Any failure during authentication becomes status 500, which
                // OnPreRequestHandlerExecute then answers with plain text; TrySkipIisCustomErrors
                // stops IIS from replacing that response with its own error page.
                context.Response.StatusCode = 500;
                context.Response.StatusDescription = "Internal Server Error\n" + ex.GetMessage(true, 5, true, false, 0);
                response.TrySkipIisCustomErrors = true;
            }
        }

        private void ManageAuthentication(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;

            var request = context.Request;

            string path = request.FilePath;
            if (Global.OAuth2GlobalProperties.Enabled && !_ignoredPages.Contains(path))
            {
                var session = context.Session;

                // Requests for oauth20.htm always restart the sign-in, even with a session token,
                // and always do so without PKCE.
                var tokenim = request.Url.AbsolutePath.EndsWith("oauth20.htm");
                _disablePKCE = tokenim;
                var access_token = request.QueryString["access_token"];

                var id_token = request.QueryString["id_token"];
                // Both variables end up with the same value, and the ID token wins:
                // id_token=A&access_token=B gives A for both, while access_token=B alone gives B
                // for both.
                if (id_token == null)
                {
                    id_token = access_token;
                }
                else
                {
                    access_token = id_token;
                }
                // A token in the query is checked against the certificates at
                // JwtCertificateFilePath before the user is set and both values are stored in the
                // session.
                if (access_token != null)
                {//only with old implicit mode
                    var id_tokenSS = id_token.ToSecureString(false);
                    var certificates = CertificateUtilities.LoadAndPrepareModulusAndExponentFromCertsLocation(
                        Global.OAuth2GlobalProperties.JwtCertificateFilePath);
                    JwsAlgorithm algorithm = id_token.GetAlgorithm();
                    string jsonSerializedPayload = id_token.ValidateAndGetPayload(algorithm, certificates);
                    CommonOIDC.SetDVUserFromOpenIdToken(context, jsonSerializedPayload,
                        DVWEB.oauth2.WebServices.StaticSechlpSXZalviRoUserPasswordCallbackWS.GetInstance());
                    var dvUser = DWState.DVUser.User;

                    OAuth2SessionData.SetAccessToken(session, access_token.ToSecureString(false));
                    OAuth2SessionData.SetIdToken(session, id_token.ToSecureString(false));
                }

                if (access_token == null)
                {
                    var accessTokenSS = OAuth2SessionData.GetAccessToken(session, false);
                    // token.ashx ignores any session token, so a new authorization always starts
                    // there, and it runs through the implicit branch.
                    if (request.Url.AbsolutePath.EndsWith("token.ashx"))
                    {
                        accessTokenSS = null;//in this case, we are trying to obtain a bearer token
                        _disablePKCE = true;
                    }
                    // The new state GUID goes both into the session, for the callback page to
                    // check, and into _state, for the redirect built later in this request; the
                    // 401 is what triggers that redirect.
                    if (accessTokenSS == null || tokenim)
                    {
                        // We haven’t received an access token so we need to start the authorization flow.
                        session["oauth2:target_page_after_authenticated"] = request.Url.ToString();
                        _state = Guid.NewGuid().ToString();
                        session["oauth2:state"] = _state;
                        context.Response.StatusCode = 401;
                        if (Global.OAuth2GlobalProperties.PKCE && !tokenim)
                        {
                            // Example: 32 random bytes become a 64-character hex verifier, and its
                            // SHA-256 is base64url-encoded into the challenge.
                            var code_verifier = GenerateCodeVerifier(32);
                            // S256 of RFC 7636: BASE64URL(SHA256(verifier)), what the provider checks
                            _code_challenge = Base64Url.Encode(System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(code_verifier)));
                            session["oauth2:code_verifier"] = code_verifier;
                        }
                    }
                    else
                    {
                        // With a token already in the session, the request is authenticated from
                        // the stored user id under authentication type "OIDC"; a missing id gives
                        // an empty name.
                        var userIdSS = OAuth2SessionData.UserId;
                        SetPrincipal(new GenericPrincipal(new GenericIdentity(userIdSS == null ? string.Empty : userIdSS.ToNonSecureString(), "OIDC"), null));
                    }
                }
            }
        }

        /// <summary>
        /// A relative target is accepted unless it begins with "//", "/\" or "\", which browsers
        /// may read as a link to another host. An absolute target must use http or https and name
        /// either the rebuilt original host or the host the server saw. Example:
        /// "/DVWEB/Default.aspx" passes, "//other.host/x" fails.
        /// </summary>
        private static bool IsLocalRedirectTarget(string target, string originalHost, string requestHost)
        {
            Uri uri;
            if (!Uri.TryCreate(target, UriKind.RelativeOrAbsolute, out uri))
            {
                return false;
            }
            if (!uri.IsAbsoluteUri)
            {
                return !target.StartsWith("//") && !target.StartsWith("/\\") && !target.StartsWith("\\");
            }
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && (string.Equals(uri.Host, originalHost, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(uri.Host, requestHost, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns 2×len uppercase hex characters built from cryptographic random bytes; the byte
        /// buffer is zeroed in finally even if GetBytes throws.
        /// </summary>
        private static string GenerateCodeVerifier(int len)
        {
            var csp = new System.Security.Cryptography.RNGCryptoServiceProvider();
            var bin = new byte[len];
            try
            {
                csp.GetBytes(bin);
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < len; i++)
                    sb.Append(bin[i].ToString("X2"));
                return sb.ToString();
            }
            finally
            {
                for (int i = 0; i < len; i++)
                    bin[i] = 0;
            }
        }

        /// <summary>
        /// Sets both the thread principal and HttpContext.User, so code that reads either one sees
        /// the same identity.
        /// </summary>
        private static void SetPrincipal(IPrincipal principal)
        {
            System.Threading.Thread.CurrentPrincipal = principal;
            if (HttpContext.Current != null)
            {
                HttpContext.Current.User = principal;
            }
        }

        private static void OnApplicationEndRequest(Object sender, EventArgs e)
        {
        }


        public void Dispose()
        {
        }
    }
}
