/*
 * Response holding an OAuthResult-based result. SetResult casts with "as", so an IResult of any
 * other type leaves result null instead of throwing.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class OAuthResponse<TOAuthResult> : ResponseBase, IResponse where TOAuthResult : OAuthResult, IResult
    {
        public TOAuthResult result { get; set; }

        public override IResult GetResult()
        {
            return result;
        }

        public void SetResult(IResult result)
        {
            this.result = result as TOAuthResult;
        }
    }
}
