/*
 * Builds a GET to the wp-json users route, appending the user id to the path and putting the
 * access token in the query string. Submit reads the reply as a UserResponse.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users.Messages;
using System.Collections.Specialized;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users
{
    public class UserRequest : ClientRequest
    {
        private const string MethodPath = "/wp-json/wp/v2/users/";
        
        /// <summary>
        /// This constructor is internal so derived requests such as MeRequest can add query
        /// parameters. For example, userId "me" gives /wp-json/wp/v2/users/me.
        /// </summary>
        internal UserRequest(OAuthClient client, string userId, NameValueCollection nvcQS) :
            base(client, MethodPath + userId, nvcQS,
                flags: ClientRequestFlags.PerformGET | ClientRequestFlags.PutAccessTokenInQueryString)
        {
        }

        public UserRequest(OAuthClient client, string userId) : 
            this(client, userId, new NameValueCollection())
        {
            
        }

        public UserResponse Submit()
        {
            return SubmitAndGetResponse<UserResponse, UserResult>();
        }
    }
}
