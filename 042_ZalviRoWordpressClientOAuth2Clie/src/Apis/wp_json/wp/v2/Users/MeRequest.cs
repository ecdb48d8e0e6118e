/*
 * Asks the wp-json users route for "me" and adds an empty _envelope parameter, which makes the
 * server wrap status, headers and body into one JSON object. For that reason Submit reads the
 * wrapped body.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users.Messages;
using System.Collections.Specialized;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users
{
    public class MeRequest : UserRequest
    {
        public MeRequest(OAuthClient client) :
            base(client, "me", new NameValueCollection()
            {
                { "_envelope", "" }
            })
        {
        }

        public MeResponse Submit()
        {
            return SubmitAndGetResponseBody<MeResponse, MeResult>();
        }
    }
}
