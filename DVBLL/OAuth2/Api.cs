using Newtonsoft.Json;

namespace DVBLL.OAuth2.Api
{
    /// <summary>An answer of the identity provider's endpoints (JSON).</summary>
    public abstract class ResponseBase
    {
        public static T FromJson<T>(string response)
        {
            return JsonConvert.DeserializeObject<T>(response);
        }
    }

    /// <summary>The token endpoint's answer to an authorization code (RFC 6749 5.1, OpenID Connect 3.1.3.3).</summary>
    public class AuthorizedResponse : ResponseBase
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
        public string id_token { get; set; }
    }
}
