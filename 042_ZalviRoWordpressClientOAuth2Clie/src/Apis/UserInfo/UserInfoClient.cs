/*
 * Keeps the OAuthClient and issues a new MeRequest for each Me call, passing useWpJson through to
 * choose which userinfo endpoint answers.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo.Messages;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo
{
    public class UserInfoClient
    {
        OAuthClient _oauthClient;
        
        public UserInfoClient(OAuthClient oauthClient)
        {
            _oauthClient = oauthClient;
        }

        public MeResponse Me(bool useWpJson = false)
        {
            MeRequest request = new MeRequest(_oauthClient, useWpJson);
            return request.Submit();
        }
    }
}
