// Stand-in for the external OpenID Connect identity provider the portal signs users in with (a
// Keycloak realm's openid-connect endpoints), which can't be had here: an HttpListener on 127.0.0.1.
// Plain: it knows the users and the client it is given. /auth (GET: a sign-in form; POST: user name
// and password) sends the browser back to the redirect URI with a code (response_type=code), or
// with an access token and an ID token carrying the request's nonce in the fragment (response_type
// "id_token token", the implicit flow);
// /token exchanges the code once for an access token and an RS256-signed ID token (scope openid),
// checking client id, redirect URI and the PKCE verifier (S256 or plain, RFC 7636), else 400
// invalid_grant; /userinfo names the user of a bearer token (401 otherwise); /certs is the JWKS of
// its signing key.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Jose;
using Newtonsoft.Json.Linq;

namespace Stubs.OIDCProvider
{
    public class OIDCProvider : LocalHttpServer
    {
        private readonly RSACryptoServiceProvider _key = new RSACryptoServiceProvider(2048);
        private readonly string _kid = Guid.NewGuid().ToString("N");
        private readonly ConcurrentDictionary<string, string> _passwords = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _clients = new ConcurrentDictionary<string, string>();
        // code -> user, client_id, redirect_uri, code_challenge, code_challenge_method, scope
        private readonly ConcurrentDictionary<string, string[]> _codes = new ConcurrentDictionary<string, string[]>();
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();

        /// <summary>The realm's openid-connect base (oauth2_apiuri); auth, token, userinfo and certs lie under it.</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port + "/realms/portal/protocol/openid-connect";

        public OIDCProvider(int port = 0) : base(port)
        {
            Start();
        }

        public void AddUser(string userName, string password) { _passwords[userName] = password; }

        public void AddClient(string clientId) { _clients[clientId] = clientId; }

        public override void Dispose()
        {
            try { base.Dispose(); }
            catch (SocketException) { }   // (Mono's listener may look its port up again on closing and find it taken)
        }

        protected override void Handle(HttpListenerContext context)
        {
            try { Answer(context); }
            catch (Exception ex) { Write(context.Response, 500, "application/json", new JObject { ["error"] = "server_error", ["error_description"] = ex.Message }.ToString()); }
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static string Error(string error, string description)
        {
            return new JObject { ["error"] = error, ["error_description"] = description }.ToString();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            NameValueCollection form = request.HttpMethod == "POST"
                ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd())
                : new NameValueCollection();

            if (path.EndsWith("/auth") && request.HttpMethod == "GET")
            {
                var html = new StringBuilder("<html><body><form method=\"post\">");
                foreach (string name in request.QueryString)
                    html.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", HttpUtility.HtmlAttributeEncode(name), HttpUtility.HtmlAttributeEncode(request.QueryString[name]));
                html.Append("User <input name=\"username\"/> Password <input type=\"password\" name=\"password\"/> <input type=\"submit\" value=\"Sign in\"/></form></body></html>");
                Write(context.Response, 200, "text/html", html.ToString());
            }
            else if (path.EndsWith("/auth"))
                Authorize(context.Response, form);
            else if (path.EndsWith("/token"))
            {
                string json;
                int status = Token(form, out json);
                Write(context.Response, status, "application/json", json);
            }
            else if (path.EndsWith("/userinfo"))
            {
                string header = request.Headers["Authorization"], user;
                string token = header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7) : request.QueryString["access_token"] ?? form["access_token"];
                if (token == null || !_accessTokens.TryGetValue(token, out user))
                    Write(context.Response, 401, "application/json", Error("invalid_token", "The access token is not known."));
                else
                    Write(context.Response, 200, "application/json", Claims(user).ToString());
            }
            else if (path.EndsWith("/certs"))
            {
                var parameters = _key.ExportParameters(false);
                var jwk = new JObject { ["kid"] = _kid, ["kty"] = "RSA", ["alg"] = "RS256", ["use"] = "sig", ["n"] = Base64Url.Encode(parameters.Modulus), ["e"] = Base64Url.Encode(parameters.Exponent) };
                Write(context.Response, 200, "application/json", new JObject { ["keys"] = new JArray(jwk) }.ToString());
            }
            else
                Write(context.Response, 404, "application/json", Error("not_found", path));
        }

        /// <summary>The sign-in form's post: back to the client with a code, or with error=access_denied.</summary>
        private void Authorize(HttpListenerResponse response, NameValueCollection form)
        {
            string redirectUri = form["redirect_uri"], known;
            if (redirectUri == null || form["client_id"] == null || !_clients.ContainsKey(form["client_id"]))
            {
                Write(response, 400, "application/json", Error("invalid_client", "Unknown client or no redirect_uri."));
                return;
            }
            string back = redirectUri + (redirectUri.Contains("?") ? "&" : "?");
            string state = "&state=" + Uri.EscapeDataString(form["state"] ?? string.Empty);
            if (form["response_type"] != "code" && form["response_type"] != "id_token token")
                back += "error=unsupported_response_type" + state;
            else if (form["username"] == null || !_passwords.TryGetValue(form["username"], out known) || known != form["password"])
                back += "error=access_denied" + state;
            else if (form["response_type"] == "id_token token")
            {
                var access = Guid.NewGuid().ToString("N");
                _accessTokens[access] = form["username"];
                back = redirectUri + "#access_token=" + access + "&token_type=Bearer&expires_in=300&id_token="
                    + IdToken(form["username"], form["client_id"], form["nonce"]) + state;
            }
            else
            {
                var code = Guid.NewGuid().ToString("N");
                _codes[code] = new[] { form["username"], form["client_id"], redirectUri, form["code_challenge"], form["code_challenge_method"], form["scope"] ?? string.Empty };
                back += "code=" + code + state;
            }
            response.Redirect(back);
            response.Close();
        }

        /// <summary>The authorization_code grant; returns the HTTP status and the JSON body.</summary>
        private int Token(NameValueCollection form, out string json)
        {
            string[] held;
            if (form["grant_type"] != "authorization_code" || form["code"] == null || !_codes.TryRemove(form["code"], out held)
                || held[1] != form["client_id"] || held[2] != form["redirect_uri"] || !VerifierMatches(held[3], held[4], form["code_verifier"]))
            {
                json = Error("invalid_grant", "The code, client, redirect URI or code verifier was refused.");
                return 400;
            }
            string user = held[0], scope = held[5];
            var access = Guid.NewGuid().ToString("N");
            _accessTokens[access] = user;
            var answer = new JObject { ["token_type"] = "Bearer", ["expires_in"] = 300, ["access_token"] = access, ["scope"] = scope };
            if ((" " + scope + " ").Contains(" openid "))
                answer["id_token"] = IdToken(user, held[1], null);
            json = answer.ToString();
            return 200;
        }

        /// <summary>The RS256-signed ID token of the user for the client, with the request's nonce when it sent one.</summary>
        private string IdToken(string user, string clientId, string nonce)
        {
            var claims = Claims(user);
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            claims["iss"] = "http://127.0.0.1:" + Port + "/realms/portal";
            claims["aud"] = clientId;
            claims["iat"] = now;
            claims["exp"] = now + 300;
            if (nonce != null)
                claims["nonce"] = nonce;
            return JWT.Encode(claims.ToString(Newtonsoft.Json.Formatting.None), _key, JwsAlgorithm.RS256,
                new System.Collections.Generic.Dictionary<string, object> { { "kid", _kid } });
        }

        private static bool VerifierMatches(string challenge, string method, string verifier)
        {
            if (challenge == null)
                return true;
            if (verifier == null)
                return false;
            if (method == "S256")
                using (var sha = SHA256.Create())
                    return Base64Url.Encode(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))) == challenge;
            return verifier == challenge;
        }

        private static JObject Claims(string user)
        {
            return new JObject { ["sub"] = user, ["preferred_username"] = user, ["name"] = user };
        }
    }
}
