/*
 * Returns IsAbandoned from the session's non-public Container property, read via reflection. If
 * that property is not found, GetProperty returns null and the call throws.
 */
using System.Reflection;

namespace DVWEB
{
	public class SessionHelper
	{
		public static bool IsAbandoned(System.Web.SessionState.HttpSessionState session)
		{
			System.Web.SessionState.HttpSessionStateContainer sessionContainer = (System.Web.SessionState.HttpSessionStateContainer)session.GetType().GetProperty("Container", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(session, null);
			
			bool valor = sessionContainer.IsAbandoned;

			return valor;
		}
	}
}
