using System;
using System.Linq;
using System.Security;
using System.Web;
using System.Web.SessionState;

namespace DVBLL.OAuth2
{
    /// <summary>The tokens of an OAuth2 sign-in, kept in the session under keys with one prefix.</summary>
    public static class OAuth2SessionData
    {
        public const string KeyPrefix = "OAuth2SessionData.";
        private const string AccessTokenKey = KeyPrefix + "AccessToken";
        private const string IdTokenKey = KeyPrefix + "IdToken";
        private const string UserIdKey = KeyPrefix + "UserId";

        /// <summary>Forgets the session's tokens (sign-out).</summary>
        public static void Clear(HttpSessionState session)
        {
            if (session == null)
                return;
            foreach (string key in session.Keys.Cast<string>().Where(k => k.StartsWith(KeyPrefix)).ToList())
                session.Remove(key);
        }

        private static HttpSessionState CurrentSession { get { return HttpContext.Current.Session; } }

        /// <summary>The access token of the current session's sign-in.</summary>
        public static SecureString AccessToken
        {
            get { return GetAccessToken(CurrentSession, false); }
            set { SetAccessToken(CurrentSession, value); }
        }

        /// <summary>The OpenID Connect ID token of the current session's sign-in (null without one).</summary>
        public static SecureString IdToken
        {
            get { return CurrentSession[IdTokenKey] as SecureString; }
            set { SetIdToken(CurrentSession, value); }
        }

        /// <summary>The user the identity provider signed in.</summary>
        public static SecureString UserId
        {
            get { return CurrentSession[UserIdKey] as SecureString; }
        }

        public static SecureString GetAccessToken(HttpSessionState session, bool throwIfNotFound)
        {
            var token = session[AccessTokenKey] as SecureString;
            if (token == null && throwIfNotFound)
                throw new OAuth2InvalidRequestException("AccessTokenHasExpiredOrDoesNotExist");
            return token;
        }

        public static void SetAccessToken(HttpSessionState session, SecureString accessToken)
        {
            session[AccessTokenKey] = accessToken;
        }

        public static void SetIdToken(HttpSessionState session, SecureString idToken)
        {
            session[IdTokenKey] = idToken;
        }

        public static void SetUserId(HttpSessionState session, SecureString userId)
        {
            session[UserIdKey] = userId;
        }
    }
}
