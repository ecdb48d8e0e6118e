using System;
using System.Security;
using AuthMode = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.AuthMode;

namespace ZalviRo.OAuth2.Common
{
	/// <summary>
	/// An authorization request once verified, with the user who logged in for it; kept by the
	/// login-UUID and authorization-code caches until the token is issued.
	/// </summary>
	public class OAuth2AuthorizationRequestData
	{
		/// <summary>
		/// Redirect URI of the "out of band" flow: the code is shown to the user, not sent back.
		/// </summary>
		public const string OutOfBandRedirectUri = "urn:ietf:wg:oauth:2.0:oob";

		public string UserId { get; set; }
		public AuthMode AuthMode { get; set; }
		public SecureString Password { get; set; }
		public string ClientId { get; set; }
		public SecureString ClientSecret { get; set; }

		public string AccessType { get; set; }
		public string RedirectUri { get; set; }
		public string Scope { get; set; }
		public string ResponseType { get; set; }
		public string Prompt { get; set; }
		public string ApprovalPrompt { get; set; }
		public string State { get; set; }
		public string Hint { get; set; }
		public string MinAlv { get; set; }
		public string CodeChallenge { get; set; }
		public string CodeChallengeMethod { get; set; }

		public bool IsOutOfBandRedirectUri()
		{
			return RedirectUri != null && RedirectUri.StartsWith(OutOfBandRedirectUri, StringComparison.OrdinalIgnoreCase);
		}
	}
}
