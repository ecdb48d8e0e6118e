/*
 * Exposes the error code and description carried by a result.
 */
namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
	public interface IResult
	{
		string error { get; }
		string error_description { get; }
	}
}
