using ZalviRo.Wordpress.Client.OAuth2Client;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using ZalviRo.Core.Web;
using ZalviRo.Core;
using Newtonsoft.Json;
using ZalviRo.Security.Cryptography.Strings;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo.Messages
{
    /// <summary>
    /// Plain response wrapping the user info result.
    /// </summary>
    public class MeResponse : Response<MeResult>
    {
    }
}
