using System.Linq;
using System.Web.SessionState;

namespace DVBLL.OAuth2
{
    /// <summary>The tokens of an OAuth2 sign-in, kept in the session under keys with one prefix.</summary>
    public static class OAuth2SessionData
    {
        public const string KeyPrefix = "OAuth2SessionData.";

        /// <summary>Forgets the session's tokens (sign-out).</summary>
        public static void Clear(HttpSessionState session)
        {
            if (session == null)
                return;
            foreach (string key in session.Keys.Cast<string>().Where(k => k.StartsWith(KeyPrefix)).ToList())
                session.Remove(key);
        }
    }
}
