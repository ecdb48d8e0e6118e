/*
 * Builds and caches a Google API client of type TService that is authorized through OAuth2 as a
 * native application. GetService reuses the cached client until its access token is within three
 * minutes of expiry. At that point it discards the client and the authenticator, and builds both
 * again. The authenticator calls getAuthorization, which first tries a stored refresh token from
 * an IAuthorizationHelper and otherwise asks the user for an authorization code. Each new refresh
 * token is kept in RefreshToken, passed to the helper and, on most paths, raised through
 * OnRefreshTokenChanged.
 */
using ZalviRo.Google.InfraStructure;
using ZalviRo.Google.BigQuery;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Configuration;
using System;
using System.Linq;
using System.Collections.Specialized;
using Google.Apis.Authentication;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
using ZalviRo.Core.Strings;
using System.Security;
using Google.Apis.Services;
using System.Security.Cryptography;
using ZalviRo.Configuration.Common;
using System.Security.Principal;
using ZalviRo.Core.Threading;
using System.Web;
using DotNetOpenAuth.OAuth2;
using System.Net.Http;
using Google;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Collections;

namespace ZalviRo.Google
{
    public class GoogleServiceProviderWithIAuthorizationState<TService> : IGoogleServiceProviderWithAuthorizationCode<TService> where TService:BaseClientService,new()
    {
        
        private string _clientId;
        private SecureString _clientSecret;
        private TService _googleService;
        private IAskAuthorizationCodeToUser _iAskAuthorizationCodeToUser;
        private IAuthorizationCodeProvider _iAuthorizationProvider;
        private OAuth2Authenticator<NativeApplicationClient> _authenticator;
        private SecureString _refreshToken;

        /// <summary>
        /// The constructor assigns this same array instance to Scopes, so writing into the elements
        /// of Scopes changes the defaults of every instance.
        /// </summary>
        private static string[] _defaultScopes = { "https://www.googleapis.com/auth/drive", "https://www.googleapis.com/auth/userinfo.email" };

        public GoogleServiceProviderWithIAuthorizationState(string clientId, SecureString clientSecret, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser, IAuthorizationCodeProvider iAuthorizationProvider = null)
        {
            Scopes= DefaultScopes;
            _clientId = clientId;
            _clientSecret = clientSecret;
            _iAskAuthorizationCodeToUser = iAskAuthorizationCodeToUser;
            // With no provider given, an AuthorizationHelper is used. Because it is an
            // IAuthorizationHelper, getAuthorization still tries its stored refresh token, which
            // starts as null.
            _iAuthorizationProvider = iAuthorizationProvider ?? new AuthorizationHelper();
            ApplicationName = "ZalviRo Google Client";
        }

        public string[] Scopes
        {
            get;
            set;
        }
        

        public string[] DefaultScopes
        {
            get
            {
                return _defaultScopes;
            }
        }

        /// <summary>
        /// When true, getAuthorization throws instead of asking the user for a code whenever no
        /// stored refresh token gave a valid state.
        /// </summary>
        public bool ThrowIfRefreshTokenIsMissing
        {
            get;
            set;
        }
        
        public string ApplicationName { get; set; }

        public TService GetService()
        { 
            if (_authenticator != null && _authenticator.State != null)
            {
                // Example: if the access token expires at 10:00 UTC, at 09:57:30 the check
                // computes 10:00:30 >= 10:00, so the client and authenticator are dropped and
                // rebuilt.
                DateTime dateTimeNowPlus3minutes = DateTime.Now.ToUniversalTime().AddMinutes(3);

                if (dateTimeNowPlus3minutes >= _authenticator.State.AccessTokenExpirationUtc)
                {
                    if (_googleService != null)
                    {
                        _googleService.Dispose();
                        _googleService = null;
                    }
                    // A null authenticator makes the block below build a new one around
                    // getAuthorization.
                    _authenticator = null;
                }
            }
            
            if (_googleService==null) 
            {
                if (_authenticator == null)
                {
                    NativeApplicationClient provider = new NativeApplicationClient(GoogleAuthenticationServer.Description);
                    provider.ClientIdentifier = _clientId;
                    // The library takes the secret as a plain string, so it is copied out of the
                    // SecureString here.
                    if(_clientSecret != null) provider.ClientSecret = _clientSecret.ToNonSecureString();
                    else provider.ClientSecret = null;

                    _authenticator = new OAuth2Authenticator<NativeApplicationClient>(provider, getAuthorization);

                }

                BaseClientService.Initializer initializer = new BaseClientService.Initializer()
                {
                    HttpClientInitializer = _authenticator,
                    ApplicationName = ApplicationName,
                };

                _googleService = new TService();
                // The client is created through its constructor that takes an Initializer. If
                // TService has no such constructor, Activator throws.
                _googleService = (TService)Activator.CreateInstance(typeof(TService), initializer);

                // Every HTTP request of this client gets a timeout of one hour ten minutes.
                _googleService.HttpClient.Timeout = new TimeSpan(1, 10, 0);
            }

            return _googleService;
        }
        
        public IAuthorizationCodeProvider AuthorizationCodeProvider
        {
            get
            {
                return _iAuthorizationProvider;
            }
        }

        public SecureString RefreshToken
        {
            get
            {
                return _refreshToken;
            }
        }

        public event EventHandler<RefreshTokenChangedArgs> OnRefreshTokenChanged;
        /// <summary>
        /// Only the client is disposed. The authenticator is kept, so a later GetService builds a
        /// new client on the same authenticator and token state.
        /// </summary>
        public void Dispose()
        {
            if (_googleService != null)
            {
                _googleService.Dispose();
                _googleService = null;
            }
        }




        /// <summary>
        /// Returns a state that comes either from refreshing a stored token or from exchanging a
        /// newly obtained authorization code.
        /// </summary>
        private IAuthorizationState getAuthorization(NativeApplicationClient arg)
        {
           
            IAuthorizationState state = new AuthorizationState(Scopes);
            state.Callback = new Uri(NativeApplicationClient.OutOfBandCallbackUrl);

            // The URI built here is also the key passed to the helper when it reads or stores
            // refresh tokens.
            Uri authUri = arg.RequestUserAuthorization(state);
            UriBuilder uriBuilder = new UriBuilder(authUri);
            IAuthorizationHelper authorizationHelper=null;
            if (_iAuthorizationProvider is IAuthorizationHelper)
            {
                authorizationHelper = _iAuthorizationProvider as IAuthorizationHelper;
                SecureString refreshToken;
                refreshToken= authorizationHelper.GetRefreshToken(authUri);
                if (refreshToken != null)
                {
                    string nonSecureRefreshToken = null;
                    try
                    {
                        nonSecureRefreshToken = refreshToken.ToNonSecureString();
                        state.RefreshToken=nonSecureRefreshToken;
                        // When this succeeds, the library has put a fresh access token into state,
                        // and the server may have sent back a different refresh token.
                        if (arg.RefreshToken(state))
                        {
                            if (state.RefreshToken != null)
                            {
                                // Only a changed token is stored and announced. When the server
                                // returns the same token, _refreshToken is left as it was.
                                if (nonSecureRefreshToken != state.RefreshToken)
                                {
                                    _refreshToken = state.RefreshToken.ToSecureString();
                                    authorizationHelper.NotifyRefreshTokenChanged(authUri, _refreshToken);
                                    if (OnRefreshTokenChanged != null)
                                    {
                                        OnRefreshTokenChanged(this, new RefreshTokenChangedArgs() { RefreshToken = _refreshToken });
                                    }
                                }
                            }
                            else
                            {
                                // A successful refresh that leaves no refresh token clears the
                                // stored one, and OnRefreshTokenChanged is not raised in this
                                // case.
                                _refreshToken = null;
                                authorizationHelper.NotifyRefreshTokenChanged(authUri, null);
                            }

                            return state;
                        }
                        else
                        {
                            _refreshToken = null;
                        }
                    }
                    catch(Exception ex)
                    {
                        ZalviRo.Core.ExceptionBase.GetMessage(ex, 5);
                        // The exception is swallowed, so a bad stored token leads to the code
                        // request below, or to the throw when ThrowIfRefreshTokenIsMissing is set.
                        _refreshToken = null;
                    }
                    finally
                    {
                        if(state.RefreshToken!=null) state.RefreshToken.Wipe();
                        if (nonSecureRefreshToken != null) nonSecureRefreshToken.Wipe();
                    }
                }
            }

            // This is reached when there is no helper, no stored token, or the refresh failed.
            if(ThrowIfRefreshTokenIsMissing)
            {
                throw new Exception("No refresh token is available or access has been revoked from the application.");
            }
            else
            {
                _refreshToken = null;
            }

            NameValueCollection query = HttpUtility.ParseQueryString(uriBuilder.Query);
            // In the Google OAuth flow, offline access asks for a refresh token, and a forced
            // approval prompt shows consent again so that one is returned even when access was
            // granted before.
            query.Set("access_type", "offline");
            query.Set("approval_prompt", "force");
            uriBuilder.Query = query.ToString();

            var authUrl = uriBuilder.Uri;
           
            // This call waits on the provider, which may open a browser and then takes the code
            // from the asker.
            SecureString authorizationCode = _iAuthorizationProvider.GetAuthorization(authUrl, _iAskAuthorizationCodeToUser);

            var r = arg.ProcessUserAuthorization(authorizationCode.ToNonSecureString(), state);
            if (r.RefreshToken != null) 
            {
                // Unlike the refresh path, here the event is raised before the helper is notified,
                // and any non-null token counts as new.
                _refreshToken = r.RefreshToken.ToSecureString();
                r.RefreshToken.Wipe();
                if (OnRefreshTokenChanged != null)
                {
                    OnRefreshTokenChanged(this, new RefreshTokenChangedArgs() { RefreshToken = _refreshToken });
                }
                if (authorizationHelper != null)
                {
                    authorizationHelper.NotifyRefreshTokenChanged(authUri, _refreshToken);
                }
            }
            else
            {
                if (authorizationHelper != null)
                {
                    authorizationHelper.NotifyRefreshTokenChanged(authUri, null);
                }
            }

            return r;
        
        }

        
    }
}
