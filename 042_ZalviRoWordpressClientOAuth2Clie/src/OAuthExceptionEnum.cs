/*
 * Kinds of OAuth failure that can be attached to an OAuthException.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client
{
	public enum OAuthExceptionEnum
	{
		Zero,
		Generic,
		NoRefreshToken,
		RefreshTokenExpiredOrInvalid,
	}
}
