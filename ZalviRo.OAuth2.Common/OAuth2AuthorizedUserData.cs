using System;
using System.Security;
using AuthMode = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.AuthMode;

namespace ZalviRo.OAuth2.Common
{
	/// <summary>
	/// What an authorized user is given: the tokens, their scope and life time.
	/// </summary>
	public class OAuth2AuthorizedUserData
	{
		public OAuth2AuthorizedUserData()
		{
			CreationTimeUtc = DateTime.UtcNow;
			TokenType = "Bearer";
		}

		public OAuth2AuthorizedUserData(string clientId)
			: this()
		{
			ClientId = clientId;
		}

		public DateTime CreationTimeUtc { get; set; }
		public string UserId { get; set; }
		public SecureString Password { get; set; }
		public AuthMode AuthMode { get; set; }
		public string ClientId { get; set; }
		public string TokenType { get; set; }
		public SecureString AccessToken { get; set; }
		public SecureString RefreshToken { get; set; }
		public string Scope { get; set; }
		/// <summary>
		/// Life time of the access token, in seconds.
		/// </summary>
		public int ExpiresIn { get; set; }
		public string IdToken { get; set; }
	}
}
