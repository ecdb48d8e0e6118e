/*
 * Checks a user name and password by asking an IProvidePassword for the expected password and
 * comparing the two strings, optionally ignoring case.
 */
using System;

namespace ZalviRo.Web.Protocol.Http
{
	public class ValidateUsernamePasswordWithIProvidePassword : IValidateUsernamePassword
	{
		public bool IgnoreCase { get; set; }

		IProvidePassword iProvidePassword;
		public ValidateUsernamePasswordWithIProvidePassword( IProvidePassword iProvidePassword )
		{
			this.iProvidePassword = iProvidePassword;
		}

		public bool Validate( string username, string password )
		{
			// Any exception from the provider, such as ProvidePasswordNone's
			// NotImplementedException, passes to the caller.
			var providedPassword = iProvidePassword.GetPassword( username, 0, null /* extra */);

			bool valid;
			if( IgnoreCase )
			{
				// ToLower uses the current culture, so case-insensitive matching can depend on the
				// server's culture settings.
				valid = ( password.ToLower() == providedPassword.ToLower() );
			}
			else
			{
				valid = ( password == providedPassword );
			}
			// These assignments only change the local variables; the caller's strings are
			// unaffected.
			password = string.Empty;
			providedPassword = string.Empty;
			return valid;
		}
	}
}
