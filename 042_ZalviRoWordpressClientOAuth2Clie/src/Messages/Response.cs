/*
 * Generic response holding a typed result. GetResult exposes it as IResult, SetResult stores an
 * IResult cast with "as" (a mismatched type becomes null), and BuildResponse forwards to
 * ResponseBase.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class Response<TResult> : ResponseBase, IResponse where TResult : Result, IResult
    {
        public TResult result { get; set; }

        public override IResult GetResult()
        {
            return result;
        }

        public void SetResult(IResult result)
        {
            this.result = result as TResult;
        }

        public static T BuildResponse<T>(TResult result) where T : ResponseBase, IResponse, new()
        {
            return ResponseBase.BuildResponse<T, TResult>(result);
        }
    }
}
