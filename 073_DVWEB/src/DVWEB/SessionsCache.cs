/*
 * Keeps known HTTP sessions, keyed by session id, in a synchronized cache and uses them to tell
 * whether a request belongs to a new session. Set stores or replaces a wrapped session.
 * IsNewSession reads the ASP.NET_SessionId cookie and, for a known session, asks
 * DWState.GetMyIsNewSession.
 */
using System.Linq;
using System.Web;
using System.Web.SessionState;
using ZalviRo.Core.Diagnostics;
using ZalviRo.Core.Collections.Generic.Trees;
using ZalviRo.Core.Collections.Generic;

namespace DVWEB
{
    /// <summary>
    /// Stores information about a given HTTP session.
    /// </summary>
    public class SessionsCache : SynchronizedCache<string, SessionsCacheValue>, ISessionsCache
    {
        public SessionsCache() : base(null)
        {
        }

        private HttpSessionState FindKnownSession(string sessionId)
        {
            SessionsCacheValue value = this.Lookup(sessionId);

            if (value == null)
            {
                return null;
            }
            else
            {
                return value.Session;
            }
        }

        public void Set(string key, HttpSessionState session)
        {
            // Replaces any existing entry for the key; each new SessionsCacheValue starts its own
            // expiration when it is created.
            this[key] = new SessionsCacheValue(session);
        }

        public bool IsNewSession(HttpContext context)
        {
            string sessionId;

            HttpCookie cookie = context.Request.Cookies["ASP.NET_SessionId"];
            if (cookie != null) sessionId = cookie.Value;
            else sessionId = "";

            // A missing cookie gives the id "". An id with no cached entry counts as a new session
            // without consulting DWState.
            HttpSessionState session = FindKnownSession(sessionId);
            if (session == null)
            {
                return true;
            }
            else
            {
                return DWState.GetMyIsNewSession(session);
            }
        }
    }
}
