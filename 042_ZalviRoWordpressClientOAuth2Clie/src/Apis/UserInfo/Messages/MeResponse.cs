/*
 * Envelope whose result property carries the MeResult read from the userinfo "me" reply.
 */
using ZalviRo.Wordpress.Client.OAuth2Client;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using ZalviRo.Core;
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo.Messages
{
    public class MeResponse : Response<MeResult>
    {
    }
}
