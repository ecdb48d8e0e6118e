/*
 * Typed OAuthResponse carrying the MeResult of an /oauth/me call.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class MeResponse : OAuthResponse<MeResult>, IResponse
    {
    }
}
