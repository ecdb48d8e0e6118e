/*
 * Contract for obtaining, caching, refreshing, expiring and clearing an access token for an
 * OAuthClient, backed by an authorization code provider and a token store; it is disposable.
 */
using System;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
	public interface IAccessTokenProvider : IDisposable
	{
		IToken GetToken(string authorizationCode, OAuthClient oauthClient);
		IToken GetCurrentToken();
		void SetCurrentToken(IToken token);
		void ClearCurrentToken(TokenClearedReason tokenClearedReason = TokenClearedReason.Generic);
		void ExpireCurrentToken();
		IToken GetToken(OAuthClient oauthClient);
		IToken RefreshNow(OAuthClient oauthClient);
		IAuthorizationCodeProvider AuthCodeProvider { get; set; }
		IPersistToken PersistToken { get; set; }
		bool DisableAutoSave { get; set; }
	}
}
