/*
 * User record returned by /oauth/me. The constructor passes the owning response to OAuthResult,
 * which keeps it and stamps TimeUTC at construction.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class MeResult : OAuthResult, IResult
    {
        public MeResult(IResponse response) : base(response)
        {
        }

        public string ID { get; set; }
        public string user_login { get; set; }
        public string user_nicename { get; set; }
        public string user_email { get; set; }
        public string user_registered { get; set; }
        public string user_status { get; set; }
        public string display_name { get; set; }

        public string email { get; set; }
    }
}
