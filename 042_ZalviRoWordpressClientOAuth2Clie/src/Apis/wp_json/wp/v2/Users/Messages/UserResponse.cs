/*
 * Envelope whose result property holds the UserResult of one user lookup.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users.Messages
{
    public class UserResponse : Response<UserResult>
    {
    }
}
