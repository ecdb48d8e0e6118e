/*
 * Works like Response<TResult> except that the result lives in a property named body, matching the
 * body field of enveloped wp-json replies. SetResult's "as" cast turns a mismatched type into
 * null.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class ResponseBody<TResult> : ResponseBase, IResponse where TResult : Result, IResult
    {
        public TResult body { get; set; }

        public override IResult GetResult()
        {
            return body;
        }

        public void SetResult(IResult result)
        {
            body = result as TResult;
        }

        public static T BuildResponse<T>(TResult result) where T : ResponseBase, IResponse, new()
        {
            return ResponseBase.BuildResponse<T, TResult>(result);
        }
    }
}
