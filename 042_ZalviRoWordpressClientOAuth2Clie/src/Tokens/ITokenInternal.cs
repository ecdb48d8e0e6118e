/*
 * Internal token view that makes the expiry duration writable.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
	interface ITokenInternal : IToken
	{
		new int expires_in { get; set; }
	}
}
