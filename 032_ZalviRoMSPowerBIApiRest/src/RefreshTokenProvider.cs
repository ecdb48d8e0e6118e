using System.Security;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
	using System.Dynamic;

	/// <summary>
	/// Specialized credentials provider based on refresh token.
	/// </summary>
	public class RefreshTokenProvider : CredentialsProvider, IRefreshTokenProvider
	{
		/// <summary>
		/// using Password to store RefreshToken. This is to have a better control
		///   when to dispose.
		/// </summary>
		public SecureString RefreshToken
		{
			// The refresh token lives in the inherited Password, so setting one replaces the
			// other, and Dispose wipes both.
			get { return Password; }
			set { Password = value; }
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public void SetRefreshToken(string pwd, bool wipePwd = true)
		{
			// Follows the same clearing and wiping rules as SetPassword.
			SetPassword(pwd, wipePwd);
		}
	}
}
