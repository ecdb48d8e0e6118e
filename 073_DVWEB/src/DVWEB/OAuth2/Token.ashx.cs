/*
 * Answers an OAuth2 authorization request with a browser redirect that carries an access token in
 * the URL fragment. When global OAuth2 is enabled, the session's ID token is sent to the page
 * stored in the session, together with state and scope taken from the stored authorization query
 * string. Otherwise it runs an internal implicit flow: it checks the request, binds the Windows
 * user, issues a token, caches it with a copy of the Windows identity and the client id, and
 * redirects to the client's redirect URI.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Collections.Specialized;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web.Security;
using System.Web.SessionState;

using G = DVWEB.Global;
using W = ZalviRo.Core.Win32;
using ISP = ZalviRo.Configuration.Common.ISettingProperty;
using S = ZalviRo.Configuration.Common.Settings;
using CN = ZalviRo.Configuration.Common;

using ZalviRo.Core.Win32;
using ZalviRo.Web;
using System.Xml.Serialization;
using ZalviRo.Secure.UserManagement;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Driver.WCF.OAuth2;
using ZalviRo.Core.Collections.Specialized;
using DVBLL.OAuth2;

namespace DVWEB.OAuth2
{
    /// <summary>
    /// Session state is required because both flows read values stored in the session.
    /// </summary>
    public class Token : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            if (G.OAuth2GlobalProperties.Enabled)
            {
                HandleOpenIDConnect(context);
                return;
            }

            HandleInternalOAuth2Support(context);
        }
        
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
                
        private void HandleOpenIDConnect(HttpContext context)
        {
            HttpSessionState session = context.Session;
            HttpRequest req = context.Request;
            HttpResponse res = context.Response;

            // The session's ID token is what the client receives as access_token.
            string access_token = OAuth2SessionData.IdToken.ToNonSecureString();

            // This value must be in the session: the UriBuilder below calls ToString on it.
            object redirect_uri_obj = context.Session["oauth2:target_page_after_authenticated"];
            string flow_id = req.QueryString["state"];


            if (flow_id != null)
            {
                var flow_data = G.OAuth2GlobalProperties.OAuth2FlowDataCache.GetOrCreateOAuth2FlowData(flow_id, 300);
                object _ = flow_data["oauth2:self_service_dashboard_auth_query_string"];
            }

            UriBuilder final = new UriBuilder(redirect_uri_obj.ToString());
            object auth_query_str_obj = session["oauth2:self_service_dashboard_auth_query_string"];
            // A missing stored query string is parsed as empty, which leaves state and scope
            // without values.
            string auth_query_str = auth_query_str_obj == null ? string.Empty : auth_query_str_obj.ToString();
            NameValueCollection incoming_qs = HttpUtility.ParseQueryString(auth_query_str);

            // Parsing an empty string gives a collection whose ToString produces a URL-encoded
            // "a=b&c=d" string for the fragment.
            NameValueCollection fragment = HttpUtility.ParseQueryString(string.Empty);
            fragment["access_token"] = access_token;
            fragment["token_type"] = "bearer";
            fragment["state"] = incoming_qs["state"];
            fragment["scope"] = incoming_qs["scope"];
            // The lifetime sent to the client is fixed at 3598 seconds and is not read from the
            // token.
            fragment["expires"] = "3598";
            final.Fragment = fragment.ToString();
            string redirect_uri = final.Uri.ToString();
            // GetLeftPart up to the query drops the fragment, so the token never reaches the debug
            // output.
            W.Kernel.OutputDebugString("token.ashx.cs 1, redirecting to " + final.Uri.GetLeftPart(UriPartial.Query) + "\n");
            res.Redirect(redirect_uri);            
        }

        private void HandleInternalOAuth2Support(HttpContext context)
        {            
            HttpRequest request = context.Request;

            OAuth2Helper helper = new OAuth2Helper();
            // The verified request supplies the response type, client id, state, scope and
            // redirect URI used below.
            OAuth2AuthRequestData requestData = helper.VerifyAuthorizationRequestParameters(context);

            NameValueCollection query_render_args = HttpUtility.ParseQueryString(String.Empty);
            VirtualPathUtility.ToAbsolute("~/");


            UriBuilder msg = new UriBuilder(request.Url);
            // authenticate the usigned by Windows
            var windows_user_identity = context.User.Identity as WindowsIdentity;
            // The cloned identity is stored with the token so later requests presented with this
            // token can map back to the Windows user.
            // (a copy on the same token: Mono's Clone gives a ClaimsIdentity, not a WindowsIdentity)
            WindowsIdentity windows_impersonation_context = new WindowsIdentity(windows_user_identity.Token);

            // The Windows account name becomes the user id, marked as externally authenticated.
            requestData.UserId = windows_user_identity.Name;
            requestData.AuthMode = UserAndAuthenticationMode.AuthMode.External;

            bool response_is_in_fragment = false;

            // In implicit flow, the request body POST payload will contain essential data that the response document will contain after the '#' fragment separator (AngularJS)
            if (requestData.ResponseType == "token")
            {                
                OAuth2AuthUserData authData = helper.AuthorizeAfterLogin(requestData);
                // Caching the token with the identity copy and client id lets later requests that
                // present it be mapped back to this user.
                G.TokensCache.StoreToken(authData.AccessToken, windows_impersonation_context, requestData.ClientId.ToSecureString());
                // The optional fields go through AddIfNotNull, while expires is always added.
                query_render_args
                    .AddIfNotNull("access_token", authData.AccessToken)
                    .AddIfNotNull("token_type", "bearer")
                    .AddIfNotNull("state", requestData.State)
                    .AddIfNotNull("scope", requestData.Scope)
                    .AddIfNotNull("prompt", requestData.Prompt)
                    .AddIfNotNull("approval_prompt", requestData.ApprovalPrompt)
                    .Add("expires", authData.ExpiresIn.ToString());

                response_is_in_fragment = true;
            }
            else
            {
                // Only the implicit "token" response type is handled; any other value stops the
                // request here.
                throw new OAuth2InvalidRequestException("Unsupported response_type");
            }

            // The redirect goes to the client's redirect URI, replacing the builder made from the
            // request URL.
            msg = new UriBuilder(requestData.RedirectUri);
            if (response_is_in_fragment)
            {
                msg.Fragment = query_render_args.ToString();
            }
            else
            {
                msg.Query = query_render_args.ToString();
            }
            var location = msg.Uri;

            // Again only the part up to the query is logged, keeping the fragment token out of the
            // debug output.
            W.Kernel.OutputDebugString("token.ashx.cs 2, redirecting to " + msg.Uri.GetLeftPart(UriPartial.Query) + "\n");
            context.Redirect(msg.Uri);
        }
    }
}
