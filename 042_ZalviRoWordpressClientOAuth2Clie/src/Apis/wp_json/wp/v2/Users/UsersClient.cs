/*
 * Entry point for the wp-json users route. Each call builds a fresh request on the shared
 * OAuthClient, copies the caller's DisableThrowOnError onto it before Submit, then submits
 * synchronously.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users.Messages;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users
{
    public class UsersClient
    {
        OAuthClient _oauthClient;
        
        public UsersClient(OAuthClient oauthClient)
        {
            _oauthClient = oauthClient;
        }

        public MeResponse Me(bool disableThrowOnError = false)
        {
            var request = new MeRequest(_oauthClient) { DisableThrowOnError = disableThrowOnError };
            return request.Submit();
        }

        /// <summary>
        /// userId is appended to the path exactly as given.
        /// </summary>
        public UserResponse User(string userId, bool disableThrowOnError = false)
        {
            var request = new UserRequest(_oauthClient, userId) { DisableThrowOnError = disableThrowOnError };
            return request.Submit();
        }
    }
}
