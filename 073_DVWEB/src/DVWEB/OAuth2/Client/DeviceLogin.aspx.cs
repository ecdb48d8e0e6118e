/*
 * Runs Power BI sign-in through the device-code flow. Page_Load turns off caching and clears the
 * tokens in the session's TokenDataMap entry, so any later success must come from a new sign-in.
 * It also enables page methods on the master's ScriptManager and builds the page title from the
 * breadcrumb. GetDeviceCodeApi asks for a device code, keeps the flow data in
 * Session["DeviceLoginFlowData"], and returns only the user code and verification URL.
 * CheckLoginStatusApi uses that stored flow data to get tokens and persist them, so it does
 * nothing useful until GetDeviceCodeApi has run for the same session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Threading.Tasks;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.TokensManager;
using DVBLL;
using DVBLL.PowerBI;
using startup = DVWEB.Global;

namespace DVWEB.oauth2.Client
{
    public class DeviceLogin : Page
    {
        protected ScriptManagerProxy ScriptManager1;
        protected NavBarControl ctrlNavBar;

        protected void Page_PreInit(object sender, EventArgs e)
        {
            Page.Theme = DWCookie.Theme;
        }

        protected override void InitializeCulture()
        {
            DWWebInfo.InitializeCulture();
            base.InitializeCulture();
        }

        private DWMenuItems.MenuLink GetCurrentPageLink()
        {
            DWMenuItems.MenuLink retVal;
            retVal = new DWMenuItems.MenuLink
            {
                URL = Request.Url.AbsolutePath, Text = Resources.Resources.PARAMETERS_Authentication, target = "_self"
            };
            return retVal;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            // The status page must not be served from any cache: the expiry is set a minute in the
            // past, and no-store is set as well.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
            Response.Cache.SetNoStore();
            string key = PowerBITokenManager.GetKeyFromSession(Session);

            TokenData powerBITokenData = Global.PowerBITokenManager.TokenDataMap[key];
            // Clearing both tokens matters: CheckLoginStatus only requests tokens when AccessToken
            // is blank, and reports success whenever it is set, so stale tokens would look like a
            // new sign-in.
            if (powerBITokenData != null)
            {
                powerBITokenData.AccessToken = null;
                powerBITokenData.RefreshToken = null;
            }

            // The static WebMethods below are only callable from page script when page methods are
            // enabled on the master page's ScriptManager.
            ScriptManager sm = (ScriptManager) Master.FindControl("ScriptManager1");
            sm.EnablePageMethods = true;

            DWState.NavMenuState = DVNavMenuState.Configure;
            var parts = new List<DWMenuItems.MenuLink>
            {
                DWState.GetHomeRootLink(),
                DWState.GetCurrentNavMenuSectionLink(),
                GetCurrentPageLink()
            };

            var tmp = from lnk in parts select new {lnk.Text, lnk.URL, lnk.target};
            {
                // Only the last breadcrumb, the link for this page, gives the title text.
                string title = DWDisplay.BuildPageTitle(tmp.Last().Text);
                Page.Title = title;
                Header.DataBind();
            }

            if (IsPostBack)
            {
                startup.ManageNewSession(Session, Response);
            }
        }

        [WebMethod(EnableSession = true)]
        public static string GetDeviceCodeApi()
        {
            HttpContext context = HttpContext.Current;
            HttpSessionState session = context.Session;

            // The old flow data is cleared first, so if the new device code request fails, later
            // polls find no device code and do not reuse an old one.
            session["DeviceLoginFlowData"] = null;
            // The async method runs from this synchronous web method with the session passed
            // through.
            var data = TasksUtilities.RunTaskFromSynchronousMethod(session, (s) => GetDeviceCode(s));
            // The device code itself stays in session; only what the user needs to type and visit
            // goes to the browser.
            var tmp = new {data.UserCode, data.VerificationUrl};
            return new JavaScriptSerializer().Serialize(tmp);
        }

        [WebMethod(EnableSession = true)]
        public static string CheckLoginStatusApi()
        {
            HttpContext context = HttpContext.Current;
            HttpSessionState session = context.Session;

            TokenData data = TasksUtilities.RunTaskFromSynchronousMethod(session, (s) => CheckLoginStatus(s));

            // "failure" covers both a null result and a token data whose AccessToken is null.
            string status = data != null && data.AccessToken != null ? ("success") : ("failure");

            var tmp = new {Status = status};
            return new JavaScriptSerializer().Serialize(tmp);
        }

        private static async Task<DeviceLoginFlowData> GetDeviceCode(HttpSessionState session)
        {
            string user = Helper.GetDVUserFromSession(session).User;

            string powerBITenantId = Helper.GetPowerBITenantId(user);
            string downstreamClientId = Helper.GetPowerBIClientId(user);

            string proxyUrl = Helper.GetPowerBIProxy(user, out bool isCustomProxy);

            var ret = await Global.PowerBITokenManager.GetDeviceCode(
                null,
                string.Format(Global.AzureDeviceAuthorizeEndpoint, powerBITenantId),
                downstreamClientId,
                Global.PowerBIScopes,
                proxyUrl
            );

            // CheckLoginStatus later reads this entry for its device code.
            session["DeviceLoginFlowData"] = ret;

            return (ret);
        }

        private static async Task<TokenData> CheckLoginStatus(HttpSessionState session)
        {
            string key = PowerBITokenManager.GetKeyFromSession(session);
            TokenData powerBITokenData = Global.PowerBITokenManager.TokenDataMap[key];

            var deviceLoginFlowData = session["DeviceLoginFlowData"] as DeviceLoginFlowData;

            // Without stored flow data or a device code, the current map entry is returned
            // unchanged.
            if (deviceLoginFlowData != null && !string.IsNullOrEmpty(deviceLoginFlowData.DeviceCode))
            {
                // Once an access token exists, later polls return it without calling the token
                // endpoint again.
                if (powerBITokenData == null || string.IsNullOrWhiteSpace(powerBITokenData.AccessToken))
                {
                    string user = Helper.GetDVUserFromSession(session).User;

                    string tenantId = Helper.GetPowerBITenantId(user);
                    string downstreamClientId = Helper.GetPowerBIClientId(user);
                    string downstreamClientSecret = Helper.GetPowerBIClientSecret(user);

                    string proxyUrl = Helper.GetPowerBIProxy(user, out bool isCustomProxy);

                    try
                    {
                        powerBITokenData = await Global.PowerBITokenManager.GetAccessToken(
                            tenantId,
                            Global.AzureTokenEndpoint,
                            downstreamClientId,
                            downstreamClientSecret,
                            key,
                            deviceLoginFlowData,
                            proxyUrl
                        );
                        // Serialize is called with throwOnException set to true, and a false
                        // result is turned into an exception, so a token that cannot be stored
                        // ends as failure.
                        if (powerBITokenData != null &&
                            !Global.PowerBITokenManager.Serialize(session, true))
                        {
                            throw new Exception("Unable to save the authentication information");
                        }
                    }
                    catch (Exception)
                    {
                        // Any error becomes null, which CheckLoginStatusApi reports as "failure".
                        powerBITokenData = null;
                    }
                }
            }

            return (powerBITokenData);
        }
    }
}
