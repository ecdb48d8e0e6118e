// Stand-in for the Azure AD sign-in service (the v2.0 token endpoint of the tenant), which can't be
// had here. Plain: it knows the users it is given, hands out random access and refresh tokens for
// the "password" and "refresh_token" grants, and refuses any other grant, user, password or token
// with 400 invalid_grant. PowerBIService answers its token path with it and checks bearers on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;

namespace Stubs.AzureADSignIn
{
    public class SignInService
    {
        private readonly ConcurrentDictionary<string, string> _passwords = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();

        public void AddUser(string userName, string password)
        {
            _passwords[userName] = password;
        }

        /// <summary>The user an access token was issued to, or null.</summary>
        public string UserOf(string accessToken)
        {
            string user;
            return accessToken != null && _accessTokens.TryGetValue(accessToken, out user) ? user : null;
        }

        /// <summary>Answers a token request (form fields); returns the HTTP status and the JSON body.</summary>
        public int Token(NameValueCollection form, out string json)
        {
            string user = null, known;
            switch (form["grant_type"])
            {
                case "password":
                    if (form["username"] != null && _passwords.TryGetValue(form["username"], out known) && known == form["password"])
                        user = form["username"];
                    break;
                case "refresh_token":
                    if (form["refresh_token"] != null && _refreshTokens.TryRemove(form["refresh_token"], out known))
                        user = known;
                    break;
            }
            if (user == null)
            {
                json = new JObject { ["error"] = "invalid_grant", ["error_description"] = "The user or the grant was refused." }.ToString();
                return 400;
            }
            var access = Guid.NewGuid().ToString("N");
            var refresh = Guid.NewGuid().ToString("N");
            _accessTokens[access] = user;
            _refreshTokens[refresh] = user;
            json = new JObject { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = access, ["refresh_token"] = refresh }.ToString();
            return 200;
        }
    }
}
