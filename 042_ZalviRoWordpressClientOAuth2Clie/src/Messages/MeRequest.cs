/*
 * Calls /oauth/me with the access token in the query string, then wraps the MeResult it gets back
 * in a new MeResponse.
 */
using System.Collections.Specialized;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class MeRequest : ClientRequest
    {
        private const string MethodPath = "/oauth/me";

        public MeRequest(OAuthClient client) :
            base(client, MethodPath, new NameValueCollection(),
                flags: ClientRequestFlags.PutAccessTokenInQueryString)
        {
        }

        public MeResponse Submit()
        {
            var result = SubmitAndGetResult2<MeResult>();
            return new MeResponse { result = result };
        }
    }
}
