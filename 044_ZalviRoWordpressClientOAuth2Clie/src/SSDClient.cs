using ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info;
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.UserInfo;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using ZalviRo.Wordpress.Client.OAuth2Client.Tokens;
using ZalviRo.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZalviRo.Wordpress.Client.OAuth2Client.SSD
{
    [ComVisible(true)]
    [Guid(Guids.SSDClient)]
    [ComDefaultInterface(typeof(ISSDClient))]
    public class SSDClient
        : ISSDClient
    {
        /// <summary>
        /// Constructor based on a default <see cref="OAuthClient"/>:
        /// 1. Uses the default Scope ("subscription.info").
        /// 2. Uses the given <see cref="Tokens.IAuthorizationCodeProvider"/>.
        /// 3. Uses the <see cref="PersistTokenInIni"/> <see cref="Tokens.IPersistToken"/> implementation.
        /// </summary>
        /// <param name="authCodeProvider"></param>
        public SSDClient(IAuthorizationCodeProvider authCodeProvider = null)
        {
            _oauthClient = new OAuthClient();
            ConfigureOAuthClient(authCodeProvider);
        }

        /// <summary>
        /// Constructor where the client Id, client secret, host name can be specified.
        /// The other options from the OAuthClient will be used.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="clientId"></param>
        /// <param name="clientSecret"></param>
        /// <param name="scheme"></param>
        /// <param name="port"></param>
        /// <param name="authCodeProvider"></param>
        public SSDClient(string host, string clientId, string clientSecret, string scheme = "https", int port = 0, IAuthorizationCodeProvider authCodeProvider = null)
        {
            _oauthClient = new OAuthClient(host, clientId, clientSecret, scheme, port);
            ConfigureOAuthClient(authCodeProvider);
        }

        public IJsonHlp GetSusbscriptionInfo(string subscriptionId)
        {
            try
            {
                var client = new SubscriptionInfoClient(_oauthClient);
                // The id must parse as a long; a non-numeric or null string throws before any
                // request is made.
                var response = client.GetOne(long.Parse(subscriptionId));
                return new JsonHlp(response.ToJson());
            }
            catch (Exception exc)
            {
                // Every failure is rethrown as a plain Exception carrying only the message, so COM
                // callers get one exception type.
                throw new Exception(ExceptionBase.GetMessage(exc));
            }
        }

        public IJsonHlp Me()
        {
            try
            {
                // Translate new oauth2client output to old oauth2client output.
                var meRespOrig = _oauthClient.Me();
                // A null JSON string from the response parses as an empty object rather than
                // failing.
                var json = JObject.Parse(meRespOrig.ToJson() ?? "{}");
                // For example {"result":{"display_name":"A"}} becomes {"body":{"name":"A"}}.
                var renamed = Rename(json, name => name == "result" ? "body" : name);
                renamed = Rename(renamed, name => name == "display_name" ? "name" : name);
                renamed = Rename(renamed, name => name == "user_nicename" ? "slug" : name);
                return new JsonHlp(renamed.ToString());
            }
            catch (Exception exc)
            {
                throw new Exception(ExceptionBase.GetMessage(exc));
            }
        }

        /// <summary>
        /// Returns the ZalviRo* prefixed endpoint response for Me().
        /// </summary>
        /// <returns></returns>
        public IJsonHlp ZalviRoMe()
        {
            try
            {
                var userInfoClient = new UserInfoClient(_oauthClient);
                var response = userInfoClient.Me();
                return new JsonHlp(response.ToJson());
            }
            catch (Exception exc)
            {
                throw new Exception(ExceptionBase.GetMessage(exc));
            }
        }

        /// <summary>
        /// Returns the current token as a json string that includes:
        /// {
        ///     "AccessToken":"..."
        ///     "RefreshToken":"..."
        ///     "IssueDate":"..."
        ///     "Expires":"..."
        ///     "Result":
        ///     {
        ///         "ID":12312
        ///         etc.
        ///     }
        /// }
        /// </summary>
        /// <returns></returns>
        public IJsonHlp GetCurrentToken()
        {
            try
            {
                // A null token is returned to the caller as null, not as an empty JSON object.
                var token = _oauthClient.AccessTokenProvider.GetCurrentToken();
                return (token == null) ? null : new JsonHlp(token.ToJson());
            }
            catch (Exception exc)
            {
                throw new Exception(ExceptionBase.GetMessage(exc));
            }
        }

        public void ClearTokens()
        {
            try
            {
                // The in-memory token is cleared first, then the stored copy, so neither can
                // restore the other.
                _oauthClient.AccessTokenProvider.ClearCurrentToken();
                _oauthClient.AccessTokenProvider.PersistToken.Clear();
            }
            catch (Exception exc)
            {
                throw new Exception(ExceptionBase.GetMessage(exc));
            }
        }

        public IJsonHlp GenerateNewTokens()
        {
            try
            {
                // Both tokens are dropped so that the Me call below has to obtain a fresh token
                // through the authorization code provider.
                ClearTokens();
                Me();
                // The result is read from the client after Me, so it is the token Me acquired; the
                // Me response itself is discarded.
                return new JsonHlp(_oauthClient.CurrentAccessToken.ToJson());
            }
            catch (Exception exc)
            {
                throw new Exception(ExceptionBase.GetMessage(exc));
            }
        }

        /// <summary>
        /// <para>Renames JProperty objects in the specified JToken using the provided dictionary.</para>
        /// <para>Only tokens included in the dictionary are renamed. If a token is not in the dictionary,
        /// the original name is kept.</para>
        /// </summary>
        /// <param name="map"><para>Dictionary with keys that correspond to the JProperty names present in the JToken.
        /// Values are the new names to be used in the output JToken.</para></param>
        /// <param name="json">JToken to traverse</param>
        /// <returns>the new JToken</returns>
        private static JToken Rename(JToken json, System.Collections.Generic.Dictionary<string, string> map)
        {
            return Rename(json, name => (map.ContainsKey(name)) ? map[name] : name);
        }
        /// <summary>
        /// <para>Renames JProperty objects in the specified JToken using the provided map function.</para>
        /// </summary>
        /// <param name="map">Function that takes the given name and returns the new name. If no changes
        /// are needed, it can return the same name.</param>
        /// <param name="json">JToken to traverse</param>
        /// <returns>the new JToken</returns>
        public static JToken Rename(JToken json, Func<string, string> map)
        {
            // Values are rebuilt rather than renamed in place, so the input token is left
            // unchanged.
            if (json is JProperty p)
                return new JProperty(map(p.Name), Rename(p.Value, map));

            if (json is JArray a)
                return new JArray(a.Select(el => Rename(el, map)));

            if (json is JObject o)
                return new JObject(o.Properties().Select(el => Rename(el, map)));

            // Scalar values are returned as the same instance, not copied.
            return json;
        }

        /// <summary>
        /// This has to run after _oauthClient is created because the token key is built from its
        /// RootUri and ClientId.
        /// </summary>
        private void ConfigureOAuthClient(IAuthorizationCodeProvider authCodeProvider)
        {
            // Configure the base client object.
            //
            // WP specific: Token Key consists of RootUri.DnsSafeHost + "\" + ClientId.
            // The stored token file will also be called WP.
            var persistToken = new PersistTokenInIni(
                string.Concat(_oauthClient.RootUri.DnsSafeHost, @"\", _oauthClient.ClientId), null, "WP");
            // Every client shares the fixed scope, whichever constructor was used.
            var accessTokenProvider = new AccessTokenProvider(Scope, authCodeProvider, persistToken);
            _oauthClient.AccessTokenProvider = accessTokenProvider;
        }

        private const string Scope = "subscription.info";
        private OAuthClient _oauthClient;
    }

    static partial class Guids
    {
        public const string SSDClient = "F801F6F2-6BE2-473F-8056-F4204A6CFA21";
    }
}
