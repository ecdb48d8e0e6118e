using ZalviRo.Core.Objects;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using ZalviRo.OAuth2.Bll.AuthorizationCodes;
using ZalviRo.OAuth2.Bll.Exceptions;
using ZalviRo.OAuth2.Bll.LoginsUUIDs;
using ZalviRo.OAuth2.Bll.TokensCache;
using ZalviRo.OAuth2.Common;
using ZalviRo.OAuth2.Common.Authentication;
using ZalviRo.OAuth2.Common.Messages.Requests;
using ZalviRo.OAuth2.Common.Strings;
using ZalviRo.OAuth2.Dal;
using ZalviRo.OAuth2.Dto;
using ZalviRo.OAuth2.Dto.CnDBAI;
using ZalviRo.Security.Cryptography.Strings;
using ZalviRo.Secure.ProdData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using AuthMode = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.AuthMode;

namespace ZalviRo.OAuth2.Bll
{
	/// <summary>
	/// Main OAuth2 Business logic class.
	/// </summary>
	public class CnDOAuth2Bll : ICnDBAIOAuth2Bll, ICnDOAuth2Bll
	{
		#region CONSTANTS

		#region DEBUG

		/// <summary>
		/// For DEBUG ONLY.
		/// The authorization code never expires.
		/// Allows to re-use the same authorization code to obtain tokens as much as you want.
		/// </summary>
		private static bool DEBUG_authorizationCodeNeverExpires = false;

		#endregion

		#region DEFAULTS

		/// <summary>
		/// Default Access token life time in seconds.
		/// </summary>
		private const int AccessTokenDefaultLifeTimeInSeconds = 3599;

		/// <summary>
		/// Default Refresh token life time in seconds (1 month).
		/// </summary>
		private const int RefreshTokenDefaultLifeTimeInSeconds = 60 * 60 * 24 * 30;

		#endregion

		#endregion

		#region STATIC VARIABLES

		#region logins controller

		/// <summary>
		/// Cache for valid UUIDs for login controller.
		/// </summary>
		private static readonly ValidUUIDsForLoginControllerCache _cacheValidUUIDsForLoginController = new ValidUUIDsForLoginControllerCache();

		#endregion

		#region users authenticator

		/// <summary>
		/// Authenticator.
		/// </summary>
		private static readonly IAuthenticate _authenticator = new AuthenticateWithWindowsLogin();

		#endregion

		#region authorization codes

		/// <summary>
		/// Cache for authorization codes.
		/// </summary>
		private static readonly AuthorizationCodesCache _authorizationCodesCache = new AuthorizationCodesCache();

		#endregion

		#region access tokens

		/// <summary>
		/// Cache for user access tokens.
		/// </summary>
		private static readonly AccessTokensCache _accessTokensCache = new AccessTokensCache();

		#endregion

		#endregion

		#region CnDBAIOAPTH2 IMPLEMENTATION

		/// <summary>
		/// This does the same validation as VerifyAuthorizationRequestParameters, but against the
		/// CnDBAIOAuth2Entities store and its client tables.
		/// </summary>
		public BllErrorCode VerifyCnDBAIOAuth2AuthRequestParams(AuthorizeRequest request, bool throwOnError = true)
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				var clientDto = ctx.GetClient(request.client_id);
				if (clientDto == null)
					return ThrowOrReturnErrorCode(BllErrorCode.InvalidClientId, throwOnError);

				// The client must have the requested response type registered.
				if (clientDto.OAuth2_ClientsResponseTypes.Where(data => data.OAuth2_ResponseTypes.OAuth2ResponseType == request.response_type).FirstOrDefault() == null)
					return ThrowOrReturnErrorCode(BllErrorCode.InvalidResponseType, throwOnError);

				if (request.redirect_uri != null)
				{
					// If we're in a native application URI mode then we don't need to check the redirect URI
					if (request.IsNativeAppRedirectUri())
					{
						// Native app redirect URIs return here, before the PKCE, HTTPS and
						// registration checks.
						return BllErrorCode.NoError;
					}
					else
					{
						// The Uri constructor throws on a relative or malformed URI, and that
						// exception is not turned into an error code even when throwOnError is
						// false.
						var redirect_uri = new Uri(request.redirect_uri);

						if (RequirePKCEForWebAppsUsingAuthorizationCodeFlow)
						{
							// With PKCE required, any response type other than "code", or a blank
							// challenge, is refused for web redirect URIs.
							if (request.response_type != "code" || string.IsNullOrWhiteSpace(request.code_challenge))
								return ThrowOrReturnErrorCode(BllErrorCode.PKCERequired, throwOnError);
						}

						// Without AllowInsecureRedirectUri, an http URI here falls through to the
						// localhost, HTTPS and registration checks below.
						if (AllowAnyRedirectUri)
						{
							// We just need an HTTPS request
							if (AllowInsecureRedirectUri || redirect_uri.Scheme == Uri.UriSchemeHttps)
								return BllErrorCode.NoError;
						}

						// The exact host "localhost" is accepted with any scheme and without being
						// registered. Other loopback forms do not match.
						if (redirect_uri.Host == "localhost")
							return BllErrorCode.NoError;

						if (AllowInsecureRedirectUri == false)
						{
							if (redirect_uri.Scheme != Uri.UriSchemeHttps)
								return ThrowOrReturnErrorCode(BllErrorCode.InvalidRedirectUriHttpsRequired, throwOnError);
						}

						// A URI gets this far only if it is HTTPS or insecure URIs are allowed. It
						// must then match a URI registered for this client.
						var redirectUriDto = ctx.GetRedirectUri(clientDto.Client_ID, request.redirect_uri);
						if (redirectUriDto == null)
							return ThrowOrReturnErrorCode(BllErrorCode.InvalidRedirectUri, throwOnError, redirect_uri.ToString());

						return BllErrorCode.NoError; // redirectUriDto != null
					}
				}
				else
				{
					// If null, redirect_uri should have been populated with the first registered redirect_uri for this clientId
					// So it shouldn't happens. Just return no error.
					return BllErrorCode.NoError;
				}
			}
		}

		public BllErrorCode VerifyCnDBAIOAuth2JavascriptOrigin(string clientID, string origin, bool throwOnError = true)
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				var clientDto = ctx.GetClient(clientID);
				if (clientDto == null)
					return ThrowOrReturnErrorCode(BllErrorCode.InvalidClientId, throwOnError);

				// The origin must be registered for this client. The origin string is passed as
				// the exception message.
				var jsOriginDto = ctx.GetJSOrigin(clientDto.Client_ID, origin);
				if (jsOriginDto == null)
					return ThrowOrReturnErrorCode(BllErrorCode.InvalidOrigin, throwOnError, origin);

				return BllErrorCode.NoError;
			}
		}

		public List<OAuth2_ClientDto> GetAllClientIDs()
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				return ctx.GetClientIDs();
			}
		}

		public void DeleteClientID(string clientID)
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				ctx.DeleteClientID(clientID);
			}
		}

		public void AddNewClientID(string clientID, string clientName, string secret, DateTime creationDate, List<string> RedirectUris, List<string> JavascriptOrigins)
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				ctx.AddNewClientID(clientID, clientName, secret, creationDate, RedirectUris, JavascriptOrigins);
			}
		}

		public void UpdateClientID(string clientID, string clientName, List<string> RedirectUris, List<string> JavascriptOrigins)
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				ctx.UpdateClientID(clientID, clientName, RedirectUris, JavascriptOrigins);
			}
		}

		public void AllowClientGrantType(string clientID, string grantType)
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				ctx.AllowClientGrantType(clientID, grantType);
			}
		}

		public void AllowClientResponseType(string clientID, string responseType)
		{
			using (var ctx = CnDBAIOAuth2Entities.GetContext())
			{
				ctx.AllowClientResponseType(clientID, responseType);
			}
		}

		public string GetNewOAuth2RENRINOClientID()
		{
			return CodesGenerator.GenerateClientIDForBAIOAuth2();
		}
		public string GetNewOAuth2RENRINOClientSecret()
		{
			return CodesGenerator.GenerateClientSecretForBAIOAuth2();
		}

		#endregion

		#region STATIC VARIABLES

		/// <summary>
		/// Get or set DVWeb mode.
		/// </summary>
		public static bool DvwebMode { get; set; }

		/// <summary>
		/// Allow any redirect URI.
		/// </summary>
		public static bool AllowAnyRedirectUri { get; set; }

		/// <summary>
		/// Allow insecure redirect URI.
		/// </summary>
		public static bool AllowInsecureRedirectUri { get; set; }

		#endregion

		#region VARIABLES

		/// <summary>
		/// Access token life time.
		/// </summary>
		public double AccessTokenLifeTimeInSeconds { get; set; }

		/// <summary>
		/// Refresh token life time.
		/// </summary>
		public int RefreshTokenLifeTimeInSeconds { get; set; }

		/// <summary>
		/// Auto extend Access token life time.
		/// </summary>
		public bool AutoExtendAccessTokenLifeTimeInSeconds { get; set; }

		/// <summary>
		/// Is PKCE required for authorization code flow with Web sites?
		/// </summary>
		public bool RequirePKCEForWebAppsUsingAuthorizationCodeFlow { get; set; }

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public CnDOAuth2Bll()
		{
			// Instances start with the default lifetimes, and sliding extension of access tokens
			// is on.
			AccessTokenLifeTimeInSeconds = AccessTokenDefaultLifeTimeInSeconds;
			RefreshTokenLifeTimeInSeconds = RefreshTokenDefaultLifeTimeInSeconds;
			AutoExtendAccessTokenLifeTimeInSeconds = true;
		}

		#endregion

		#region IOAuth2Bll Implementation

		/// <summary>
		/// Verify a client id.
		/// </summary>
		/// <param name="clientId">Client id to verify.</param>
		/// <returns>True if the client id is valid.</returns>
		public bool VerifyClientId(string clientId, bool throwOnError = true)
		{
			using (var ctx = CnDOAuth2Entities.GetContext())
			{
				var clientDto = ctx.GetClient(clientId);
				// When throwOnError is false, an unknown client gives false instead of an
				// exception.
				if ((clientDto == null) && throwOnError)
					throw new BllException(BllErrorCode.InvalidClientId);
				return (clientDto != null);
			}
		}

		/// <summary>
		/// Verify authorization request parameters.
		/// </summary>
		/// <param name="request">Authorization request.</param>
		/// <returns>Bll error code.</returns>
		public BllErrorCode VerifyAuthorizationRequestParameters(AuthorizeRequest request, bool throwOnError = true)
		{
			// The checks and their order are the same as in VerifyCnDBAIOAuth2AuthRequestParams,
			// but run against CnDOAuth2Entities.
			using (var ctx = CnDOAuth2Entities.GetContext())
			{
				var clientDto = ctx.GetClient(request.client_id);
				if (clientDto == null)
					return ThrowOrReturnErrorCode(BllErrorCode.InvalidClientId, throwOnError);

				if (clientDto.ResponseTypes.Where(data => data.OAuth2ResponseTypes.OAuth2ResponseType == request.response_type).FirstOrDefault() == null)
					return ThrowOrReturnErrorCode(BllErrorCode.InvalidResponseType, throwOnError);

				if (request.redirect_uri != null)
				{
					// If we're in a native application URI mode then we don't need to check the redirect URI
					if (request.IsNativeAppRedirectUri())
					{
						return BllErrorCode.NoError;
					}
					else
					{
						var redirect_uri = new Uri(request.redirect_uri);

						if (RequirePKCEForWebAppsUsingAuthorizationCodeFlow)
						{
							if (request.response_type != "code" || string.IsNullOrWhiteSpace(request.code_challenge))
								return ThrowOrReturnErrorCode(BllErrorCode.PKCERequired, throwOnError);
						}

						if (AllowAnyRedirectUri)
						{
							// We just need an HTTPS request
							if (AllowInsecureRedirectUri || redirect_uri.Scheme == Uri.UriSchemeHttps)
								return BllErrorCode.NoError;
						}

						if (redirect_uri.Host == "localhost")
							return BllErrorCode.NoError;

						if (AllowInsecureRedirectUri == false)
						{
							if (redirect_uri.Scheme != Uri.UriSchemeHttps)
								return ThrowOrReturnErrorCode(BllErrorCode.InvalidRedirectUriHttpsRequired, throwOnError);
						}

						var redirectUriDto = ctx.GetRedirectUri(clientDto.Client_ID, request.redirect_uri);
						if (redirectUriDto == null)
							return ThrowOrReturnErrorCode(BllErrorCode.InvalidRedirectUri, throwOnError, redirect_uri.ToString());

						return BllErrorCode.NoError; // redirectUriDto != null
					}
				}
				else
				{
					// If null, redirect_uri should have been populated with the first registered redirect_uri for this clientId
					// So it shouldn't happens. Just return no error.
					return BllErrorCode.NoError;
				}
			}
		}

		/// <summary>
		/// Generate UUID for login.
		/// </summary>
		/// <param name="authRequestData">Authorization request data (after validation).</param>
		/// <returns></returns>
		public Guid GenerateUUIDForLogin(OAuth2AuthorizationRequestData authRequestData)
		{
			// The UUID can be used once: VerifyUUID removes it when it looks it up.
			return _cacheValidUUIDsForLoginController.CreateNew(authRequestData, 30);
		}

		/// <summary>
		/// Verify UUID.
		/// </summary>
		/// <param name="uuid">UUID to verify.</param>
		/// <returns>State.</returns>
		public OAuth2AuthorizationRequestData VerifyUUID(Guid uuid, bool throwOnError = true)
		{
			// Find it
			var authRequestData = _cacheValidUUIDsForLoginController.FindAndRemove(uuid);

			// Throw an exception if not found
			if (authRequestData == null && throwOnError)
				throw new BllException("Delay for login in has expired. Please try again.", BllErrorCode.DelayExpiredOrInvalidParametersForLogin);

			// Because the entry is removed on lookup, a second verification of the same UUID
			// returns null or throws.
			return authRequestData;
		}

		/// <summary>
		/// Verify login and password.
		/// </summary>
		/// <param name="user">Username.</param>
		/// <param name="password">Password.</param>
		/// <returns>Error code.</returns>
		public BllErrorCode VerifyLogin(string user, SecureString password, out AuthMode authMode, bool throwOnError = true)
		{
			var authenticator = _authenticator as IAuthenticateWithLogin;
			authMode = authenticator.AuthMode;

			// No login authenticator
			if (authenticator == null)
			{
				return ThrowOrReturnErrorCode(BllErrorCode.UnsupportedAuthencationMode, throwOnError);
			}

			// Authentication
			if (authenticator.Authenticate(user, password) == false)
			{
				// Bad credentials are always returned as AuthenticationFailed and never thrown,
				// whatever throwOnError says.
				return BllErrorCode.AuthenticationFailed;
			}

			return BllErrorCode.NoError;
		}

		/// <summary>
		/// Generate authorization code.
		/// </summary>
		/// <param name="state">State.</param>
		/// <param name="expirationDelayInMinutes">Expiration delay in minutes.</param>
		/// <returns>Authorization code.</returns>
		public string GenerateAuthorizationCode(OAuth2AuthorizationRequestData authRequestData, int expirationDelayInMinutes = 1)
		{
			return _authorizationCodesCache.GenerateAuthorizationCode(authRequestData, expirationDelayInMinutes);
		}

		/// <summary>
		/// Verify token request.
		/// </summary>
		/// <param name="request">Token request.</param>
		/// <returns>Bll error code.</returns>
		public BllErrorCode VerifyTokenRequest(TokenRequest request, bool throwOnError = true)
		{
			ClientDto clientDto;

			using (var ctx = CnDOAuth2Entities.GetContext())
			{
				clientDto = ctx.GetClient(request.client_id);
			}

			if (clientDto == null)
				return ThrowOrReturnErrorCode(BllErrorCode.InvalidClientId, throwOnError);

			// The client must have the requested grant type registered.
			if (clientDto.GrantTypes.Where(data => data.OAuth2GrantTypes.OAuth2GrantType == request.grant_type).FirstOrDefault() == null)
				return ThrowOrReturnErrorCode(BllErrorCode.InvalidGrantType, throwOnError);

			return BllErrorCode.NoError;
		}

		/// <summary>
		/// Authorize with authorization code.
		/// </summary>
		/// <param name="clientId">Client Id.</param>
		/// <param name="secret">Client secret.</param>
		/// <param name="code">Authorization code.</param>
		/// <param name="code_verifier">Authorization code verifier.</param>
		/// <param name="redirect_uri">Redirect URI.</param>
		/// <param name="accessTokenLifeTimeInSeconds">Access token life time in seconds.</param>
		/// <returns>Authorized user data or null.</returns>
		public OAuth2AuthorizedUserData AuthorizeWithAuthorizationCode(string clientId, SecureString secret, SecureString code, SecureString code_verifier, string redirect_uri, int? accessTokenLifeTimeInSeconds = null, bool throwOnError = true)
		{
			// Get expires in
			var expiresIn = accessTokenLifeTimeInSeconds == null ? AccessTokenDefaultLifeTimeInSeconds : accessTokenLifeTimeInSeconds.Value;

			// The code is copied out of its SecureString into a plain string, and the finally
			// block wipes that copy on every path, including early returns and exceptions.
			string authorizationCode_str = null;
			string authorizationCodeVerifier_str = null;

			try
			{
				OAuth2AuthorizedUserData authorizedUserData = null;

				// Checked with PKCE
				var checkedWithPKCE = false;

				// Get authorization code
				authorizationCode_str = code.ToNonSecureString();
				// The code is looked up without removing it. It is removed only after the redirect
				// URI, the PKCE verifier and the client secret have all passed, so a request that
				// fails any check leaves the code usable. When DEBUG_authorizationCodeNeverExpires
				// is set, it is never removed. A refresh token is added only when the original
				// request asked for offline access.
				OAuth2AuthorizationRequestData authRequestData = _authorizationCodesCache.Find(authorizationCode_str, remove: false);
				if (authRequestData == null)
				{
					if (throwOnError)
						throw new BllException(BllErrorCode.InvalidAuthorizationCode);
					return null;
				}
				// Check redirect URI
				else if (!authRequestData.IsOutOfBandRedirectUri() && redirect_uri != authRequestData.RedirectUri)
				{
					// Unless the stored redirect URI is out of band, the token request must
					// present exactly the redirect URI given when the code was issued.
					if (throwOnError)
						throw new BllException(authRequestData.RedirectUri, BllErrorCode.InvalidRedirectUri);
					return null;
				}
				// Challenge & verifier
				else if (!string.IsNullOrWhiteSpace(authRequestData.CodeChallenge))
				{
					string authorizationCodeVerifierHashed = null;
					if (code_verifier != null)
					{
						// The verifier is hashed with SHA-256 and toHexa set, then compared as a
						// string with the stored CodeChallenge. A null verifier leaves the hash
						// null, which always fails.
						authorizationCodeVerifierHashed = code_verifier.ToHashedBase64String(SHA256.Create(), toHexa: true);
					}

					if (authorizationCodeVerifierHashed == null || authorizationCodeVerifierHashed != authRequestData.CodeChallenge)
					{
						if (throwOnError)
							throw new BllException(BllErrorCode.InvalidCodeVerifier);
						return null;
					}
					else
					{
						// Checked with PKCE
						checkedWithPKCE = true;
					}
				}

				// Checked with PKCE?
				if (checkedWithPKCE == false)
				{
					// Validate client Id and client secret
					ClientDto dummyToGetClient;
					// The client secret is checked only when no PKCE challenge was verified. A
					// code issued with a challenge is therefore redeemed on the verifier alone.
					using (var ctx = CnDOAuth2Entities.GetContext())
					{
						// The caller's client id must equal the one the code was issued to. On a
						// mismatch with throwOnError set, CheckClientIdAndSecret throws; otherwise
						// null is returned.
						var result = CheckClientIdAndSecret(ctx, clientId, secret, authRequestData.ClientId, out dummyToGetClient, throwOnError);
						if (result != BllErrorCode.NoError)
							return null;
					}
				}

				// Authorization code has been found
				authorizedUserData = new OAuth2AuthorizedUserData(authRequestData.ClientId)
				{
					UserId = authRequestData.UserId,
					Password = authRequestData.Password,
					AuthMode = authRequestData.AuthMode,
					AccessToken = CodesGenerator.GenerateAccessToken().ToSecureString(),
					Scope = authRequestData.Scope,
					ExpiresIn = expiresIn
				};

				// Offline?
				if (authRequestData.AccessType == "offline")
				{
					// Generate refresh token
					authorizedUserData.RefreshToken = CodesGenerator.GenerateRefreshToken().ToSecureString();
				}

				// Remove authorization code from cache?
				if (authorizedUserData != null && DEBUG_authorizationCodeNeverExpires == false)
					_authorizationCodesCache.Remove(authorizationCode_str);

				return authorizedUserData;
			}
			finally
			{
				// Wipe local (cause SecureString is used in the cache, but not here)
				if (authorizationCode_str != null)
					authorizationCode_str.Wipe();
				if (authorizationCodeVerifier_str != null)
					authorizationCodeVerifier_str.Wipe();
			}
		}

		/// <summary>
		/// Authorize with refresh token.
		/// </summary>
		/// <param name="clientId">Client Id.</param>
		/// <param name="secret">Client secret.</param>
		/// <param name="refreshToken">Refresh token.</param>
		/// <param name="accessTokenLifeTimeInSeconds">Access token life time in seconds.</param>
		/// <returns>Authorized user data or null.</returns>
		public OAuth2AuthorizedUserData AuthorizeWithRefreshToken(string clientId, SecureString secret, SecureString refreshToken, int? accessTokenLifeTimeInSeconds = null, bool throwOnError = true)
		{
			// Get expires in
			var expiresIn = accessTokenLifeTimeInSeconds == null ? AccessTokenDefaultLifeTimeInSeconds : accessTokenLifeTimeInSeconds.Value;

			RefreshTokenDto refreshTokenDto;
			OAuth2AuthorizedUserData authenticatedUserData;
			// When no lifetime is passed, these methods use the constant 3599 s, not the
			// AccessTokenLifeTimeInSeconds property.
			using (var ctx = CnDOAuth2Entities.GetContext())
			{
				// Refresh token
				refreshTokenDto = ctx.GetRefreshToken(refreshToken);

				if (refreshTokenDto != null)
				{
					// Validate client Id and client secret
					ClientDto dummyToGetClient;
					// The client id and secret are checked before the expiry, so a wrong client is
					// reported even for an expired or outdated refresh token.
					var result = CheckClientIdAndSecret(ctx, clientId, secret, refreshTokenDto.Client.Client1, out dummyToGetClient, throwOnError);
					if (result != BllErrorCode.NoError)
						return null;
				}
			}

			// The expiry is compared in UTC. Nothing is written here: the new access token and the
			// new refresh token exist only in the returned data until the caller stores them.
			if (refreshTokenDto == null || refreshTokenDto.ExpirationTimeUTC < DateTime.UtcNow)
			{
				// Error
				if (throwOnError)
					throw new BllException(BllErrorCode.RefreshTokenHasExpiredOrDoesNotExist);
				authenticatedUserData = null;
			}
			else
			{
				// Generate a new access token
				authenticatedUserData = new OAuth2AuthorizedUserData(clientId)
				{
					UserId = refreshTokenDto.UserId,
					AuthMode = (AuthMode)refreshTokenDto.AuthMode,
					AccessToken = CodesGenerator.GenerateAccessToken().ToSecureString(),
					Scope = refreshTokenDto.Scope,
					ExpiresIn = expiresIn,
					RefreshToken = CodesGenerator.GenerateRefreshToken().ToSecureString()
				};
			}

			return authenticatedUserData;
		}

		/// <summary>
		/// Authorize after login.
		/// </summary>
		/// <param name="authRequestData">Authorization request data.</param>
		/// <param name="accessTokenLifeTimeInSeconds">Access token life time in seconds.</param>
		/// <returns>Authorized user data.</returns>
		public OAuth2AuthorizedUserData AuthorizeAfterLogin(OAuth2AuthorizationRequestData authRequestData, int? accessTokenLifeTimeInSeconds = null, bool throwOnError = true)
		{
			// Get expires in
			var expiresIn = accessTokenLifeTimeInSeconds == null ? AccessTokenDefaultLifeTimeInSeconds : accessTokenLifeTimeInSeconds.Value;

			// Authorization code has been found
			var authorizedUserData = new OAuth2AuthorizedUserData(authRequestData.ClientId)
			{
				UserId = authRequestData.UserId,
				AuthMode = authRequestData.AuthMode,
				AccessToken = CodesGenerator.GenerateAccessToken().ToSecureString(),
				Scope = authRequestData.Scope,
				ExpiresIn = expiresIn,
				RefreshToken = CodesGenerator.GenerateRefreshToken().ToSecureString()
			};

			return authorizedUserData;
		}

		/// <summary>
		/// Store authorized user data.
		/// PS: ClientId must have been registered before.
		/// </summary>
		/// <param name="userData">Authorized user data.</param>
		public void StoreAuthorizedUserData(OAuth2AuthorizedUserData userData)
		{
			// The stored expiry is UTC now plus ExpiresIn. For example, 3599 gives now + 59 min 59
			// s.
			DateTime expirationDateTime = DateTime.UtcNow.AddSeconds(userData.ExpiresIn);
			using (var ctx = CnDOAuth2Entities.GetContext())
			{
				ctx.StoreAccessToken(userData.ClientId, userData.AccessToken, expirationDateTime, userData.UserId, (int)userData.AuthMode, userData.Scope, true, userData.Password);
				ctx.SaveChanges();
			}
		}

		/// <summary>
		/// Store authentication data for DVWeb.
		/// </summary>
		/// <param name="accessToken">Access token.</param>
		/// <param name="password">Password.</param>
		public void StoreAuthenticationDataForDVWeb(SecureString accessToken, SecureString password)
		{
			// Nothing is stored unless DvwebMode is set.
			if (DvwebMode)
			{
				string accessToken_str = accessToken.ToNonSecureString();
				try
				{
					var sechlpSXHelpers = new sechlpSXHelpers();
					var encryptDecryptPassword = new ZalviRo.Core.Security.Principal.EncryptDecryptPassword();

					// Quick clean for the format
					string key = Convert.ToBase64String(accessToken_str.ToSHA512Bytes());

					// Set the data
					sechlpSXHelpers.SetData(key, encryptDecryptPassword.Encrypt(password));
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					// Wipe sensible data
					accessToken_str.Wipe();
				}
			}
		}

		/// <summary>
		/// Find an authorized user data.
		/// </summary>
		/// <param name="accessToken">Access token.</param>
		/// <returns>Authorized user data or null if not found.</returns>
		public OAuth2AuthorizedUserData FindAuthorizedUserData(SecureString accessToken, bool throwOnError = true)
		{
			// A context is opened only on a cache miss or when the expiry is extended, so it may
			// still be null when the finally block runs.
			CnDOAuth2Entities ctx = null;
			try
			{
				OAuth2AuthorizedUserData authorizedUserData = null;
				DateTime now = DateTime.UtcNow;
				AccessTokenDto accessTokenDto;
				// Find the hash in the cache
				var accessTokenHash = accessToken.ToSHA512Bytes();
				// The cache is keyed by the SHA-512 hash of the token, never by the token itself.
				// On a hit the database is not read and ctx stays null unless an extension has to
				// be saved.
				var cacheValue = _accessTokensCache.Lookup(accessTokenHash);
				if (cacheValue != null)
				{
					accessTokenDto = cacheValue.AccessTokenDto;
				}
				else
				{
					// Load the access token
					ctx = CnDOAuth2Entities.GetContext();
					accessTokenDto = ctx.GetAccessToken(accessToken);
				}

				if (accessTokenDto == null || accessTokenDto.ExpirationTimeUTC < now)
				{
					// Timeouted
					if (throwOnError)
						throw new BllException(BllErrorCode.AccessTokenHasExpiredOrDoesNotExist);
					authorizedUserData = null;
				}
				else
				{
					// If the access token must be extended?
					if (AutoExtendAccessTokenLifeTimeInSeconds)
					{
						// At least 60 seconds lifetime must be left
						if (this.AccessTokenLifeTimeInSeconds - (accessTokenDto.ExpirationTimeUTC - now).TotalSeconds > this.AccessTokenLifeTimeInSeconds / 60)
						{
							// This runs only once the elapsed part of the lifetime exceeds
							// AccessTokenLifeTimeInSeconds / 60. That is a double division, so
							// with 3599 the threshold is about 59.98 s. A token with 3500 s left
							// has used 99 s, so it is pushed back to now + 3599 s. A token used
							// within its first minute keeps its expiry, which avoids a database
							// write on every call.
							accessTokenDto.ExpirationTimeUTC = now.AddSeconds(this.AccessTokenLifeTimeInSeconds);

							// Context required to store changes
							if (ctx == null)
								ctx = CnDOAuth2Entities.GetContext();

							// Update expiration time in database
							ctx.UpdateAccessTokenExpirationTimeByID(accessTokenDto.AccessToken_ID, accessTokenDto.ExpirationTimeUTC);

							// Save changes
							ctx.SaveChanges();
						}
					}

					// The returned data never holds the access token, only what it identifies.
					authorizedUserData = new OAuth2AuthorizedUserData
					{
						AccessToken = null, // No access by default
						ClientId = accessTokenDto.Client.Client1,
						ExpiresIn = (int)(accessTokenDto.ExpirationTimeUTC - now).TotalSeconds, // In seconds
						Scope = accessTokenDto.Scope,
						UserId = accessTokenDto.UserId,
						AuthMode = (AuthMode)accessTokenDto.AuthMode
					};
				}

				// Only tokens that are found and not expired reach the cache. The DTO stored here
				// carries any expiry extended above, so later cache hits see the new time.
				if (authorizedUserData != null)
				{
					// Store valid SHA512 hash of access token to be much faster for next calls
					_accessTokensCache.StoreAccessTokenHash(accessTokenHash, accessTokenDto);
				}

				return authorizedUserData;
			}
			finally
			{
				ctx.DisposeIfDisposable();
			}
		}

		/// <summary>
		/// Store refresh token.
		/// </summary>
		/// <param name="userData">User data.</param>
		/// <param name="refreshTokenLifeTimeInSeconds">Refresh token life time in seconds.</param>
		public void StoreRefreshToken(OAuth2AuthorizedUserData userData, int? refreshTokenLifeTimeInSeconds = null)
		{
			// Without an explicit value, refresh tokens expire after 60 × 60 × 24 × 30 = 2,592,000
			// s, which is 30 days.
			var refreshTokenLifeTimeInSeconds_ = refreshTokenLifeTimeInSeconds == null ? RefreshTokenDefaultLifeTimeInSeconds : refreshTokenLifeTimeInSeconds.Value;
			DateTime expirationDateTime = DateTime.UtcNow.AddSeconds(refreshTokenLifeTimeInSeconds_);
			using (var ctx = CnDOAuth2Entities.GetContext())
			{
				ctx.StoreRefreshToken(userData.ClientId, userData.RefreshToken, expirationDateTime, userData.UserId, (int)userData.AuthMode, userData.Scope, true, userData.Password);
				ctx.SaveChanges();
			}
		}

		/// <summary>
		/// Verify authorization.
		/// </summary>
		/// <param name="scheme">Authorization scheme.</param>
		/// <param name="parameter">Authorization parameter.</param>
		/// <returns>Access token.</returns>
		public OAuth2AuthorizedUserData VerifyAuthorization(string scheme, SecureString parameter, bool throwOnError = true)
		{
			// No authorization or not using Bearer scheme
			if (parameter == null || !"Bearer".Equals(scheme, StringComparison.OrdinalIgnoreCase))
				return null;

			// The scheme is compared case-insensitively. A missing parameter or a non-Bearer
			// scheme returns null without throwing, even when throwOnError is set.
			return FindAuthorizedUserData(parameter, throwOnError);
		}

		#endregion

		#region INTERNALS

		/// <summary>
		/// Throw or return the specified error code.
		/// </summary>
		/// <param name="errorCode">Error code.</param>
		/// <returns>Same error code.</returns>
		static BllErrorCode ThrowOrReturnErrorCode(BllErrorCode errorCode, bool throwOnError, string txt = null)
		{
			if (throwOnError)
			{
				// When txt is given, it becomes the exception message, for example the rejected
				// redirect URI or origin.
				if (txt != null)
					throw new BllException(txt, errorCode);
				throw new BllException(errorCode);
			}
			else
				return errorCode;
		}

		/// <summary>
		/// Check client id and secret.
		/// </summary>
		/// <param name="requestClientId">Client id.</param>
		/// <param name="requestSecret">Secret.</param>
		/// <param name="clientDto">Client DTO to possibly get the client.</param>
		/// <param name="throwOnError">True to throw an exception on error.</param>
		/// <returns>Error code.</returns>
		static BllErrorCode CheckClientIdAndSecret(CnDOAuth2Entities ctx, string clientId, SecureString secret, string requestClientId, out ClientDto clientDto, bool throwOnError = true)
		{
			// The out value stays null unless both the id and the secret match.
			clientDto = null;

			// Validate client Id
			if (clientId.CompareTo(requestClientId) != 0)
				return ThrowOrReturnErrorCode(BllErrorCode.InvalidClientId, throwOnError);

			var clientDtoFound = ctx.GetClient(clientId);

			// Validate secret
			if (secret.CompareTo(clientDtoFound.Secret) != 0)
				return ThrowOrReturnErrorCode(BllErrorCode.InvalidSecret, throwOnError);

			clientDto = clientDtoFound;

			return BllErrorCode.NoError;
		}

		#endregion
	}
}
