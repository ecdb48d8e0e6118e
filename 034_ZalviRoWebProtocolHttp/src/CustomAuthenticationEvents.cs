/*
 * Defines the audit web events the module raises after a successful or failed credential check,
 * each with its own event code built on a fixed offset.
 */
using System.Security.Principal ;
using System.Web ;
using System.Web.Management ;
using System.Web.Security ;

namespace ZalviRo.Web.Protocol.Http
{
	internal class CustomAuthenticationEventCodes
	{
		/// <summary>
		/// Yields code 100001 for failure and 100002 for success.
		/// </summary>
		private const int offset = 100000; 

		public const int AuthenticationFailure	= offset + 1 ;
		public const int AuthenticationSuccess	= offset + 2 ;

		public CustomAuthenticationEventCodes()
		{
		}
	}


	/// <summary>
	/// Hands message, source, code and user name to the ASP.NET audit base class; calling Raise
	/// sends it through health monitoring.
	/// </summary>
	public class AuthenticationFailureEvent : WebAuthenticationFailureAuditEvent
	{
		public AuthenticationFailureEvent(object sender, string username) :
			base(
					"Authentication failure",
					sender, 
					CustomAuthenticationEventCodes.AuthenticationFailure, 
					username
				)
		{
		}
	}

	public class AuthenticationSuccessEvent : WebAuthenticationSuccessAuditEvent
	{
		public AuthenticationSuccessEvent(object sender, string username) :
			base(
					"Authentication success",
					sender, 
				    CustomAuthenticationEventCodes.AuthenticationSuccess, 
					username
				)
		{
		}
	}
}
