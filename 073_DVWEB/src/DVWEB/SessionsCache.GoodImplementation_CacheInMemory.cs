/*
 * An in-memory ISessionsCache keyed by session id. IsNewSession takes the id from the
 * ASP.NET_SessionId cookie. It treats an unknown id as new, and otherwise asks DWState about the
 * stored session.
 */
using System.Web;
using ZalviRo.Core.Collections.Generic;

namespace DVWEB
{
	public class SessionsCache : SynchronizedCache<string, SessionsCacheValue>, ISessionsCache
	{
		public SessionsCache() : base(null) { }

		private System.Web.SessionState.HttpSessionState FindKnownSession(string sessionId)
		{
			SessionsCacheValue sessionCacheValue = Lookup(sessionId);

			if (null == sessionCacheValue)
				return null;

			return sessionCacheValue.Session;
		}

		public void Set(string key, System.Web.SessionState.HttpSessionState session)
		{
			// Replaces any entry under the same key, which also restarts a timed expiry.
			this[key] = new SessionsCacheValue(session);
		}

		public bool IsNewSession(HttpContext context)
		{
			string key;

			HttpCookie cookie = context.Request.Cookies["ASP.NET_SessionId"];

			if (cookie != null)
			{
				key = cookie.Value;
			}
			else
			{
				// Without a session cookie, lookup falls back to the empty key.
				key = "";
			}

			System.Web.SessionState.HttpSessionState session = FindKnownSession(key);

			if (null == session)
			{
				return true;
			}

			return DWState.GetMyIsNewSession(session);
		}
	}
}
