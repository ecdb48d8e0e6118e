/*
 * Obtains OAuth2 access tokens for a desktop app. It serves a cached token when one fits, renews
 * an expired one with its refresh token, and otherwise runs an interactive PKCE sign-in through a
 * loopback listener. An abstract base supplies the flows, and each subclass supplies provider
 * endpoints, scopes and the test that tells when a client secret is needed. Tokens are held in two
 * maps: a static map shared by every manager instance, which is consulted first and can be saved
 * to or loaded from a file, and a per-instance map that code exchanges and device logins write
 * into. The token endpoint calls share one retry pattern: they post without a client secret first,
 * then resend once with it when the provider's error asks for one.
 */
using ZalviRo.Configuration;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Collections;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Exceptions;
using ZalviRo.Core.Forms;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Threading.Tasks;
using ZalviRo.Core.Win32;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.UI;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using static System.Environment;
using static ZalviRo.Core.Win32.Kernel;
using static System.String;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    //Inspired from Microsoft Authentication Library (MSAL) for .NET, https://github.com/AzureAD/microsoft-authentication-library-for-dotnet
    //General OAuth2 informations:
    //- Which OAuth 2.0 authentication flow should I use? https://learn.microsoft.com/en-us/azure/active-directory/develop/v2-app-types
    //- Microsoft identity platform and the OAuth 2.0 client credentials flow https://learn.microsoft.com/azure/active-directory/develop/v2-oauth2-client-creds-grant-flow
    //- Microsoft identity platform and OAuth 2.0 device authorization grant flow https://learn.microsoft.com/azure/active-directory/develop/v2-oauth2-device-code
    //- https://www.pingidentity.com/en/resources/blog/post/oauth2-device-grant.html

    public abstract class TokenManager : ITokenManager
    {
        /// <summary>
        /// Static, so a single map is shared by all instances of every subclass; the static
        /// constructor creates it before any instance exists, and LoadGlobalTokenDataMap can swap
        /// in a new map object.
        /// </summary>
        private static TokenDataMap _globalTokenDataMap;
        public static TokenDataMap GlobalTokenDataMap
        {
            get { return _globalTokenDataMap; }
            private set { _globalTokenDataMap = value; }
        }

        /// <summary>
        /// Provider-specific hooks that subclasses implement. The Get* endpoint members act as
        /// defaults when a caller passes a null endpoint; the Build*Endpoint(tenantId) members
        /// produce the URLs that the HTTP calls actually post to or navigate to.
        /// </summary>
        public abstract OAuth2ProviderType GetOAuth2ProviderType();
        public abstract string GetAuthorizeEndpoint();
        public abstract string GetDeviceAuthorizeEndpoint();
        public abstract string GetTokenEndpoint();
        public abstract string BuildAuthorizeEndpoint(string tenantId);
        public abstract string BuildDeviceAuthorizeEndpoint(string tenantId);
        public abstract string BuildTokenEndpoint(string tenantId);
        public abstract string GetMailScopes();
        public abstract string GetMailServer();
        public abstract string GetDriveScopes();

        // Specific cases for Microsoft :
        // 1. Error while acquiring a token with a secret client
        // {
        // "error":"invalid_request",
        // "error_description":"AADSTS90023: The 'code_verifier' parameter is not supported for credentials of type 'ClientSecret'. Trace ID: 000c75dc-f457-48d2-8c41-09239e92b701 Correlation ID: adb694a1-93c8-40a3-b8c4-a29c91dcd924 Timestamp: 2024-05-06 14:29:46Z",
        // "error_codes":[90023],
        // "timestamp":"2024-05-06 14:29:46Z",
        // "trace_id" : "000c75dc-f457-48d2-8c41-09239e92b701",
        // "correlation_id":"adb694a1-93c8-40a3-b8c4-a29c91dcd924",
        // "error_uri":"https://login.microsoftonline.com/error?code=90023"
        // }
        protected abstract bool IsClientSecretRequired(string tokenResponse);

        /// <summary>
        /// Per-instance map, filled by ExchangeCodeForTokens, by the device-code GetAccessToken,
        /// and by the stub entries that the other GetAccessToken creates.
        /// </summary>
        public TokenDataMap TokenDataMap { get; private set; } // readonly
        /// <summary>
        /// Issues and checks the OAuth2 state values; AuthorizeNativeApp creates a state before the
        /// redirect and accepts the redirect only if GetState recognises the returned value.
        /// </summary>
        public StateManager StateManager { get; private set; } // readonly

        static TokenManager()
        {
            GlobalTokenDataMap = new TokenDataMap();
        }

        /// <summary>
        /// Each instance starts with an empty local map and its own StateManager, so states created
        /// by one manager are not known to another.
        /// </summary>
        public TokenManager()
        {
            TokenDataMap = new TokenDataMap();
            StateManager = new StateManager();
        }

        /// <summary>
        /// Default hook does nothing and reports false; subclasses override it to persist tokens to
        /// whatever the context describes.
        /// </summary>
        protected virtual bool DoSerialize<TContext>(TContext context, bool throwOnException = false) { return false; }

        /// <summary>
        /// Serialize the token manager.
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <param name="context">the context object</param>
        /// <param name="throwOnException">whether to throw an exception if serialization fails</param>
        /// <returns>return true if the sserialization was performed</returns>
        /// <exception cref="Exception">the exception if serialization fails and if throwOnException is true</exception>
        public bool Serialize<TContext>(TContext context, bool throwOnException = false)
        {
            return DoSerialize<TContext>(context, throwOnException); //Will throw on exception
        }

        /// <summary>
        /// Default hook does nothing and reports false; GetAccessToken calls it between its two
        /// cache checks so a subclass can fill the cached entry from storage.
        /// </summary>
        protected virtual bool DoDeserialize<TContext>(TContext context) { return false; }

        /// <summary>
        /// Deserialize the token manager.
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <param name="context">the context object</param>
        /// <returns>return true if the deserialization was performed even if it failed.</returns>
        /// <remarks>
        /// Exceptions are logged but do not break further execution.
        /// </remarks>
        public bool Deserialize<TContext>(TContext context)
        {
            return DoDeserialize<TContext>(context);
        }

        public async Task<TokenData> AuthorizeOrRefreshTokenIfNeededNativeApp(
            string tenantId,
            string tokenDataKeyInTokenDataMap,
            string tokenEndpoint,
            string clientId,
            string clientSecret,
            string proxyAddress,
            string authorizeEndPoint,
            string scopes,
            bool tryUseWebView2IfPossible = false,
            IntPtr? hwnd = null,
            bool dontLookupInGlobalTokenDataMap = false)
        {
            // Forwards with a null context to the generic overload, which holds the
            // cache-or-sign-in logic.
            return await AuthorizeOrRefreshTokenIfNeededNativeApp<object>(
                null,
                tenantId,
                tokenDataKeyInTokenDataMap,
                tokenEndpoint,
                clientId,
                clientSecret,
                proxyAddress,
                authorizeEndPoint,
                scopes,
                tryUseWebView2IfPossible,
                hwnd);
        }

        /// <summary>
        /// Default gives each scope only itself as a synonym; overriding lets a requested scope
        /// match a differently spelled scope in the token's scope list.
        /// </summary>
        protected virtual string[] GetScopeSynonyms(string scope)
        {
            return new[] { scope };
        }

        /// <summary>
        /// Returns true only when every requested scope, or one of its synonyms, appears in the
        /// space-separated token scopes. Example: requested "offline_access Mail.Read" against
        /// token "Mail.Read User.Read" gives true, because offline_access is skipped and Mail.Read
        /// is found; requested "Mail.Send" gives false.
        /// </summary>
        private bool AreRequestedScopesContainedByTokenScopes(string requestedScopes, string tokenScopes)
        {
            // A null request is a caller error, whereas null or blank token scopes simply mean
            // there is no match.
            if (requestedScopes == null)
                throw new ArgumentNullException(nameof(requestedScopes));

            if (tokenScopes.IsNullOrWhiteSpace())
                return false;

            // RemoveEmptyEntries lets repeated spaces pass; a blank request yields no entries and
            // therefore returns true when the token scopes are non-blank.
            string[] requestedScopesArray = requestedScopes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var tokenScopesSet = new System.Collections.Generic.HashSet<string>(tokenScopes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));

            foreach (string requestedScope in requestedScopesArray)
            {
                //Ignore the offline access scope since microsoft refresh tokens are fullscope by nature as soon the authorization process is initiated with it
                //See https://learn.microsoft.com/en-us/answers/questions/1165916/microsoft-graph-delegated-permissions-for-refresh
                if ("offline_access" != requestedScope
                    && !GetScopeSynonyms(requestedScope).Any(x => tokenScopesSet.Contains(x)))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Authorize and return a cached token if any.
        /// Based on: Using the Microsoft Authentication Library (MSAL) to authenticate users in .NET desktop applications
        /// https://learn.microsoft.com/en-us/azure/active-directory/develop/msal-authentication-flows#desktop-app-using-msal
        ///     IAccount account = await app.GetAccountAsync(userId);
        ///     if (account == null) {
        ///         result = await app.AcquireTokenInteractive(scopes)
        ///                           .ExecuteAsync();
        ///      } else {
        ///         try {
        ///             result = await app.AcquireTokenSilent(scopes, account)
        ///                               .ExecuteAsync();
        ///         } catch (MsalUiRequiredException ex) {
        ///             result = await app.AcquireTokenInteractive(scopes)
        ///                               .ExecuteAsync();
        ///         }
        ///     }
        /// </summary>
        public async Task<TokenData> AuthorizeOrRefreshTokenIfNeededNativeApp<TContext>(
            TContext context,
            string tenantId,
            string tokenDataKeyInTokenDataMap,
            string tokenEndpoint,
            string clientId,
            string clientSecret,
            string proxyAddress,
            string authorizeEndPoint,
            string scopes,
            bool tryUseWebView2IfPossible = false,
            IntPtr? hwnd = null)
        {
            // Holds whichever token is chosen below; every branch assigns it before it is traced
            // and returned.
            TokenData _tokenData;

            // With a null key, no cache is consulted and the flow always signs in interactively.
            // When the global and local maps both hold an entry under the key, the global one
            // wins.
            ZalviRo.OAuth2.Client.Common.TokenData tokenDataInMap = tokenDataKeyInTokenDataMap == null
                ? null
                : GlobalTokenDataMap.GetTokenData(tokenDataKeyInTokenDataMap) ?? TokenDataMap.GetTokenData(tokenDataKeyInTokenDataMap); //Try to find a token in the global token data map that could fit, otherwise in the local map

            if (tokenDataInMap != null)
            {
                // A cached token made for another provider, client, secret, tenant or narrower
                // scope set must not be served. It is discarded, so that a fresh sign-in is made
                // with the requested client and scopes below.
                if (tokenDataInMap.OAuth2ProviderType != GetOAuth2ProviderType()
                    || tokenDataInMap.ClientSecret != clientSecret
                    || tokenDataInMap.ClientId != clientId
                    || tokenDataInMap.TenantId != tenantId
                    || !AreRequestedScopesContainedByTokenScopes(scopes, tokenDataInMap.Scopes))
                {
                    // Its refresh token belongs to the other client and scopes, so it is not used.
                    tokenDataInMap = null;
                }
            }

            // An interactive sign-in is needed when nothing usable is cached, or when the entry is
            // expired and has no refresh token to renew it.
            if (tokenDataInMap == null || (tokenDataInMap.IsExpired() && IsNullOrWhiteSpace(tokenDataInMap.RefreshToken)))
            {
                // Null code verifier and state make AuthorizeNativeApp generate fresh ones for
                // this sign-in.
                _tokenData = await AuthorizeNativeApp<TContext>(
                    context,
                    tenantId,
                    tokenDataKeyInTokenDataMap,
                    tokenEndpoint,
                    clientId,
                    clientSecret,
                    proxyAddress,
                    authorizeEndPoint,
                    scopes,
                    null,
                    null,
                    tryUseWebView2IfPossible: tryUseWebView2IfPossible,
                    hwnd: hwnd);

                // Only the global map is updated here; AuthorizeNativeApp has already written the
                // result into this instance's map through ExchangeCodeForTokens.
                if (tokenDataKeyInTokenDataMap != null)
                    GlobalTokenDataMap.SetTokenData(tokenDataKeyInTokenDataMap, _tokenData);
            }
            else
            {
                // A blank access token is treated like an expired one, so an entry that holds only
                // a refresh token is renewed here rather than by signing in again.
                if (IsNullOrWhiteSpace(tokenDataInMap.AccessToken) || tokenDataInMap.IsExpired())
                {
                    // The refresh is sent with the cached entry's client and tenant, which match
                    // the arguments here.
                    _tokenData = await GetNewAccessTokenFromRefreshToken(tokenDataInMap, proxyAddress);

                    if (tokenDataKeyInTokenDataMap != null)
                        GlobalTokenDataMap.SetTokenData(tokenDataKeyInTokenDataMap, _tokenData);
                }
                else
                {
                    // Still valid, so it is served as is and neither map is touched.
                    _tokenData = tokenDataInMap;
                }
            }

            var timeLeft = _tokenData.TimeLeftBeforeExpiration;
            // Logs the user and the scopes of whichever token is returned, whether it is cached,
            // refreshed or newly obtained.
            _tokenData.TraceUser();
            _tokenData.TraceScopes();
            return _tokenData;
        }

        public static async Task<ITokenData> AuthorizeOrRefreshTokenIfNeededNativeApp(TokenManager tokenManager, IAuthorizeNativeAppConfig config)
        {
            // Config-driven entry point; forwards with a null context.
            return await AuthorizeOrRefreshTokenIfNeededNativeApp<object>(null, tokenManager, config);
        }

        public static async Task<ITokenData> AuthorizeOrRefreshTokenIfNeededNativeApp<TContext>(TContext context, TokenManager tokenManager, IAuthorizeNativeAppConfig config)
        {
            // Endpoints are passed as null, so the subclass defaults apply. The handle from config
            // is always wrapped in an IntPtr, so hwnd is never null on this path.
            return await tokenManager.AuthorizeOrRefreshTokenIfNeededNativeApp<TContext>(
                context,
                config.TenantId,
                config.TokenDataKeyInTokenDataMap,
                null,
                config.ClientId,
                config.ClientSecret,
                config.ProxyAddress,
                null,
                config.Scopes,
                tryUseWebView2IfPossible: config.TryUseWebView2IfPossible,
                hwnd: new IntPtr(config.Hwnd)
            );
        }

        /// <summary>
        /// Cache-then-refresh lookup without any interactive sign-in. It uses only this instance's
        /// map and fails when neither a valid access token nor a refresh token is available.
        /// </summary>
        public async Task<TokenData> GetAccessToken<TContext>(TContext context, string tenantId, string tokenEndpoint, string clientId, string clientSecret, string tokenDataKeyInTokenDataMap, string proxyAddress)
        {
            if (tokenEndpoint == null)
                tokenEndpoint = GetTokenEndpoint();

            // A missing key gets an empty entry that carries the client settings, and that entry
            // is stored at once. A later Deserialize or refresh can then work on it and reuse
            // those settings.
            TokenData tokenData = TokenDataMap[tokenDataKeyInTokenDataMap];
            if (tokenData == null)
            {
                tokenData = new TokenData(GetOAuth2ProviderType())
                {
                    TokenManager = this,
                    TenantId = tenantId,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    TokenEndpoint = tokenEndpoint
                };
                TokenDataMap[tokenDataKeyInTokenDataMap] = tokenData;
            }

            // Fast path: a non-null, unexpired access token is returned without any I/O.
            if (tokenData.AccessToken != null && !tokenData.IsExpired())
            {
                return tokenData;
            }

            // Gives a subclass the chance to load persisted tokens before the same validity test
            // is repeated.
            Deserialize(context);

            if (tokenData.AccessToken != null && !tokenData.IsExpired())
            {
                TokenDataMap[tokenDataKeyInTokenDataMap] = tokenData;
                return tokenData;
            }

            // With no refresh token left, the only way forward is an interactive flow, which this
            // method does not start.
            if (tokenData.RefreshToken == null)
            {
                throw new CnDOAuth2ClientException(CnDOAuth2ClientExceptionType.RefreshTokenNotAvailable);
            }

            // The endpoint, client and tenant stored on the entry drive the refresh request.
            return await GetNewAccessTokenFromRefreshToken(tokenData, proxyAddress);
        }

        public static string BuildAuthorizeUrl(string authorizeEndpoint, string clientId, string responseType, string redirectUri, string scopes, string codeChallenge = null, string state = null)
        {
            // Assembles the authorization-code request with PKCE: the challenge is always declared
            // S256, select_account makes the provider show its account picker, and
            // response_mode=query delivers code and state as query parameters on the loopback
            // redirect. The redirect URI and scopes are escaped, while the client id, state and
            // challenge are appended as given.
            return authorizeEndpoint + "?client_id=" + clientId +
                   "&response_type=code" +
                   "&redirect_uri=" + Uri.EscapeDataString(redirectUri) +
                   "&scope=" + Uri.EscapeDataString(scopes) +
                   "&response_mode=query" +
                   "&prompt=select_account" +
                   "&state=" + state +
                   "&code_challenge=" + codeChallenge +
                   "&code_challenge_method=" + "S256";
        }

        public async Task<TokenData> ExchangeCodeForTokens(string tenantId, string tokenDataKeyInTokenDataMap, string tokenEndpoint, string clientId, string clientSecret, string code, string redirectUri, string codeVerifier, string proxyAddress)
        {
            // The generic overload takes the map key after codeVerifier rather than after
            // tenantId, so this forwarding call reorders its arguments.
            return await ExchangeCodeForTokens<object>(null, tenantId, tokenEndpoint, clientId, clientSecret, code, redirectUri, codeVerifier, tokenDataKeyInTokenDataMap, proxyAddress);
        }

        /// <summary>
        /// Redeems an authorization code plus its PKCE verifier at the token endpoint and stores
        /// the result in this instance's map under the key.
        /// </summary>
        public async Task<TokenData> ExchangeCodeForTokens<TContext>(TContext context, string tenantId, string tokenEndpoint, string clientId, string clientSecret, string code, string redirectUri, string codeVerifier, string tokenDataKeyInTokenDataMap, string proxyAddress)
        {
            if (tokenEndpoint == null)
                tokenEndpoint = GetTokenEndpoint();

            // The handler and client are created and disposed per call; a proxy is used only when
            // an address is given.
            using (var httpClientHandler = CreateHttpClientHandler(proxyAddress))
            using (var httpClient = new HttpClient(httpClientHandler))
            {
                String jsonResponse = null;

                // Create the request body
                var requestBody = new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" },
                    { "client_id", clientId },
                    { "code", code },
                    { "redirect_uri", redirectUri },
                    { "code_verifier", codeVerifier }
                };

                // At most two posts: the first goes without a client secret, as a public PKCE
                // client. A failure whose body IsClientSecretRequired accepts adds client_secret
                // and loops once. On the second pass retried is true, so any failure throws.
                bool retry = false;
                bool retried = false;
                do
                {
                    retried = retry;
                    retry = false;

                    // Send the request to the token endpoint
                    HttpResponseMessage response = await httpClient.PostAsync(BuildTokenEndpoint(tenantId), new FormUrlEncodedContent(requestBody));
                    jsonResponse = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        if (!retried && IsClientSecretRequired(jsonResponse))
                        {
                            requestBody["client_secret"] = clientSecret;
                            retry = true;
                        }
                        else
                        {
                            throw new CnDOAuth2ClientException("Error retrieving tokens: " + jsonResponse);
                        }
                    }
                }
                while (retry);

                //Perform the parsing without taking into account unrecognized unknown token properties
                var tokenResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonResponse);
                // The indexer throws if access_token or expires_in is absent from the JSON,
                // whereas the Lookup calls treat refresh_token, id_token and scope as optional.
                var accessToken = tokenResponse["access_token"];
                var expiresIn = tokenResponse["expires_in"];
                var refreshToken = tokenResponse.Lookup("refresh_token", throwIfNotFound: false);
                var idToken = tokenResponse.Lookup("id_token", throwIfNotFound: false);
                var scopes = tokenResponse.Lookup("scope", throwIfNotFound: false);

                string _AccessToken = accessToken?.ToString();
                // Expiry is moved 30 seconds earlier so a token is renewed before it actually
                // lapses. Example: expires_in 3600 gives now plus 3570 seconds UTC. A JSON null
                // expires_in falls back to 45 minutes.
                DateTime _ExpirationTime = expiresIn == null ? DateTime.UtcNow.AddMinutes(45) : DateTime.UtcNow.AddSeconds(int.Parse(expiresIn.ToString()) - 30);
                string _RefreshToken = refreshToken?.ToString();
                string _OpenIdToken = idToken?.ToString();
                var tokenData = new TokenData(GetOAuth2ProviderType())
                {
                    TokenManager = this,
                    TenantId = tenantId,
                    AccessToken = _AccessToken,
                    OpenIdToken = _OpenIdToken,
                    Scopes = scopes?.ToString(),
                    RefreshToken = _RefreshToken,
                    ExpirationTime = _ExpirationTime,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    TokenEndpoint = tokenEndpoint
                };
                // Replaces any earlier entry under this key in the instance map; the global map is
                // left to the caller.
                TokenDataMap[tokenDataKeyInTokenDataMap] = tokenData;

                tokenData.TraceUser();
                tokenData.TraceScopes();

                return tokenData;
            }
        }

        //Based on: https://github.com/AzureAD/microsoft-authentication-library-for-dotnet/tree/master/tests/Microsoft.Identity.Test.Integration.NetFx/TestApps/DesktopApp
        public async Task<TokenData> AuthorizeNativeApp(string tenantId, string tokenDataKeyInTokenDataMap, string tokenEndpoint, string clientId, string clientSecret, string proxyAddress, string authorizeEndPoint, string scopes, string codeVerifier = null, string state = null, bool tryUseWebView2IfPossible = false, IntPtr? hwnd = null)
        {
            // Forwards with a null context to the generic overload.
            return await AuthorizeNativeApp<object>(null, tenantId, tokenDataKeyInTokenDataMap, tokenEndpoint, clientId, clientSecret, proxyAddress, authorizeEndPoint, scopes, codeVerifier, state, tryUseWebView2IfPossible, hwnd);
        }

        /// <summary>
        /// Reads the OAUTH2_DisableWebView2 flag from the General section of the ini file named by
        /// the aliases setting; the flag defaults to false when absent.
        /// </summary>
        private static bool IsWebView2Disabled()
        {
            string ZALVIRO_DEFAULT_USE_INI_ALIASES = new Settings().GetProperty("zalviro.data.ddi.aliases.ini");
            return new ZalviRo.Configuration.Common.Ini().GetProfileBoolean("General", "OAUTH2_DisableWebView2", false, ZALVIRO_DEFAULT_USE_INI_ALIASES);
        }

        /// <summary>
        /// Identifies the running executable by file name and its main window title, with a
        /// placeholder when the window has no title. The browser page after sign-in shows these
        /// values so the user knows which app to return to.
        /// </summary>
        public static string GetCurrentAppProcessNameAndWindowTitle(out string windowTitle)
        {
            var currentProcess = Process.GetCurrentProcess();
            string processName = Path.GetFileName(currentProcess.MainModule.FileName);
            windowTitle = currentProcess.MainWindowTitle;
            if (IsNullOrWhiteSpace(windowTitle))
            {
                windowTitle = "No visible main window title found";
            }
            return processName;
        }

        /// <summary>
        /// Interactive PKCE authorization-code flow. It starts a loopback listener, shows the
        /// sign-in page either in an embedded WebView2 window or in the default browser next to a
        /// waiting form, and waits for the redirect or for the window to close. It then answers the
        /// browser, checks code and state, and exchanges the code for tokens.
        /// </summary>
        public async Task<TokenData> AuthorizeNativeApp<TContext>(
            TContext context,
            string tenantId,
            string tokenDataKeyInTokenDataMap,
            string tokenEndpoint,
            string clientId,
            string clientSecret,
            string proxyAddress,
            string authorizeEndpoint,
            string scopes,
            string codeVerifier,
            string state,
            bool tryUseWebView2IfPossible = false,
            IntPtr? hwnd = null)
        {
            // Both sign-in UIs and the browser launch need a desktop session, so services are
            // rejected before any listener or window is created.
            if (!Environment.UserInteractive)
                throw new InvalidOperationException("Can't authorize a native app in a non-interactive context");

            if (IsWebView2Disabled())
                tryUseWebView2IfPossible = false;

            if (authorizeEndpoint == null)
                authorizeEndpoint = GetAuthorizeEndpoint();

            if (tokenEndpoint == null)
                tokenEndpoint = GetTokenEndpoint();

            ICnDOAuthClientWinForms zalviroOAuthClientWinForms = null;
            FormAuthenticating formAuthenticating = null;

            try
            {
                // The verifier must be kept, because the same value is sent later in
                // ExchangeCodeForTokens to prove possession of the challenge.
                if (codeVerifier == null)
                    codeVerifier = PKCEHelper.GenerateCodeVerifier();
                var codeChallenge = PKCEHelper.GenerateCodeChallenge(codeVerifier);

                // The state is registered in StateManager so the redirect can be checked against
                // it below.
                if (state == null)
                    state = StateManager.CreateState(null);

                // Start an HttpListener to listen for the redirect
                string redirectUri = BuildNativeAppRedirectUri();
                // The listener is started before the browser is opened, so the redirect cannot
                // arrive before anything listens on the port.
                var httpListener = new HttpListener();
                httpListener.Prefixes.Add(redirectUri);
                httpListener.Start();

                // Build the URL to redirect the user to for authentication, with PKCE parameters
                var authorizeUrl = BuildAuthorizeUrl(BuildAuthorizeEndpoint(tenantId), clientId, "code", redirectUri, scopes, codeChallenge, state);

                // Open the system default browser and navigate to the URL
                CnDOAuthClientWinFormsEvents zalviroOAuthClientWinFormsEvents = new CnDOAuthClientWinFormsEvents();
                bool zalviroOAuthClientWinFormsShown = false;
                string ZALVIRO_DEFAULT_USE_INI_ALIASES = new Settings().GetProperty("zalviro.data.ddi.aliases.ini");
                bool OAUTH2_DisableWebView2 = new ZalviRo.Configuration.Common.Ini().GetProfileBoolean("General", "OAUTH2_DisableWebView2", false, ZALVIRO_DEFAULT_USE_INI_ALIASES);
                // WebView2 is tried only when the caller asked for it and the ini flag does not
                // disable it; otherwise, or on any failure inside, zalviroOAuthClientWinFormsShown
                // stays false and the browser fallback runs.
                if (UserInteractive && !OAUTH2_DisableWebView2 && tryUseWebView2IfPossible)
                {
                    try
                    {
                        var osVersionInfo = GetVersion();
                        // The embedded window is used only on Windows 10 or later and Windows
                        // Server 2019 or later.
                        if (IsWin10OrGreater(osVersionInfo) || IsWinServer2019OrGreater(osVersionInfo))
                        {
                            // The WinForms client is created late through its COM ProgID. If it is
                            // not registered, an exception is thrown and caught below, which leads
                            // to the browser fallback.
                            var zalviroOAuthClientWinFormsObj = Activator.CreateInstance(Type.GetTypeFromProgID("ZalviRo.OAuth2.Client.WinForms.CnDOAuthClientWinForms"));
                            zalviroOAuthClientWinForms = (ICnDOAuthClientWinForms)zalviroOAuthClientWinFormsObj;

                            if (hwnd == null)
                            {
                                // A zero handle stands for no owner window.
                                hwnd = IntPtr.Zero;
                            }
                            zalviroOAuthClientWinForms.ShowAuthorizeWindow(authorizeUrl, zalviroOAuthClientWinFormsEvents, hwnd.Value);
                            zalviroOAuthClientWinFormsShown = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (!zalviroOAuthClientWinFormsShown)
                {
                    if (Environment.UserInteractive) //No point database is a service that can't interact with GUI or natively with MessageBox
                    {
                        // The waiting form runs its own message loop on a separate STA thread. The
                        // event makes this thread wait until formAuthenticating has been assigned,
                        // because the wait task and later close calls read that variable.
                        using (ManualResetEvent formAuthenticatingCreated = new ManualResetEvent(false))
                        {
                            Thread formAuthenticatingThread = new Thread(() =>
                            {
                                Application.EnableVisualStyles();
                                formAuthenticating = new FormAuthenticating();
                                {
                                    formAuthenticatingCreated.Set();
                                    Application.Run(formAuthenticating); //don't call formAuthenticating.ShowDialog(); => it moves the form's parent window to the top!
                                }
                            });
                            formAuthenticatingThread.SetApartmentState(ApartmentState.STA);
                            formAuthenticatingThread.Start();
                            formAuthenticatingCreated.WaitOne();
                        }
                    }

                    // Opens the authorize URL in the system's default browser; the redirect comes
                    // back to the loopback listener.
                    Process.Start(authorizeUrl);
                }

                // Completes when the user closes whichever window is shown, which counts as
                // cancelling the sign-in.
                var winFormFinished = Task.Run(() =>
                {
                    if (zalviroOAuthClientWinFormsShown)
                        zalviroOAuthClientWinFormsEvents.ClosedEvent.WaitOne();
                    else
                        formAuthenticating.ClosedEvent.WaitOne();
                });

                // Wait for the redirect to be received
                var httpTask = httpListener.GetContextAsync();
                // If the window closes before any redirect arrives, the sign-in is treated as
                // cancelled by the user.
                if (await Task.WhenAny(httpTask, winFormFinished) != httpTask)
                    throw new OperationCanceledByUserException();

                var listenerContext = await httpTask;

                // Once the redirect is in, both UIs are closed. Setting the ClosedEvents releases
                // the wait task above.
                if (zalviroOAuthClientWinForms != null)
                    zalviroOAuthClientWinForms.CloseAuthorizeWindow();

                zalviroOAuthClientWinFormsEvents.ClosedEvent.Set();

                if (formAuthenticating != null)
                {
                    // Flag is set before the close is marshalled onto the form's own thread, which
                    // is where the form must be closed.
                    formAuthenticating.GotOAuth2AuthorizationResponse = true;
                    formAuthenticating.InvokeIfRequired( () =>
                    {
                        formAuthenticating.Close();
                        formAuthenticating.ClosedEvent.Set();
                    });
                }

                // Get the response from the redirect
                var response = listenerContext.Response;
                var request = listenerContext.Request;

                var currentAppProcessName = GetCurrentAppProcessNameAndWindowTitle(out var currentAppWindowTitle);
                // Answers the browser tab with a short page naming this process and window, which
                // refreshes after 10 seconds.
                var responseString = @"<html><head><meta http-equiv='refresh' content='10;url=https://google.com'></head><body>Please return to the app." +
                                     $"({currentAppProcessName}, {currentAppWindowTitle})" +
                                     @"</body></html>";
                byte[] buffer = Encoding.UTF8.GetBytes(responseString);
                // The content length is set before writing, and closing the stream sends the page
                // to the browser.
                response.ContentLength64 = buffer.Length;
                System.IO.Stream responseOutput = response.OutputStream;
                await responseOutput.WriteAsync(buffer, 0, buffer.Length);
                responseOutput.Close();

                // Extract the code from the query parameters
                var code = request.QueryString["code"];

                //Let's see what happen exactly
                if (IsNullOrWhiteSpace(code))
                {
                    // When the code is missing, the provider's error and error_description query
                    // values are appended to the message; failures while reading them are ignored
                    // so that the main error is still thrown.
                    var errorMessage = "Authorization code is missing.";
                    if (request != null && request.QueryString != null)
                    {
                        try
                        {
                            var queryStrings = request.QueryString;
                            var error = queryStrings["error"];
                            if (error != null)
                                errorMessage = errorMessage + Environment.NewLine + "error: " + error;
                            var error_description = queryStrings["error_description"];
                            if (error_description != null)
                                errorMessage = errorMessage + Environment.NewLine + "error_description: " + error_description;
                        }

                        catch (Exception)
                        {
                        }
                    }

                    throw new Exception(errorMessage);
                }

                //Verify the state
                var returnedState = request.QueryString["state"];
                // Protects the redirect against forged or stale responses: the returned state must
                // be one that StateManager issued.
                if (IsNullOrWhiteSpace(returnedState))
                    throw new Exception("The authorization server returned an invalid state");

                var st = StateManager.GetState(returnedState);
                if (st == null)
                    throw new Exception("The authorization server returned an invalid state");

                try
                {
                    // Exchange the authorization code for an access token and refresh token
                    var _tokenData = await ExchangeCodeForTokens(tenantId, tokenDataKeyInTokenDataMap, tokenEndpoint, clientId, clientSecret, code, redirectUri, codeVerifier, proxyAddress);
                    _tokenData.TraceUser();
                    _tokenData.TraceScopes();

                    return _tokenData;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the embedded window is
                // closed and the form's wait event is released.
                if (zalviroOAuthClientWinForms != null)
                    zalviroOAuthClientWinForms.CloseAuthorizeWindow();
                if (formAuthenticating != null)
                    formAuthenticating.ClosedEvent.Set();
            }
        }

        /// <summary>
        /// Gets a free loopback port chosen by the OS to use in the redirect URI of the native 
        /// application.
        /// </summary>
        private static int GetRandomUnusedPort()
        {
            // Binding to port 0 makes the OS choose a free loopback port; the listener is stopped
            // at once so HttpListener can take that port.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string BuildNativeAppRedirectUri()
        {
            var port = GetRandomUnusedPort();
            // Trailing slash is needed for the value to be a valid HttpListener prefix and is part
            // of the redirect URI sent to the provider.
            return $"http://localhost:{port}/";
        }

        /// <summary>
        /// First step of the device authorization grant: it posts client_id and scope, and it
        /// returns the device code used for polling together with the user code and verification
        /// URL that the user must be shown.
        /// </summary>
        public async Task<DeviceLoginFlowData> GetDeviceCode(string tenantId, string deviceAuthorizeEndpoint, string clientId, string scopes, string proxyAddress)
        {
            if (deviceAuthorizeEndpoint == null)
                deviceAuthorizeEndpoint = GetDeviceAuthorizeEndpoint();

            using (var httpClientHandler = CreateHttpClientHandler(proxyAddress))
            using (var httpClient = new HttpClient(httpClientHandler))
            {
                var content = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("client_id", clientId),
                    new KeyValuePair<string, string>("scope", scopes),
                });

                // The body is read whatever the HTTP status; the three fields are then read from
                // the parsed dictionary by key.
                string res = await (await httpClient.PostAsync(BuildDeviceAuthorizeEndpoint(tenantId), content)).Content.ReadAsStringAsync();
                var deviceCodeResponse = new JavaScriptSerializer().Deserialize<dynamic>(res);
                return new DeviceLoginFlowData()
                {
                    DeviceCode = (string)deviceCodeResponse["device_code"],
                    UserCode = (string)deviceCodeResponse["user_code"],
                    VerificationUrl = (string)deviceCodeResponse["verification_uri"]
                };
            }
        }

        public async Task<TokenData> GetAccessToken(string tenantId, string tokenEndpoint, string clientId, string clientSecret, string tokenDataKeyInTokenDataMap, DeviceLoginFlowData deviceLoginFlowData, string proxyAddress)
        {
            // Forwards with a null context to the device-code overload.
            return await GetAccessToken<object>(null, tenantId, tokenEndpoint, clientId, clientSecret, tokenDataKeyInTokenDataMap, deviceLoginFlowData, proxyAddress);
        }

        /// <summary>
        /// Second step of the device grant: it posts the device code once, and again with a client
        /// secret when the provider asks for one, storing a returned token in this instance's map
        /// under key.
        /// </summary>
        public async Task<TokenData> GetAccessToken<TContext>(TContext context, string tenantId, string tokenEndpoint, string clientId, string clientSecret, string key, DeviceLoginFlowData deviceLoginFlowData, string proxyAddress)
        {
            var formData = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("client_id", clientId),
                    new KeyValuePair<string, string>("grant_type", "urn:ietf:params:oauth:grant-type:device_code"),
                    new KeyValuePair<string, string>("device_code", deviceLoginFlowData.DeviceCode),
                });

            // At most two posts, as in ExchangeCodeForTokens, but a response without access_token
            // returns null instead of throwing, for example while the user has not finished
            // signing in.
            bool retry = false;
            bool retried = false;

            using (var httpClientHandler = CreateHttpClientHandler(proxyAddress))
            using (var httpClient = new HttpClient(httpClientHandler))
            {
                String responseBody = null;
                Dictionary<string, object> response = null;
                HttpResponseMessage result;

                do
                {
                    retried = retry;
                    retry = false;

                    //Check Microsoft documentation https://learn.microsoft.com/en-us/entra/identity-platform/v2-oauth2-device-code for a potential issues with the client secret
                    result = await httpClient.PostAsync(string.Format(tokenEndpoint, tenantId), formData);
                    responseBody = await result.Content.ReadAsStringAsync();
                    response = new JavaScriptSerializer().Deserialize<dynamic>(responseBody);

                    if (!response.ContainsKey("access_token"))
                    {
                        // Errors while inspecting the body are ignored, so the request is not
                        // retried and the method returns null.
                        try
                        {
                            if (IsClientSecretRequired(responseBody))
                            {
                                formData = new FormUrlEncodedContent(new[] {
                                    new KeyValuePair<string, string>("client_id", clientId),
                                    new KeyValuePair<string, string>("client_secret", clientSecret),
                                    new KeyValuePair<string, string>("grant_type", "urn:ietf:params:oauth:grant-type:device_code"),
                                    new KeyValuePair<string, string>("device_code", deviceLoginFlowData.DeviceCode),
                                });

                                retry = true;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Returns null for a first response that needs no secret, or for a second
                        // response that still has no token.
                        if (retried || !retry)
                        {
                            return null;
                        }
                    }
                }
                while (retry);

                // Reached only with access_token present; a non-success status still fails here,
                // with the body in the message.
                if (!result.IsSuccessStatusCode)
                {
                    throw new CnDOAuth2ClientException("Error retrieving tokens: " + responseBody);
                }

                string accessToken = response["access_token"].ToString();
                var expiresIn = response["expires_in"];
                var refreshToken = response.Lookup("refresh_token", throwIfNotFound: false);
                var scopes = response.Lookup("scope", throwIfNotFound: false);

                // Same expiry rule as the code exchange: 30 seconds earlier than expires_in, or 45
                // minutes when it is null.
                DateTime _ExpirationTime = expiresIn == null ? DateTime.UtcNow.AddMinutes(45) : DateTime.UtcNow.AddSeconds(int.Parse(expiresIn.ToString()) - 30);
                string _RefreshToken = refreshToken?.ToString();
                var tokenData = new TokenData(GetOAuth2ProviderType())
                {
                    TokenManager = this,
                    TenantId = tenantId,
                    AccessToken = accessToken,
                    Scopes = scopes?.ToString(),
                    RefreshToken = _RefreshToken,
                    ExpirationTime = _ExpirationTime,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    TokenEndpoint = tokenEndpoint
                };
                TokenDataMap[key] = tokenData;

                tokenData.TraceUser();
                tokenData.TraceScopes();

                return tokenData;
            }
        }

        /// <summary>
        /// Blocking wrapper for callers that cannot await; it uses no proxy.
        /// </summary>
        public ITokenData GetNewAccessTokenFromRefreshToken(ITokenData tokenData)
        {
            return TasksUtilities.RunTaskFromSynchronousMethod(() => GetNewAccessTokenFromRefreshToken(tokenData, null));
        }

        /// <summary>
        /// Refresh without forcing the client secret; the secret is added only when
        /// IsClientSecretRequired accepts the error body.
        /// </summary>
        public async Task<TokenData> GetNewAccessTokenFromRefreshToken(ITokenData tokenData, string proxyAddress)
        {
            return await GetNewAccessTokenFromRefreshToken(tokenData, proxyAddress, false);
        }

        /// <summary>
        /// Renews an access token with the refresh token in tokenData. It posts without a secret
        /// first and resends once with the stored secret when forced or when the provider asks. It
        /// returns a new TokenData and leaves tokenData itself and both maps unchanged.
        /// </summary>
        public async Task<TokenData> GetNewAccessTokenFromRefreshToken(ITokenData tokenData, string proxyAddress, bool alwaysRetryWithTheClientSecret)
        {
            // The endpoint is copied only for context; the post goes to BuildTokenEndpoint for the
            // entry's tenant.
            string tokenEndpoint = tokenData.TokenEndpoint;

            bool retry = false;
            bool retried = false;

            using (var httpClientHandler = CreateHttpClientHandler(proxyAddress))
            using (var httpClient = new HttpClient(httpClientHandler))
            {
                // Create the request body
                var requestBody = new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "client_id", tokenData.ClientId },
                    { "refresh_token", tokenData.RefreshToken }
                };

                /*
                 The request failed with the following error: {
                  "error": "invalid_request",
                  "error_description": "AADSTS90023: The 'code_verifier' parameter is not supported for credentials of type 'ClientSecret'. Trace ID: e38c807d-8df3-47c8-a9a0-f98c05335601 Correlation ID: f71ece64-da22-48c6-9fe9-cb0dfab63d45 Timestamp: 2024-05-06 13:30:49Z",
                  "error_codes": [
                    90023
                  ],
                  "timestamp": "2024-05-06 13:30:49Z",
                  "trace_id": "e38c807d-8df3-47c8-a9a0-f98c05335601",
                  "correlation_id": "f71ece64-da22-48c6-9fe9-cb0dfab63d45",
                  "error_uri": "https://login.microsoftonline.com/error?code=90023"
                } */

                string jsonResponse = null;

                // On the first pass retried is false. A failure can set retry once, and the second
                // pass then throws on any failure.
                do
                {
                    retried = retry;
                    retry = false;

                    // Send the POST request
                    HttpResponseMessage response = await httpClient.PostAsync(BuildTokenEndpoint(tokenData.TenantId), new FormUrlEncodedContent(requestBody));
                    jsonResponse = await response.Content.ReadAsStringAsync();

                    Dictionary<string, object> obj = null;

                    if (!response.IsSuccessStatusCode)
                    {
                        // A retry makes sense only when a refresh token was sent; errors raised by
                        // IsClientSecretRequired are ignored, which leaves retry false.
                        if (!retried && tokenData.RefreshToken != null)
                        {
                            try
                            {
                                if (alwaysRetryWithTheClientSecret || IsClientSecretRequired(jsonResponse))
                                {
                                    requestBody["client_secret"] = tokenData.ClientSecret;
                                    retry = true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (!retry)
                        {
                            // A missing refresh token gives the specific RefreshTokenNotAvailable
                            // error; otherwise the status and body are reported.
                            if (tokenData.RefreshToken == null) //If no refresh token is set than no need to read the response
                                throw new CnDOAuth2ClientException(CnDOAuth2ClientExceptionType.RefreshTokenNotAvailable);
                            else
                                throw new CnDOAuth2ClientException("Failed to refresh token: " + response.StatusCode.ToString() + " - " + jsonResponse);
                        }
                    }
                    else
                    {
                        // Read the response and deserialize it
                        obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonResponse);
                    }

                    if (!retry)
                    {
                        // Create the new token data object
                        TokenData newTokenData = (TokenData)tokenData.Clone();
                        // As in the code exchange, the indexer requires access_token and
                        // expires_in keys in the response.
                        var accessToken = obj["access_token"];
                        var expiresIn = obj["expires_in"];
                        var refreshToken = obj.Lookup("refresh_token", throwIfNotFound: false);
                        var idToken = obj.Lookup("id_token", throwIfNotFound: false);

                        newTokenData.AccessToken = accessToken == null ? null : accessToken.ToString();
                        if (expiresIn == null)
                            newTokenData.ExpirationTime = DateTime.UtcNow.AddMinutes(45);
                        else
                        {
                            // Parsed as long and moved 30 seconds earlier. Example: expires_in
                            // 3600 gives now plus 3570 seconds UTC.
                            long expiresInLong = long.Parse(expiresIn.ToString()) - 30;
                            newTokenData.ExpirationTime = DateTime.UtcNow.AddSeconds(expiresInLong);
                        }
                        // Providers may omit a new refresh token; in that case the cloned entry
                        // keeps the old one.
                        if (!IsNullOrWhiteSpace(refreshToken as string))
                            newTokenData.RefreshToken = refreshToken as string;

                        newTokenData.TraceUser();
                        newTokenData.TraceScopes();

                        return newTokenData;
                    }
                }
                while (retry);
                throw new CnDOAuth2ClientException("Failed to refresh token" + (jsonResponse != null ? ": " + jsonResponse : Empty));
            }
        }

        /// <summary>
        /// Builds the handler shared by the HTTP calls; a blank address means the handler's default
        /// proxy behaviour is left unchanged.
        /// </summary>
        private static HttpClientHandler CreateHttpClientHandler(string proxyAddress)
        {
            var httpClientHandler = new HttpClientHandler();
            if (!IsNullOrWhiteSpace(proxyAddress))
            {
                httpClientHandler.Proxy = new WebProxy(proxyAddress);
            }

            return httpClientHandler;
        }

        public void SaveGlobalTokenDataMap(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5)
        {
            // Persists the shared map that every manager instance reads; the entropy, machine
            // scope and retry count are passed on to SaveTokenDataMap unchanged.
            GlobalTokenDataMap.SaveTokenDataMap(filePath, additionalEntropy, encryptForLocalMachine, maxTries);
        }

        public void LoadGlobalTokenDataMap(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, bool mergeWithCurrentTokenDataMap = true, int maxTries = 5, bool createNewOnError = true)
        {
            // Loads without throwing on errors, then replaces the whole global map object rather
            // than merging into it.
            var newGlobalTokenDataMap = TokenDataMap.LoadTokenDataMap(filePath, additionalEntropy, encryptForLocalMachine, maxTries, throwOnError: false);
            lock (GlobalTokenDataMap.MapKeyToTokenData)
            { 
                GlobalTokenDataMap = newGlobalTokenDataMap; 
            }
            // Optionally copies the loaded entries into this instance's map too, so its lookups
            // also see them.
            if (mergeWithCurrentTokenDataMap) 
                TokenDataMap.Merge(newGlobalTokenDataMap);
        }
    }
}
