/*
 * Json.NET target for one user object from the wp-json users route, including the size-keyed
 * avatar URLs and the _links block. The error fields come from WPJsonResult.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2.Users.Messages
{
    /// <summary>
    /// Message JSON is taken from https://site.example/wp-json/wp/v2/users/me
    /// </summary>
    public class UserResult : WPJsonResult, IResult
    {
        public int id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string description { get; set; }
        public string link { get; set; }
        public string slug { get; set; }

        public AvatarUrls avatar_urls { get; set; }

        /// <summary>
        /// The underscore is kept so the name equals the JSON "_links" key.
        /// </summary>
        public Links _links { get; set; }

        public class AvatarUrls
        {
            /// <summary>
            /// The keys "24", "48" and "96" need JsonProperty because a C# name cannot begin with a
            /// digit.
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

        /// <summary>
        /// Each relation is a list of objects that carry only an href.
        /// </summary>
        public class Links
        {
            public List<Self> self { get; set; }
            public List<Collection> collection { get; set; }
        }
    }
}
