/*
 * Typed envelope whose result property carries the GetOneResult of a subscription lookup.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info.Messages
{
    public class GetOneResponse : Response<GetOneResult>
    {
    }
}
