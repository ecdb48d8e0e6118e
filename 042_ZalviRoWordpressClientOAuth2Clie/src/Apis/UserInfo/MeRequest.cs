/*
 * Sends the userinfo "me" request to one of two endpoint paths, with an empty query string, and
 * reads the reply as a MeResponse.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo.Messages;
using System.Collections.Specialized;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo
{
    public class MeRequest : ClientRequest
    {
        private const string MethodPath = "/wp-content/zalviro/o/oauth2/userinfo/me.php";
        private const string MethodPathWpJson = "/wp-content/zalviro/o/oauth2/userinfo/me-wp-json.php";

        /// <summary>
        /// Passing true for useWpJson selects me-wp-json.php, while the default false keeps me.php.
        /// Both replies are read into the same MeResponse shape.
        /// </summary>
        public MeRequest(OAuthClient client, bool useWpJson = false) :
            base(client, useWpJson ? MethodPathWpJson : MethodPath,
                nvcQS: new NameValueCollection(),
                flags: ClientRequestFlags.Zero)
        {
        }

        public MeResponse Submit()
        {
            return SubmitAndGetResponse<MeResponse>();
        }
    }
}
