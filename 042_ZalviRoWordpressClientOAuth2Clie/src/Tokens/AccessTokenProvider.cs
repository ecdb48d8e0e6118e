using System;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
	/// <summary>
	/// Keeps the current token for one scope: loads it from the store, refreshes it when it has
	/// expired, and otherwise asks the authorization code provider for a code and trades it for a
	/// new token. Each new or refreshed token is saved unless DisableAutoSave is set.
	/// </summary>
	public class AccessTokenProvider : IAccessTokenProvider
	{
		private IToken _currentToken;

		public AccessTokenProvider(string scope, IAuthorizationCodeProvider authCodeProvider, IPersistToken persistToken)
		{
			Scope = scope;
			AuthCodeProvider = authCodeProvider;
			PersistToken = persistToken;
		}

		public string Scope { get; private set; }
		public IAuthorizationCodeProvider AuthCodeProvider { get; set; }
		public IPersistToken PersistToken { get; set; }
		public bool DisableAutoSave { get; set; }

		public IToken GetCurrentToken()
		{
			if (_currentToken == null && PersistToken != null)
				_currentToken = PersistToken.Load();
			return _currentToken;
		}

		public void SetCurrentToken(IToken token)
		{
			_currentToken = token;
		}

		public void ClearCurrentToken(TokenClearedReason tokenClearedReason = TokenClearedReason.Generic)
		{
			_currentToken = null;
		}

		public void ExpireCurrentToken()
		{
			if (GetCurrentToken() is ITokenInternal token)
			{
				token.expires_in = 0;
				Save(token, TokenSavedReason.ManuallyExpired);
			}
		}

		/// <summary>
		/// A token held for another scope is dropped; an expired one is refreshed, and when it has
		/// no refresh token or the refresh is refused, a new one is asked for.
		/// </summary>
		public IToken GetToken(OAuthClient oauthClient)
		{
			var token = GetCurrentToken();
			if (token != null && token.scope != null && Scope != null && token.scope != Scope)
			{
				ClearCurrentToken(TokenClearedReason.ScopeMismatch);
				PersistToken?.Clear(TokenClearedReason.ScopeMismatch);
				token = null;
			}
			if (token != null && !token.HasExpired())
				return token;
			if (token != null && !string.IsNullOrEmpty(token.refresh_token))
			{
				try
				{
					return RefreshNow(oauthClient);
				}
				catch (OAuthException ex) when (ex.Type == OAuthExceptionEnum.RefreshTokenExpiredOrInvalid)
				{
				}
			}
			if (AuthCodeProvider == null)
				throw new OAuthException("No token, and no way to sign in.", OAuthExceptionEnum.NoRefreshToken);
			var code = AuthCodeProvider.GetCode(oauthClient, Scope, AuthCodeProvider.AlwaysForceLogin);
			return GetToken(code, oauthClient);
		}

		public IToken GetToken(string authorizationCode, OAuthClient oauthClient)
		{
			var token = oauthClient.GetToken(authorizationCode, AuthCodeProvider?.RedirectUri);
			_currentToken = token;
			Save(token, TokenSavedReason.NewWithAuthCode);
			return token;
		}

		public IToken RefreshNow(OAuthClient oauthClient)
		{
			var token = oauthClient.RefreshToken(GetCurrentToken());
			_currentToken = token;
			Save(token, TokenSavedReason.Refreshed);
			return token;
		}

		public void Dispose()
		{
			(_currentToken as IDisposable)?.Dispose();
			_currentToken = null;
		}

		private void Save(IToken token, TokenSavedReason reason)
		{
			if (!DisableAutoSave)
				PersistToken?.Save(token, reason);
		}
	}
}
