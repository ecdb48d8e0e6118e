/*
 * Bit flags, each a distinct power of two so they combine with OR, tune how a client request is
 * sent; the delegates declare token and request event handlers.
 */
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client
{
	public enum ClientRequestFlags
	{
		Zero = 0,
		DontSendAccessToken = 1 << 0,
		PutAccessTokenInPostData = 1 << 1,
		PutAccessTokenInQueryString = 1 << 2,
		NoAutoRedirect = 1 << 3,
		PerformGET = 1 << 4
	}

	public delegate void TokenObtainedHandler(object sender, TokenObtainedArgs e);
	public delegate void TokenRefreshedHandler(object sender, TokenrefreshedArgs e);
	public delegate void PreRequestExecutionHandler(object sender, RequestExecutionArgs e);
}
