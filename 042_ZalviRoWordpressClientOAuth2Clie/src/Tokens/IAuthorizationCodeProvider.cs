/*
 * Contract for obtaining an authorization code for a scope, with forced-login and redirect URI
 * settings.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
	public interface IAuthorizationCodeProvider
	{
		bool AlwaysForceLogin { get; set; }
		string RedirectUri { get; set; }
		string GetCode(OAuthClient oauthClient, string scope, bool forceLogin = false);
		string GetCode(OAuthClient oauthClient, string scope, string wpLoginPage);
	}
}
