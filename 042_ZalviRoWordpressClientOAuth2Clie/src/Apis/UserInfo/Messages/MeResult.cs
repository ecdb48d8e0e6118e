/*
 * Json.NET target for the userinfo "me" reply: the user fields plus email, the avatar URL map and
 * the _links block. Each nested class mirrors one JSON object.
 */
using Newtonsoft.Json;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using System.Collections.Generic;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo.Messages
{
    public class MeResult : Result, IResult
    {
        public string email { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string description { get; set; }
        public string link { get; set; }
        public string slug { get; set; }

        public AvatarUrls avatar_urls { get; set; }

        /// <summary>
        /// The leading underscore makes the name match the JSON "_links" key.
        /// </summary>
        public Links _links { get; set; }

        public class AvatarUrls
        {
            /// <summary>
            /// The avatar keys are the sizes "24", "48" and "96". JsonProperty is needed because a
            /// C# name cannot start with a digit.
            /// </summary>
            [JsonProperty("24")]
            public string _24 { get; set; }
            [JsonProperty("48")]
            public string _48 { get; set; }
            [JsonProperty("96")]
            public string _96 { get; set; }
        }

        public class Self
        {
            public string href { get; set; }
        }

        public class Collection
        {
            public string href { get; set; }
        }

        public class Links
        {
            public List<Self> self { get; set; }
            public List<Collection> collection { get; set; }
        }
    }
}
