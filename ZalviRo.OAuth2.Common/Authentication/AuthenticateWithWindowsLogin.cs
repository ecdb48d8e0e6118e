using System;
using System.Security;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using AuthMode = ZalviRo.Secure.UserManagement.UserAndAuthenticationMode.AuthMode;

namespace ZalviRo.OAuth2.Common.Authentication
{
	/// <summary>
	/// Checks a user name ("domain\user" or "user") and password with a Windows network logon.
	/// Where the logon can't be made (no such user, wrong password, no Windows logon service), the
	/// user is refused.
	/// </summary>
	public class AuthenticateWithWindowsLogin : IAuthenticateWithLogin
	{
		public AuthMode AuthMode
		{
			get { return AuthMode.NT; }
		}

		public bool Authenticate(string user, SecureString password)
		{
			if (string.IsNullOrWhiteSpace(user) || password == null)
				return false;

			string domain = null;
			var parts = user.Split('\\');
			if (parts.Length == 2)
			{
				domain = parts[0];
				user = parts[1];
			}

			// A network logon checks the password (a "new credentials" logon would not)
			string clearText = password.ToNonSecureString();
			try
			{
				using (Helper.ImpersonateUser(user, domain, clearText, Helper.LOGON32_LOGON_NETWORK))
				{
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				clearText.Wipe();
			}
		}
	}
}
