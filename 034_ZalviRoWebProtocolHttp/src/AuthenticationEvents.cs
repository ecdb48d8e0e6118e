/*
 * Defines two ASP.NET health-monitoring audit events, one for a failed and one for a successful
 * authentication, each tied to its own custom event code. Callers build one with the sender and a
 * user name and call Raise() on it.
 */
using System.Web.Management;

namespace ZalviRo.Web.Protocol.Http
{
	// Recorded 13 Aug 2004 data to event viewer http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnbda/html/authaspdotnet.asp
	// System.Web.Management.WebAuthenticationSuccessAuditEvent +
	// System.Web.Management.WebAuthenticationFailureAuditEvent +
	// System.Web.Management.WebApplicationLifetimeEvent
	internal class CustomAuthenticationEventCodes
	{	
		/// <summary>
		/// ASP.NET requires custom event codes to be above WebEventCodes.WebExtendedBase (100000),
		/// so the two codes come out as 100001 for failure and 100002 for success.
		/// </summary>
		private const int offset = 100000;
		public const int AuthenticationFailure = offset+1;
		public const int AuthenticationSuccess = offset+2;
	}


	// Global authentication failure event class.
	public class AuthenticationFailureEvent : WebAuthenticationFailureAuditEvent
		{
			/// <summary>
			/// The message text and event code are fixed here, so every raised failure event
			/// carries code 100001.
			/// </summary>
			public AuthenticationFailureEvent( object sender, string username ) : 
				base( "Authentication failure", sender, 
					CustomAuthenticationEventCodes.AuthenticationFailure, username )
			{
			}
		}

	// Global authentication success event class.
	public class AuthenticationSuccessEvent : WebAuthenticationSuccessAuditEvent
		{
			public AuthenticationSuccessEvent( object sender, string username ):base( "Authentication success", sender, CustomAuthenticationEventCodes.AuthenticationSuccess, username )
			{	
			}
		}
}
