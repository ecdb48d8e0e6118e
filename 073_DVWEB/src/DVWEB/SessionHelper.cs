using System.Web;
using System.Web.SessionState;
using System.Reflection;

namespace DVWEB
{
    public class SessionHelper
    {
        /// <summary>
        /// Determines whether the specified session is abandoned.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>
        ///   <c>true</c> if the specified session is abandoned; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAbandoned(HttpSessionState session)
        {
            // Reads a non-public property through reflection; if it is absent, GetProperty returns
            // null and the GetValue call throws.
            HttpSessionStateContainer container = (HttpSessionStateContainer)session.GetType().
                GetProperty("Container", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(session, null);

            return container.IsAbandoned;
        }
    }
}
