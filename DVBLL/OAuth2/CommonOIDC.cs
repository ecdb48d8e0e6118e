using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Web;
using DVBLL.DVBLL_Global;
using Newtonsoft.Json.Linq;
using ZalviRo.Core.Strings;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL.OAuth2
{
    /// <summary>A password request of the security helper: the secret it must show, and the password it gives.</summary>
    public class GetPwdRequestData
    {
        public string Secret { get; set; }
        public string Password { get; set; }
        public ManualResetEvent AcceptedEvent { get; } = new ManualResetEvent(false);
        public ManualResetEvent NotAcceptedEvent { get; } = new ManualResetEvent(false);
    }

    /// <summary>The site's password call-back web service, as the business layer sees it: its open requests by id.</summary>
    public interface ISechlpSXZalviRoUserPasswordCallbackWS
    {
        ConcurrentDictionary<string, GetPwdRequestData> GetKnownReqIds();
    }

    /// <summary>
    /// Sign-in through an external OpenID Connect provider: the provider names the user (ID token or
    /// userinfo endpoint), and the portal signs in that user of its security database (the Driver
    /// service) into the session, as the sign-in page does.
    /// </summary>
    public static class CommonOIDC
    {
        /// <summary>The session key of the signed-in DVUser (DVWEB.DWState._DVUser).</summary>
        private const string SessionDVUserKey = "DVUser";

        private static IOAuth2GlobalProperties Properties { get { return DVWEBGlobalPropertiesForDVBLL.Global_OAuth2GlobalProperties; } }

        /// <summary>The user the ID token's payload (JSON claims) names.</summary>
        public static void SetDVUserFromOpenIdToken(HttpContext context, string jsonSerializedPayload, ISechlpSXZalviRoUserPasswordCallbackWS passwordCallback)
        {
            SetDVUser(context, UserFromClaims(JObject.Parse(jsonSerializedPayload)));
        }

        /// <summary>The user the provider's userinfo endpoint answers for the access token.</summary>
        public static void ReadUserInfoAndSetDVUserWithAccessToken(HttpContext context, string accessToken, ISechlpSXZalviRoUserPasswordCallbackWS passwordCallback)
        {
            string uri = Properties.UserInfoUri;
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                uri = Properties.ApiUri.TrimEnd('/') + "/" + uri.TrimStart('/');
            if (!Properties.RequiresBearerInAuthorizationHeader)
                uri += (uri.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(accessToken);

            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var request = new HttpRequestMessage(Properties.RequiresPostForApiCalls ? HttpMethod.Post : HttpMethod.Get, uri);
                if (Properties.RequiresBearerInAuthorizationHeader)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var response = http.SendAsync(request).Result;
                string body = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                    throw new Exception("userinfo: " + (int)response.StatusCode + " " + body);
                SetDVUser(context, UserFromClaims(JObject.Parse(body)));
            }
        }

        private static string UserFromClaims(JObject claims)
        {
            string user = (string)claims["preferred_username"] ?? (string)claims["sub"];
            if (string.IsNullOrEmpty(user))
                throw new Exception("The identity provider named no user (preferred_username, sub)");
            return user;
        }

        /// <summary>Signs the user in with his record of the security database; throws when the portal does not know him.</summary>
        private static void SetDVUser(HttpContext context, string user)
        {
            var session = context.Session;
            string company = ConfigurationManager.AppSettings["DataSourceForWebLogin"] ?? string.Empty;
            int ualTimeout;
            if (!int.TryParse(ConfigurationManager.AppSettings["UALTimeout"], out ualTimeout))
                ualTimeout = 20;
            string leoCnxID = session["LeoCnxID"] as string;

            string password;
            using (var users = new ZalviroUsersManagement())
            {
                users.InitConnection(DVSecurity.BuildDVUser(DVSecurity.AuthMode.ZALVIRO, user), leoCnxID);
                var record = users.GetUser(company, user);
                if (record == null || !record.IsActive)
                    throw new Exception("The user " + user + " signed in by the identity provider is not a user of the portal");
                password = record.UserPwd;
            }

            var dvUser = new DVUser(ualTimeout, user, context.Request.UserHostAddress, password, session.SessionID, leoCnxID, DVSecurity.AuthMode.ZALVIRO, company);
            if (dvUser.User == null)
                throw new Exception("The user " + user + " could not sign in");
            session[SessionDVUserKey] = dvUser;
            OAuth2SessionData.SetUserId(session, user.ToSecureString(false));
        }
    }
}
