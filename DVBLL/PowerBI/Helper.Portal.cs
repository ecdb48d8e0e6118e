using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Web.SessionState;
using ZalviRo.Core.Strings;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.OAuth2.Client.Common;
using DVBLL.DVBLL_Global;
using PBIConfig = ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Config;

namespace DVBLL.PowerBI
{
    /// <summary>
    /// The portal's side of Power BI: the user's data source for Power BI reports names a configuration of the
    /// Power BI driver (a section of its ddiPowerBI.ini: tenant, client id and secret, web proxy, the portal's
    /// public host name, and TargetWorkspace, the workspace reports are uploaded to); the user's tokens are
    /// kept by the site's token manager under his session's id.
    /// </summary>
    public partial class Helper
    {
        private static PBIConfig GetPowerBIConfig(string userName)
        {
            return new PBIConfig(GetDataSourceToUseForPowerBIReportsSupport(userName));
        }

        public static string GetPowerBITenantId(string userName)
        {
            using (var config = GetPowerBIConfig(userName))
                return string.IsNullOrWhiteSpace(config.TenantId) ? "common" : config.TenantId.Trim();
        }

        public static string GetPowerBIClientId(string userName)
        {
            using (var config = GetPowerBIConfig(userName))
                return config.ClientId;
        }

        public static string GetPowerBIClientSecret(string userName)
        {
            using (var config = GetPowerBIConfig(userName))
                return config.ClientSecret;
        }

        /// <summary>The data source's own web proxy (isCustomProxy), else the default one of the driver; null for none.</summary>
        public static string GetPowerBIProxy(string userName, out bool isCustomProxy)
        {
            string proxy;
            using (var config = GetPowerBIConfig(userName))
                proxy = config.WebProxy;
            isCustomProxy = !string.IsNullOrWhiteSpace(proxy);
            if (!isCustomProxy)
                proxy = PBIConfig.GetDefaultWebProxy();
            return string.IsNullOrWhiteSpace(proxy) ? null : proxy.Trim();
        }

        public static string GetDVWebSiteHostNameOrIPForPowerBITokenCallBack(string userName)
        {
            using (var config = GetPowerBIConfig(userName))
                return config.DVWebSiteHostNameOrIpAddress;
        }

        public static string GetPowerBITargetWorkspace(string userName)
        {
            return new ReadWriteConfigWithIni(PBIConfig.INI).GetProfileString(GetDataSourceToUseForPowerBIReportsSupport(userName), "TargetWorkspace", string.Empty);
        }

        public static DVUser GetDVUserFromSession(HttpSessionState session)
        {
            return session["DVUser"] as DVUser;
        }

        public static string GetPowerBIKeyFromSession(HttpSessionState session)
        {
            return session.SessionID;
        }

        public static string GetPowerBIKeyFromSession(System.Web.UI.Page page)
        {
            return GetPowerBIKeyFromSession(page.Session);
        }

        public static TokenData GetPowerBITokenDataFromSession(HttpSessionState session)
        {
            return DVWEBGlobalPropertiesForDVBLL.Global_PowerBITokenManager.TokenDataMap[GetPowerBIKeyFromSession(session)];
        }

        public static TokenData GetPowerBITokenDataFromSession(System.Web.UI.Page page)
        {
            return GetPowerBITokenDataFromSession(page.Session);
        }

        /// <summary>
        /// The session's access token, refreshed with the stored refresh token when it has expired; throws when the
        /// user has not signed in to Power BI.
        /// </summary>
        public static SecureString GetPowerBIAccessToken(System.Web.UI.Page page)
        {
            HttpSessionState session = page.Session;
            string user = GetDVUserFromSession(session).User;
            bool isCustomProxy;
            string tenantId = GetPowerBITenantId(user), clientId = GetPowerBIClientId(user), clientSecret = GetPowerBIClientSecret(user), proxy = GetPowerBIProxy(user, out isCustomProxy);
            var manager = DVWEBGlobalPropertiesForDVBLL.Global_PowerBITokenManager;
            // (on the pool, not on the request's context, which the token manager's awaits would wait for)
            TokenData tokenData = Task.Run(() => manager.GetAccessToken(session, tenantId, null, clientId, clientSecret, GetPowerBIKeyFromSession(session), proxy)).GetAwaiter().GetResult();
            return tokenData.AccessToken.ToSecureString();
        }

        /// <summary>The ids of the Power BI workspaces, by tenant and name.</summary>
        public static class GroupsCache
        {
            private static readonly ConcurrentDictionary<string, string> _ids = new ConcurrentDictionary<string, string>();

            public static string GetGroupId(IPowerBIRestClient2 client, string name)
            {
                string key = client.TenantId + "\t" + name, id;
                if (_ids.TryGetValue(key, out id))
                    return id;
                IPBIGroup group = client.GetGroups().FirstOrDefault(g => g.name == name);
                if (group == null)
                    throw new Exception("The Power BI workspace [" + name + "] was not found.");
                return _ids[key] = group.id;
            }
        }
    }
}
