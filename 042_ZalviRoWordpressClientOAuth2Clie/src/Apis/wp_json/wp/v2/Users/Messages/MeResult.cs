/*
 * Body of the enveloped users/me reply. It has the same user fields as UserResult and reuses
 * UserResult's nested AvatarUrls and Links types, so both shapes bind alike.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users.Messages
{
    public class MeResult : WPJsonResult
    {
        public int id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string description { get; set; }
        public string link { get; set; }
        public string slug { get; set; }

        public UserResult.AvatarUrls avatar_urls { get; set; }
        public UserResult.Links _links { get; set; }
    }
}
