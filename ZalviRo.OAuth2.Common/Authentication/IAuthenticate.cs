using System.Security;
using AuthMode = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.AuthMode;

namespace ZalviRo.OAuth2.Common.Authentication
{
	/// <summary>
	/// A way of authenticating the users of the authorization server.
	/// </summary>
	public interface IAuthenticate
	{
		AuthMode AuthMode { get; }
	}

	/// <summary>
	/// Authentication by user name and password.
	/// </summary>
	public interface IAuthenticateWithLogin : IAuthenticate
	{
		bool Authenticate(string user, SecureString password);
	}
}
