using System.Web;
using System.Web.SessionState;
using ZalviRo.Core.Diagnostics;

namespace DVWEB
{
    /// <summary>
    /// Fake sessions cache.
    /// In fact, this class DOES NOT subscribe sessions.
    /// </summary>
    public class FakeSessionsCache : ISessionsCache
    {
        public void Set(string key, HttpSessionState session)
        {
        }

        /// <summary>
        /// Always false, so callers of this cache never treat a request as coming from a new
        /// session.
        /// </summary>
        public bool IsNewSession(HttpContext context)
        {
            return false;
        }

        public void Remove(string key)
        {
        }
    }
}
