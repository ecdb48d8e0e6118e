/*
 * A no-op ISessionsCache that stores and removes nothing and reports no request as a new session.
 */
using System.Web;

namespace DVWEB
{
	public class FakeSessionsCache : ISessionsCache
	{

		public void Set(string key, System.Web.SessionState.HttpSessionState session)
		{
		}

		public bool IsNewSession(HttpContext context)
		{
			return false;
		}

		public void Remove(string key)
		{
		}
	}
}
