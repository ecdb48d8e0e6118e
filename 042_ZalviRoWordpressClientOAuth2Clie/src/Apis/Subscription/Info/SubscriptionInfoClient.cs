/*
 * Entry point for subscription lookups: it keeps the OAuthClient and turns each GetOne call into a
 * fresh GetOneRequest that is submitted synchronously.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info.Messages;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info
{
    public class SubscriptionInfoClient
    {
        OAuthClient _oauthClient;
        
        public SubscriptionInfoClient(OAuthClient oauthClient)
        {
            _oauthClient = oauthClient;
        }

        public GetOneResponse GetOne(long subscriptionId)
        {
            // The numeric id is sent as its decimal string.
            GetOneRequest request = new GetOneRequest(_oauthClient, subscriptionId.ToString());
            return request.Submit();
        }
    }
}
