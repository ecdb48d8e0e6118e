/*
 * Reasons reported when a stored token is cleared or saved, plus handler delegates for token
 * cleared, loaded and saved events.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
	public enum TokenClearedReason
	{
		Generic,
		ScopeMismatch,
	}

	public enum TokenSavedReason
	{
		Generic,
		NewWithAuthCode,
		Refreshed,
		ManuallyExpired,
	}
	public delegate void TokenClearedHandler(object sender, TokenClearedArgs e);
	public delegate void TokenLoadedHandler(object sender, TokenLoadedArgs e);
	public delegate void TokenSavedHandler(object sender, TokenSavedArgs e);


}
