/*
 * Starts Power BI sign-in for the current user. Page_Load first makes sure the user exists in the
 * user management service under the default company. If the request arrived under another server
 * name, it redirects to the public host, so the session and the callback share one host. It then
 * asks the shared token manager for an access token and, on success, goes to UsePBIApi. On any
 * failure, or when dontuseRT=1, it starts an authorization-code flow with PKCE: the verifier goes
 * into Session and the browser goes to the Azure authorize endpoint. The static helpers read
 * tenant, client id, secret and proxy from the ini section named by the user's Power BI data
 * source, and TokenCallback and UsePBIApi reuse them.
 */
using System;
using System.Security.Cryptography;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Strings;
using ZalviRo.Driver.Interop.Secure;
using ZalviRo.Driver.WCF;
using ZalviRo.Net;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.TokensManager;
using ZalviRo.Server.Metrics;
using DVBLL;
using DVBLL.PowerBI;


namespace DVWEB.oauth2.Client
{
    using System.Threading;
    using System.Web.UI;

    public class Authorize : Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected async void Page_Load(object sender, EventArgs e)
        {
            string user = GetUser(this);

            using (ZalviroUsersManagement usersMgnt = new ZalviroUsersManagement())
            {
                // the signed-in user names the caller (without it the service takes the site's Windows identity,
                // which Mono's net.tcp does not carry: the call would only end at the client's timeout)
                usersMgnt.InitConnection(DWState.DVUser.DVUserName, DWState.DVUser.LeoCnxID);
                // A missing user is created and then checked again; if it still cannot be found,
                // the exception stops the page before any token work runs for an unknown user.
                if (!usersMgnt.UserExists(UserManagementService.ZALVIRO_DEFAULT_COMPANY, user))
                {
                    usersMgnt.AddNewUser(UserManagementService.ZALVIRO_DEFAULT_COMPANY, user, string.Empty, string.Empty, true, false, false);
                    if (!usersMgnt.UserExists(UserManagementService.ZALVIRO_DEFAULT_COMPANY, user))
                    {
                        throw new Exception("User [" + user + "] could not be created.");
                    }
                }
            }

            // The configured host may carry a port, so UriBuilder keeps only the host name for the
            // comparison: "pbihost:8443" gives "pbihost".
            string host = GetDVWebSiteHostNameOrIPForPowerBITokenCallBack(this);
            UriBuilder builder = new UriBuilder("https://" + host);
            string publicDVWebHostName = builder.Host;

            // ReSharper disable once PossibleNullReferenceException
            if (Request.ServerVariables["SERVER_NAME"].ToLower() != publicDVWebHostName.ToLower())
            {
                // The redirect keeps path and query and changes only scheme, host and port;
                // Redirect(url, false) does not end the request, so the return is what stops the
                // token steps.
                string newAuthorizeUrl = BuildPublicServerAuthorizeUrl(this);
                Response.Redirect(newAuthorizeUrl, false);
                return;
            }

            GetPowerBIProxy(this);

            string dontUseRT = Request.QueryString["dontuseRT"];

            string powerBITenantId = GetPowerBITenantId(this);
            string clientId = GetPowerBIClientId(this);
            string clientSecret = GetPowerBIClientSecret(this);
            string sessionID = Session.SessionID;

            try
            {
                // Throwing here sends control into the catch below, which forces the interactive
                // authorization flow instead of any stored refresh token.
                if (dontUseRT == "1")
                {
                    throw new Exception("dontuseRT == 1");
                }
                // If no access token can be obtained, the exception lands in the general catch and
                // the authorize redirect starts.
                await Global.PowerBITokenManager.GetAccessToken(Session, powerBITenantId,
                    Global.AzureTokenEndpoint, clientId, clientSecret, sessionID, GetPowerBIProxy(this));
                // redirect to debug dv web specific page
                Response.Redirect("~/oauth2/Client/UsePBIApi.aspx", false);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {
                // Generate code verifier and code challenge
                string codeVerifier = PKCEHelper.GenerateCodeVerifier();
                // The challenge is derived from the verifier, and only the challenge leaves the
                // server; TokenCallback reads the verifier back from Session for the code
                // exchange, and it checks the state created below against the same StateManager.
                string codeChallenge = PKCEHelper.GenerateCodeChallenge(codeVerifier);
                // Generate state
                string state = Global.PowerBITokenManager.StateManager.CreateState(123);

                // Save code verifier to session
                Session["codeVerifier"] = codeVerifier;

                // Build authorization URL
                string authUrl = TokenManager.BuildAuthorizeUrl(
                    string.Format(Global.AzureAuthorizeEndpoint, GetPowerBITenantId(this)),
                    clientId,
                    "code",
                    BuildRedirectUriPartial(this),
                    Global.PowerBIScopes,
                    codeChallenge, state
                );

                // Redirect to the authorization URL
                Response.Redirect(authUrl, false);
            }
        }

        /// <summary>
        /// The page argument is not used; the user always comes from DWState.
        /// </summary>
        private static string GetUser(Page page)
        {
            return DWState.DVUser.User;
        }

        /// <summary>
        /// The returned data source name is the ini section that the ClientId, TenantId and
        /// ClientSecret lookups below read from.
        /// </summary>
        public static string GetPbiDsn(Page page)
        {
            return Helper.GetDataSourceToUseForPowerBIReportsSupport(GetUser(page));
        }

        internal static string GetPowerBIClientId(Page page)
        {
            string dsn = GetPbiDsn(page);

            string pbiIni = new Settings().GetProperty("zalviro.data.ddi.ddipowerbi.ini");
            return new Ini().GetProfileString(dsn, "ClientId", null, pbiIni).TrimIgnoreNull();
        }

        /// <summary>
        /// An empty or whitespace TenantId falls back to "common".
        /// </summary>
        internal static string GetPowerBITenantId(Page page)
        {
            string dsn = GetPbiDsn(page);

            string pbiIni = new Settings().GetProperty("zalviro.data.ddi.ddipowerbi.ini");
            string tenantId = new Ini().GetProfileString(dsn, "TenantId", null, pbiIni).TrimIgnoreNull();
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                tenantId = "common";
            }

            return tenantId;
        }

        /// <summary>
        /// Unlike the other ini values, the secret is read through GetCryptedProfileString with the
        /// LocalMachine data protection scope.
        /// </summary>
        internal static string GetPowerBIClientSecret(Page page)
        {
            string dsn = GetPbiDsn(page);

            string pbiIni = new Settings().GetProperty("zalviro.data.ddi.ddipowerbi.ini");
            return new Ini().GetCryptedProfileString(dsn, "ClientSecret", null, pbiIni,
                DataProtectionScope.LocalMachine);
        }

        /// <summary>
        /// The isCustomProxy result is discarded; only the proxy URL is returned.
        /// </summary>
        public static string GetPowerBIProxy(Page page)
        {
            return Helper.GetPowerBIProxy(GetUser(page), out bool isCustomProxy);
        }

        /// <summary>
        /// we just build a part. ExchangeCodeForTokens() will append "/?code=xxxx&session_state=yyyy" at the end
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        internal static string BuildRedirectUriPartial(Page page)
        {
            return "https://" + GetDVWebSiteHostNameOrIPForPowerBITokenCallBack(page) + page.Request.ApplicationPath +
                   Global.PowerBIRedirectUriPath;
        }

        /// <summary>
        /// When no callback host is configured, SERVER_NAME is used, so Page_Load then finds the
        /// names equal and never redirects.
        /// </summary>
        private static string GetDVWebSiteHostNameOrIPForPowerBITokenCallBack(Page page)
        {
            string host = Helper.GetDVWebSiteHostNameOrIPForPowerBITokenCallBack(GetUser(page));
            if (string.IsNullOrWhiteSpace(host))
            {
                host = page.Request.ServerVariables["SERVER_NAME"];
            }

            return host;
        }

        private static string BuildPublicServerAuthorizeUrl(Page page)
        {
            string host = GetDVWebSiteHostNameOrIPForPowerBITokenCallBack(page);
            var builder = new UriBuilder("https://" + host);
            string publicDVWebHostName = builder.Host;

            var changedUri = new UriBuilder(page.Request.Url)
            {
                Scheme = "https",
                Host = builder.Host,
                Port = builder.Port
            };
            return changedUri.ToString();
        }
    }
}
