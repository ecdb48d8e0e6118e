/*
 * Lets a response expose and replace its wrapped result object.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
	public interface IResponse
	{
		IResult GetResult();
		void SetResult(IResult result);
	}
}
