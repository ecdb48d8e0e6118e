/*
 * Builds the request that fetches one subscription: the id goes into the query string under "id",
 * and Submit sends it through ClientRequest and reads the reply as a GetOneResponse.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info.Messages;
using System.Collections.Specialized;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info
{
    public class GetOneRequest : ClientRequest
    {
        private const string MethodPath = "/wp-content/zalviro/o/oauth2/subscription/getone.php";

        /// <summary>
        /// ClientRequestFlags.Zero sets neither PerformGET nor PutAccessTokenInQueryString, both of
        /// which UserRequest sets.
        /// </summary>
        public GetOneRequest(OAuthClient client, string subscriptionId) :
            base(client, MethodPath,
                nvcQS: new NameValueCollection()
                {
                    { "id", subscriptionId }
                },
                flags: ClientRequestFlags.Zero)
        {
        }

        public GetOneResponse Submit()
        {
            return SubmitAndGetResponse<GetOneResponse>();
        }
    }
}
