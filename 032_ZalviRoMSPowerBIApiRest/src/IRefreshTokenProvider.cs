using System.Security;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
	/// <summary>
	/// <para>Provide credentials to get authorization from id tokens</para>
	/// <para>The refresh token is stored in Password property. This design makes
	///   it easy to recycle pooled provider (since Password is already a SecureString,
	///   and no specialized Dispose() mechanism needed.</para>
	/// </summary>
	public interface IRefreshTokenProvider : ICredentialsProvider
	{
		/// <summary>
		/// This is an alias to the Password property.
		/// </summary>
		SecureString RefreshToken { get; set; }
		/// <summary>
		/// This is an alias to the SetPassword() method.
		/// </summary>
		void SetRefreshToken(string pwd, bool wipePwd = true);
	}
}
