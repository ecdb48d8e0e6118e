/*
 * Enveloped users/me reply whose reported code treats an envelope status of 302 as success.
 */
using ZalviRo.Wordpress.Client.OAuth2Client;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using ZalviRo.Core;
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users.Messages
{
    public class MeResponse : WPJsonResponseBody<MeResult>
    {
        /// <summary>
        /// A status of 302 becomes 200. Any other status, such as 401, passes through unchanged
        /// from WPJsonResponseBody.
        /// </summary>
        protected override int GetCode()
        {
            if (302 == status)
                return 200;
            else
                return base.GetCode();
        }
    }
}
