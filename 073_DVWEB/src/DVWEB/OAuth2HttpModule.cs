using System.Collections.Generic;
using System;
using System.Web;
using System.Security;
using System.Security.Principal;
using DVBLL.OAuth2;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Net;
using ZalviRo.Web;
using DVWEB.oauth2;
using ZalviRo.Core.Strings;

namespace DVWEB
{
    /// <summary>
    /// Runs bearer-token authentication for registered pages when the request carries no real
    /// Windows user. A valid token's Windows identity becomes the request principal, and any
    /// failure ends the request with an OAuth2 JSON error.
    /// </summary>
    public class OAuth2HttpModule : IHttpModule, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Matched case-insensitively against Request.FilePath; being static, a registration
        /// applies to every module instance.
        /// </summary>
        static HashSet<string> _handlePages = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        private string _state = null;
        private string _code_challenge = null;

        public static void AddHandlePage(string pageVirtualPath)
        {
            _handlePages.Add(pageVirtualPath);
        }

        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += OnApplicationAuthenticateRequest;
        }

        /// <summary>
        /// A real user is any authenticated non-Windows identity, or a Windows identity that is not
        /// anonymous, system, local service or network service. Service-account requests therefore
        /// still have to present a token.
        /// </summary>
        private bool IsRealUser(HttpContext context)
        {
            var principal = context.User;

            if (principal?.Identity == null || (!principal.Identity.IsAuthenticated))
                return false;

            var windowsIdentity = principal.Identity as WindowsIdentity;

            if (windowsIdentity == null)
                return true;

            if (windowsIdentity.IsSystem || windowsIdentity.IsAnonymous)
                return false;

            var securityIdentifier = windowsIdentity.User;
            if (securityIdentifier == null)
                return false;

            if (securityIdentifier.IsWellKnown(WellKnownSidType.LocalSystemSid) ||
                securityIdentifier.IsWellKnown(WellKnownSidType.NetworkServiceSid) ||
                securityIdentifier.IsWellKnown(WellKnownSidType.LocalServiceSid))
            {
                return false;
            }

            return true;
        }

        private void OnApplicationAuthenticateRequest(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;

            if (Global.DisableOAuth2HttpModule)
                return;

            if (!_handlePages.Contains(request.FilePath))
                return;

            bool bAccessTokenFromQueryString = false;

            try
            {
                if (IsRealUser(context))
                {
                    // login with windows and/or kerberos
                    return;
                }

                // A query-string token wins. The header lookup runs only without one, with
                // throwIfNotProvided_ set so a missing token reaches the error response.
                string accessToken = request.GetBearerFromQueryString(false);
                if (accessToken == null)
                {
                    SecureString accessToken_secs = request.GetSecureBearerFromAuthorizationHeaderOrQueryString(throwIfNotProvided_: true);
                    if (accessToken_secs != null)
                    {
                        accessToken = accessToken_secs.ToNonSecureString();
                    }
                }
                else
                {
                    // Remembered so the error path answers 400 instead of 401 with a
                    // WWW-Authenticate header.
                    bAccessTokenFromQueryString = true;
                }

                if(accessToken != null)
                {
                    TokensCacheValue record = Global.TokensCache.Lookup(accessToken);
                    if (record == null)
                    {
                        throw new OAuth2InvalidRequestException("AccessTokenHasExpiredOrDoesNotExist");
                    }

                    // The origin check runs only when a Referer was sent; requests without one
                    // skip it.
                    if (request.UrlReferrer != null)
                    {
                        OAuth2Helper OAuth2Helper = new OAuth2Helper();
                        OAuth2Helper.VerifyJavascriptOrigin(record.ClientID.ToNonSecureString(), request.UrlReferrer);
                    }

                    // Cloning gives the request its own identity object rather than the cached
                    // one.
                    // (a copy on the same token: Mono's Clone gives a ClaimsIdentity without the name)
                    SetPrincipal(new GenericPrincipal(new WindowsIdentity(record.WindowsIdentity.Token), new string[] { }));
                }
            }
            catch (Exception ex)
            {
                // Drops any buffered output so that only the JSON error is sent.
                response.Clear();
                response.ContentType = "application/json";

                OAuth2ErrorResponse err = OAuth2Helper.OAuth2ErrResponseFromExceptionToJson(ex);
                string err_json = OAuth2Helper.OAuth2ErrorResponseToJson(err);

                response.Write(err_json);
                response.StatusCode = (int)err.status_code;

                if (response.StatusCode == (int)OAuth2StatusCode.Unauthorized)
                {
                    if (bAccessTokenFromQueryString)
                    {
                        // We don't want to generate the 'WWW-Authenticate' header here, because
                        // doing so in a browser environment causes a login popup window to appear.
                        //
                        // Note that this response is only generated by resource servers that support header,
                        // so it's not appropriate for the presence of the access token in the URL query string.
                        // In a real application you'd want to redirect the user to an error HTML page or something
                        // similar. See https://tools.ietf.org/html/rfc6750 for more on this topic.
                        response.StatusCode = (int)OAuth2StatusCode.BadRequest; // http://tools.ietf.org/html/rfc6750#section-3.1
                    }
                    else
                    {
                        // include the 'WWW-Authenticate' response header field if the client
                        // lacks any authentication information
                        response.Headers["WWW-Authenticate"] = string.Format(
                            @"Bearer realm=""{0}"",error=""invalid_token"",error_description=""The access token expired""",
                            context.Request.Url.GetLeftPart(UriPartial.Authority)
                        );
                    }
                }

                // Ends the pipeline here, so the page never runs after a failed token check.
                response.End();
            }
        }

        /// <summary>
        /// Sets both the thread principal and HttpContext.User so code reading either one sees the
        /// token's identity.
        /// </summary>
        private static void SetPrincipal(IPrincipal principal)
        {
            System.Threading.Thread.CurrentPrincipal = principal;
            if (System.Web.HttpContext.Current != null)
            {
                System.Web.HttpContext.Current.User = principal;
            }
        }

        #region IHttpModule Members

        public void Dispose()
        {
        }

        #endregion
    }
}
