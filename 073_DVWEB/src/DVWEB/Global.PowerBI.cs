using ZalviRo.OAuth2.Client.TokensManager;

namespace DVWEB
{
    /// <summary>
    /// The Power BI sign-in of the portal's users (/oauth2/Client pages, /Menus/ShowPBIReport): their tokens, kept
    /// by session, and the Azure AD endpoints (appSettings AzureAuthorizeEndpoint, AzureDeviceAuthorizeEndpoint,
    /// AzureTokenEndpoint of the token manager; {0} is the tenant).
    /// </summary>
    public partial class Global
    {
        private static readonly oauth2.Client.PowerBITokenManager _powerBITokenManager = NewPowerBITokenManager();

        private static oauth2.Client.PowerBITokenManager NewPowerBITokenManager()
        {
            var manager = new oauth2.Client.PowerBITokenManager();
            DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_PowerBITokenManager = manager;
            return manager;
        }

        public static oauth2.Client.PowerBITokenManager PowerBITokenManager { get { return _powerBITokenManager; } }

        public static string AzureAuthorizeEndpoint { get { return AzureTokenManager.AzureAuthorizeEndpoint; } }
        public static string AzureDeviceAuthorizeEndpoint { get { return AzureTokenManager.AzureDeviceAuthorizeEndpoint; } }
        public static string AzureTokenEndpoint { get { return AzureTokenManager.AzureTokenEndpoint; } }
        public static string PowerBIScopes { get { return GetAppSettingValue("PowerBIScopes", AzureTokenManager.PowerBIScopes); } }

        /// <summary>The code sign-in's return page, under the site's path.</summary>
        public static string PowerBIRedirectUriPath { get { return GetAppSettingValue("PowerBIRedirectUriPath", "/oauth2/Client/TokenCallback.aspx"); } }
    }
}
