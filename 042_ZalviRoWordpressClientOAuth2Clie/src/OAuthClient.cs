using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using ZalviRo.Wordpress.Client.OAuth2Client.Tokens;

namespace ZalviRo.Wordpress.Client.OAuth2Client
{
	/// <summary>
	/// Client of the site's OAuth2 server (/oauth/authorize, /oauth/token, /oauth/me): it builds the
	/// sign-in address, trades an authorization code or a refresh token for a token, and hands the
	/// current token to the requests. The default constructor reads the site from the appSettings
	/// WordpressOAuth2Host, WordpressOAuth2Scheme, WordpressOAuth2Port, WordpressOAuth2ClientId and
	/// WordpressOAuth2ClientSecret.
	/// </summary>
	public class OAuthClient
	{
		public const string AuthorizePath = "/oauth/authorize";
		public const string TokenPath = "/oauth/token";

		public event TokenObtainedHandler OnTokenObtained;
		public event TokenRefreshedHandler OnTokenRefreshed;
		public event PreRequestExecutionHandler OnPreRequestExecution;

		public OAuthClient()
			: this(ConfigurationManager.AppSettings["WordpressOAuth2Host"] ?? "localhost",
				ConfigurationManager.AppSettings["WordpressOAuth2ClientId"] ?? "YOUR_CLIENT_ID",
				ConfigurationManager.AppSettings["WordpressOAuth2ClientSecret"] ?? "YOUR_CLIENT_SECRET",
				ConfigurationManager.AppSettings["WordpressOAuth2Scheme"] ?? "https",
				int.Parse(ConfigurationManager.AppSettings["WordpressOAuth2Port"] ?? "0"))
		{
		}

		/// <summary>
		/// Port 0 keeps the scheme's default port.
		/// </summary>
		public OAuthClient(string host, string clientId, string clientSecret, string scheme = "https", int port = 0)
		{
			var builder = new UriBuilder(scheme, host);
			if (port != 0)
				builder.Port = port;
			RootUri = builder.Uri;
			ClientId = clientId;
			ClientSecret = clientSecret;
		}

		public Uri RootUri { get; private set; }
		public string ClientId { get; private set; }
		public string ClientSecret { get; private set; }
		public IAccessTokenProvider AccessTokenProvider { get; set; }

		/// <summary>
		/// The token to send: the provider's current one, got or refreshed when needed.
		/// </summary>
		public IToken CurrentAccessToken => AccessTokenProvider?.GetToken(this);

		public Uri BuildUri(string path) => new Uri(RootUri, path);

		public string BuildAuthorizeUrl(string scope, string redirectUri, string state, bool forceLogin = false)
		{
			return BuildUri(AuthorizePath) + "?response_type=code&client_id=" + Uri.EscapeDataString(ClientId) +
				"&redirect_uri=" + Uri.EscapeDataString(redirectUri) + "&scope=" + Uri.EscapeDataString(scope ?? string.Empty) +
				"&state=" + Uri.EscapeDataString(state ?? string.Empty) + (forceLogin ? "&prompt=login" : string.Empty);
		}

		public MeResponse Me()
		{
			return new MeRequest(this).Submit();
		}

		/// <summary>
		/// Trades an authorization code for a token.
		/// </summary>
		public Token GetToken(string authorizationCode, string redirectUri)
		{
			var token = RequestToken(new Dictionary<string, string>
			{
				{ "grant_type", "authorization_code" },
				{ "code", authorizationCode },
				{ "redirect_uri", redirectUri ?? string.Empty },
			}, OAuthExceptionEnum.Generic);
			OnTokenObtained?.Invoke(this, new TokenObtainedArgs { Token = token });
			return token;
		}

		/// <summary>
		/// Trades the refresh token of the token given for a new token; a refused refresh throws
		/// RefreshTokenExpiredOrInvalid.
		/// </summary>
		public Token RefreshToken(IToken token)
		{
			if (string.IsNullOrEmpty(token?.refresh_token))
				throw new OAuthException("No refresh token.", OAuthExceptionEnum.NoRefreshToken);
			var newToken = RequestToken(new Dictionary<string, string>
			{
				{ "grant_type", "refresh_token" },
				{ "refresh_token", token.refresh_token },
			}, OAuthExceptionEnum.RefreshTokenExpiredOrInvalid);
			if (newToken.refresh_token == null)
				newToken.refresh_token = token.refresh_token;
			OnTokenRefreshed?.Invoke(this, new TokenrefreshedArgs { OldToken = token, Token = newToken });
			return newToken;
		}

		internal void PreRequestExecution(ClientRequest request, Uri uri)
		{
			OnPreRequestExecution?.Invoke(this, new RequestExecutionArgs { Request = request, Uri = uri });
		}

		private Token RequestToken(Dictionary<string, string> form, OAuthExceptionEnum failure)
		{
			form["client_id"] = ClientId;
			form["client_secret"] = ClientSecret;
			using (var http = new HttpClient())
			{
				var response = http.PostAsync(BuildUri(TokenPath), new FormUrlEncodedContent(form)).Result;
				var body = response.Content.ReadAsStringAsync().Result;
				AccessTokenResult result;
				try
				{
					result = ResponseBase.FromJson<AccessTokenResult>(body) ?? new AccessTokenResult();
				}
				catch (global::Newtonsoft.Json.JsonException)
				{
					result = new AccessTokenResult { error = "invalid_response", error_description = body };
				}
				if (!response.IsSuccessStatusCode || result.error != null || result.access_token == null)
				{
					throw new OAuthException("The token request was refused.", failure)
					{
						Code = (int)response.StatusCode,
						Error = result.error ?? response.StatusCode.ToString(),
						ErrorDescription = result.error_description,
					};
				}
				return Token.FromAccessTokenResult(result);
			}
		}
	}
}
