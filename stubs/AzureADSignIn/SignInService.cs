// Stand-in for the Azure AD sign-in service (the v2.0 token, authorize and devicecode endpoints of the
// tenant), which can't be had here; CloudStorageService also answers Google's token endpoint with it.
// Plain: it knows the users it is given, hands out access and refresh tokens for the "password",
// "refresh_token", "authorization_code" (a code from Authorize, PKCE S256 checked) and device_code
// (once ApproveDevice names the user, or at once for ApproveDevicesAs) grants, and refuses any other grant, user, password, code or
// token with 400 invalid_grant. Access and id tokens are unsigned JWTs naming the user (upn, email);
// the scope asked for is handed back. PowerBIService and CloudStorageService answer token paths with
// it and check bearers on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.AzureADSignIn
{
    public class SignInService
    {
        private readonly ConcurrentDictionary<string, string> _passwords = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();
        // code -> user, code_challenge, scope; device code -> user code, user (null while pending), scope
        private readonly ConcurrentDictionary<string, string[]> _codes = new ConcurrentDictionary<string, string[]>();
        private readonly ConcurrentDictionary<string, string[]> _devices = new ConcurrentDictionary<string, string[]>();
        private readonly ConcurrentDictionary<string, string> _scopes = new ConcurrentDictionary<string, string>();

        public void AddUser(string userName, string password)
        {
            _passwords[userName] = password;
        }

        /// <summary>A known user whom each device code is approved for as it is asked (its host's setting); null: none is.</summary>
        public string ApproveDevicesAs { get; set; }

        /// <summary>The user an access token was issued to, or null.</summary>
        public string UserOf(string accessToken)
        {
            string user;
            return accessToken != null && _accessTokens.TryGetValue(accessToken, out user) ? user : null;
        }

        /// <summary>
        /// The user signs in at the authorize page (query of the authorize request): returns the
        /// address the browser is sent back to, with a code, or with error=access_denied for an
        /// unknown user.
        /// </summary>
        public string Authorize(NameValueCollection query, string user)
        {
            var redirect = query["redirect_uri"] + (query["redirect_uri"].Contains("?") ? "&" : "?");
            if (user == null || !_passwords.ContainsKey(user))
                return redirect + "error=access_denied&state=" + Uri.EscapeDataString(query["state"] ?? string.Empty);
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = new[] { user, query["code_challenge"], query["scope"] };
            return redirect + "code=" + code + "&state=" + Uri.EscapeDataString(query["state"] ?? string.Empty);
        }

        /// <summary>Answers a device code request (client_id, scope).</summary>
        public int DeviceCode(NameValueCollection form, out string json)
        {
            var device = Guid.NewGuid().ToString("N");
            var userCode = device.Substring(0, 8).ToUpperInvariant();
            _devices[device] = new[] { userCode, ApproveDevicesAs != null && _passwords.ContainsKey(ApproveDevicesAs) ? ApproveDevicesAs : null, form["scope"] };
            json = new JObject { ["device_code"] = device, ["user_code"] = userCode, ["verification_uri"] = "http://127.0.0.1/devicelogin", ["expires_in"] = 900, ["interval"] = 1 }.ToString();
            return 200;
        }

        /// <summary>The user signs in with the user code shown; false for an unknown code or user.</summary>
        public bool ApproveDevice(string userCode, string user)
        {
            if (!_passwords.ContainsKey(user))
                return false;
            foreach (var device in _devices.Values)
                if (device[0] == userCode)
                {
                    device[1] = user;
                    return true;
                }
            return false;
        }

        /// <summary>Answers a token request (form fields); returns the HTTP status and the JSON body.</summary>
        public int Token(NameValueCollection form, out string json)
        {
            string user = null, known, scope = form["scope"];
            string[] held;
            switch (form["grant_type"])
            {
                case "password":
                    if (form["username"] != null && _passwords.TryGetValue(form["username"], out known) && known == form["password"])
                        user = form["username"];
                    break;
                case "refresh_token":
                    if (form["refresh_token"] != null && _refreshTokens.TryRemove(form["refresh_token"], out known))
                    {
                        user = known;
                        _scopes.TryGetValue(form["refresh_token"], out scope);
                    }
                    break;
                case "authorization_code":
                    if (form["code"] != null && _codes.TryRemove(form["code"], out held) && (held[1] == null || held[1] == Challenge(form["code_verifier"])))
                    {
                        user = held[0];
                        scope = held[2];
                    }
                    break;
                case "urn:ietf:params:oauth:grant-type:device_code":
                    if (form["device_code"] != null && _devices.TryGetValue(form["device_code"], out held))
                    {
                        if (held[1] == null)
                        {
                            json = new JObject { ["error"] = "authorization_pending", ["error_description"] = "The user has not signed in yet." }.ToString();
                            return 400;
                        }
                        _devices.TryRemove(form["device_code"], out held);
                        user = held[1];
                        scope = held[2];
                    }
                    break;
            }
            if (user == null)
            {
                json = new JObject { ["error"] = "invalid_grant", ["error_description"] = "The user or the grant was refused." }.ToString();
                return 400;
            }
            var access = Jwt(user);
            var refresh = Guid.NewGuid().ToString("N");
            _accessTokens[access] = user;
            _refreshTokens[refresh] = user;
            _scopes[refresh] = scope ?? string.Empty;
            json = new JObject { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = access, ["refresh_token"] = refresh, ["id_token"] = Jwt(user), ["scope"] = scope ?? string.Empty }.ToString();
            return 200;
        }
    
        private static string Jwt(string user)
        {
            var payload = new JObject { ["upn"] = user, ["email"] = user, ["jti"] = Guid.NewGuid().ToString("N") };
            return Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"none\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Newtonsoft.Json.Formatting.None))) + ".";
        }

        private static string Challenge(string verifier)
        {
            using (var sha = SHA256.Create())
                return verifier == null ? null : Base64Url(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier)));
        }

        private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
