/*
 * Exposes the token result with its concrete type. Calls made through the base type still get the
 * same object back as IResult.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class AccessTokenResponse : Response<AccessTokenResult>
    {
        public AccessTokenResult GetResult()
        {
            return result;
        }
    }
}
