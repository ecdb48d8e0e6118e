using System;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
	public interface IToken : IEquatable<IToken>
	{
		DateTime TimeUTC { get; }

		string access_token { get; }
		int expires_in { get; }
		string token_type { get; }
		string scope { get; }
		string refresh_token { get; }


		/// <summary>
		/// A token counts as expired within the given seconds of expiry; the default is 300.
		/// </summary>
		bool HasExpired(int assumeExpiredInSeconds = 5 * 60);// assume expired if we have less than 5 minutes to expiry

		string ToEncryptedJson();
		string ToJson();
	}
}
