using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using DVBLL;
using DVBLL.DVBLL_Global;
using ZalviRo.Web.Protocol.Http;

namespace DVWEB
{
    /// <summary>
    /// The portal's application: its settings (appSettings of web.config, else the defaults below),
    /// the keys of the cookie encryption, and the session and licence (UAL) checks the pages share.
    /// </summary>
    public partial class Global : HttpApplication
    {
        #region settings

        /// <summary>The appSetting of that name, else defaultValue.</summary>
        public static string GetAppSettingValue(string key, string defaultValue = null)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetAppSettingValue(key), out value) ? value : defaultValue;
        }

        private static bool GetBool(string key, bool defaultValue)
        {
            string value = GetAppSettingValue(key);
            if (value == null) return defaultValue;
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private static T GetEnum<T>(string key, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse(GetAppSettingValue(key), true, out value) ? value : defaultValue;
        }

        public static DVSecurity.AuthMode DWAuthMode { get { return GetEnum("DWAuthMode", DVSecurity.AuthMode.ZALVIRO); } }
        public static string DataSourceForWebLogin { get { return GetAppSettingValue("DataSourceForWebLogin", string.Empty); } }
        /// <summary>The Windows directory (WindowsAuthentication.DirectoryType: 1 LDAP, 2 WinNT; 0 unset) the Windows users and groups are read from.</summary>
        public static int AuthWinDirectoryType { get { return GetInt("AuthWinDirectoryType", 0); } }
        /// <summary>The Basic/Digest module signs users in when its section is enabled (DVWEBSiteConfig's b and c modes).</summary>
        public static bool UseCustomAuthentication { get { return GetBool("UseCustomAuthentication", CustomAuthenticationSectionEnabled); } }
        private static bool CustomAuthenticationSectionEnabled
        {
            get
            {
                var section = ConfigurationManager.GetSection("ZalviRoAuthentication") as CustomAuthenticationSection;
                return section != null && section.Enabled;
            }
        }
        public static bool UsePostWindowsAuthenticate { get { return GetBool("UsePostWindowsAuthenticate", false); } }
        public static bool SearchWindowsGroupsInAD { get { return GetBool("SearchWindowsGroupsInAD", false); } }
        public static bool DoNotShowWindowsGroups { get { return GetBool("DoNotShowWindowsGroups", false); } }
        public static bool EnableReverseProxySupport { get { return GetBool("EnableReverseProxySupport", false); } }
        public static bool MiscShortcutsAllowedInZalviRoAuthent { get { return GetBool("MiscShortcutsAllowedInZalviRoAuthent", false); } }

        /// <summary>Minutes a user access licence (UAL) is held without a request.</summary>
        public static int UALTimeout { get { return GetInt("UALTimeout", 20); } }
        /// <summary>Days the navigation cookies (language, theme...) and the ID cookies live.</summary>
        public static int CookieTimeoutNav { get { return GetInt("CookieTimeoutNav", 365); } }
        public static int CookieTimeoutIDs { get { return GetInt("CookieTimeoutIDs", 30); } }
        /// <summary>Minutes the engine's connection cookie (D7CookieID) lives.</summary>
        public static int D7CookieTimeout { get { return GetInt("D7CookieTimeout", 20); } }
        public static int SessionTimeoutInMinutes { get { return GetInt("SessionTimeoutInMinutes", 20); } }
        /// <summary>Whether the sessions are kept out of the site's process (sessionState mode of web.config other than InProc).</summary>
        public static bool NotInProcessSession
        {
            get { return ((System.Web.Configuration.SessionStateSection)ConfigurationManager.GetSection("system.web/sessionState")).Mode != SessionStateMode.InProc; }
        }
        public static string SessionTimeoutPage { get { return GetAppSettingValue("SessionTimeoutPage", "~/SessionTimeout.aspx"); } }

        // the licence's options come from the licence the security server holds (none held: none granted), no setting
        private static bool IsLicenceHeld { get { return DVLicense.GetLicenseType() != cert_dataset_edition.none; } }
        public static bool IsLicenceReporting { get { return IsLicenceHeld; } }
        public static bool IsLicenceScheduledTasks { get { return IsLicenceHeld; } }
        public static bool IsLicenceOData { get { return IsLicenceHeld; } }
        public static bool IsVelrabexOEM { get { return GetBool("IsVelrabexOEM", false); } }
        public static string ProductName { get { return GetAppSettingValue("ProductName", "Web Portal"); } }
        // the access key of the /Metrics handlers (encrypted for the machine; none: administrators only)
        public static string MetricsAccessKey { get { return GetAppSettingValue("MetricsAccessKey", string.Empty); } }
        public static string HomeDashboard { get { return GetAppSettingValue("HomeDashboard", string.Empty); } }
        public static bool EnableSecure { get { return GetBool("EnableSecure", true); } }
        public static bool EnableMenuBuilder { get { return GetBool("EnableMenuBuilder", true); } }

        public static bool ShowAuthenticationInfoInCurrentUserControl { get { return GetBool("ShowAuthenticationInfoInCurrentUserControl", false); } }
        public static bool EnablePBIXFileDisplay { get { return GetBool("EnablePBIXFileDisplay", false); } }
        /// <summary>How many of the newest output folders the purge of the output folder keeps.</summary>
        public static int PurgeDirKeepLast { get { return GetInt("PurgeDirKeepLast", 10); } }
        /// <summary>The QlikView script lines of a shortcut: one per parameter, then the load of the data URL.</summary>
        public static string QlikView_Param { get { return GetAppSettingValue("QlikView_Param", "LET ZALVIRO_PNAME = Input('ZALVIRO_PTITLE', 'ZALVIRO_PTITLE');\\n"); } }
        public static string QlikView_Exec { get { return GetAppSettingValue("QlikView_Exec", "LOAD * FROM [ZALVIRO_URL] (html, utf8, embedded labels, table is @1);\\n"); } }

        /// <summary>The number formats of the portal's languages (a parameter may be typed in any of them).</summary>
        public static IEnumerable<System.Globalization.NumberFormatInfo> NumberSeparatorsList
        {
            get { return Languages.Select(l => System.Globalization.CultureInfo.GetCultureInfo(l).NumberFormat); }
        }

        /// <summary>When the task lists were last reloaded (/LastSectionsUpdate.ashx answers it).</summary>
        public static DateTime LastTasksUpdate { get; set; }

        /// <summary>The report engine's subscriber of a session is named after the session.</summary>
        public static string GetVEMSubscriberID(string sessionID)
        {
            return "DVWEB_" + sessionID;
        }

        public static int GridPageSize { get { return GetInt("GridPageSize", 20); } }
        public static bool AutoResizeGridPageSize { get { return GetBool("AutoResizeGridPageSize", true); } }

        /// <summary>The runs' outputs: a folder of the site by default, so the display links them (DWDisplay.GetHttpUrl).</summary>
        public static string TempFolder { get { return GetAppSettingValue("TempFolder", HttpRuntime.AppDomainAppPath == null ? Path.GetTempPath() : Path.Combine(HttpRuntime.AppDomainAppPath, "Temp")); } }
        public static string PubFolder { get { return GetAppSettingValue("PubFolder", Path.Combine(Path.GetTempPath(), "pub")); } }
        public static string ThumbFolder { get { return GetAppSettingValue("ThumbFolder", Path.Combine(Path.GetTempPath(), "thumbnails")); } }

        public static string DefaultTheme { get { return GetAppSettingValue("DefaultTheme", "Default"); } }
        /// <summary>The language codes offered (appSetting "Languages", comma separated).</summary>
        public static IEnumerable<string> Languages
        {
            get { return GetAppSettingValue("Languages", "en-US,fr-FR").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()); }
        }

        /// <summary>The themes: the folders of ~/App_Themes (the default one first when asked).</summary>
        public static string[] Themes(bool defaultFirst)
        {
            string folder = HttpContext.Current == null ? null : HttpContext.Current.Server.MapPath("~/App_Themes");
            string[] themes = folder != null && Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(s => s).ToArray() : new string[0];
            return defaultFirst ? themes.OrderBy(s => s == DefaultTheme ? 0 : 1).ToArray() : themes;
        }

        public static string RSSTitle { get { return GetAppSettingValue("RSSTitle", ProductName); } }
        public static string RSSDescription { get { return GetAppSettingValue("RSSDescription", string.Empty); } }
        public static string RSSCopyright { get { return GetAppSettingValue("RSSCopyright", string.Empty); } }
        public static string RSSTimeToLive { get { return GetAppSettingValue("RSSTimeToLive", "60"); } }
        public static string RSSFeedsPageSize { get { return GetAppSettingValue("RSSFeedsPageSize", "10"); } }
        /// <summary>The days of feeds the RSS page's purge keeps, until the user picks his own.</summary>
        public static int PurgeDBKeepLast { get { return GetInt("PurgeDBKeepLast", 30); } }
        public static string RSSFeedsDisplayTopN { get { return GetAppSettingValue("RSSFeedsDisplayTopN", "5"); } }

        /// <summary>Characters of the sign-in check code; 0 leaves the check code out.</summary>
        public static int CheckCodeLength { get { return GetInt("CheckCodeLength", 0); } }
        public static string CheckCodeCharSet { get { return GetAppSettingValue("CheckCodeCharSet", "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"); } }
        public static string CheckCodeFont { get { return GetAppSettingValue("CheckCodeFont", "Arial"); } }
        public static int CheckCodeFontSize { get { return GetInt("CheckCodeFontSize", 14); } }

        #endregion

        #region sessions and licence

        /// <summary>Mobile devices get the touch style and no frame set.</summary>
        public static bool IsHandledDevice(string userAgent)
        {
            return userAgent != null && Regex.IsMatch(userAgent, GetAppSettingValue("HandledDevices", "iPhone|iPad|iPod|Android|Mobile"), RegexOptions.IgnoreCase);
        }

        public static void RedirectToSessionTimeoutPage(HttpResponse response)
        {
            response.Redirect(SessionTimeoutPage, true);
        }

        public static void RedirectToLicenseIssuePage(HttpResponse response, string licenseResult)
        {
            response.Redirect(SessionTimeoutPage + "?" + DVQS.UALKey + "=" + HttpUtility.UrlEncode(licenseResult), true);
        }

        /// <summary>A post back in a session that no longer holds its user goes to the time-out page.</summary>
        public static void ManageNewSession(HttpSessionState session, HttpResponse response)
        {
            if (session == null || session.IsNewSession || session[DWState._DVUser] == null)
                RedirectToSessionTimeoutPage(response);
        }

        public static bool CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext context, DVUser dvUser)
        {
            return CheckUALAndRedirectToLicenseIssuePageIfRequired(context, dvUser, true);
        }

        /// <summary>
        /// Takes or renews the signed-in user's access licence; when the server refuses, sends the
        /// browser to the page that shows why and answers true.
        /// </summary>
        public static bool CheckUALAndRedirectToLicenseIssuePageIfRequired(HttpContext context, DVUser dvUser, bool updateUAL)
        {
            if (dvUser == null || dvUser.User == null || !updateUAL)
                return false;

            string result = DVLicense.SetSecureUserAccessLicenseWP(UALTimeout, DVLicense.ual_lictype.EBIS, dvUser.User, dvUser.UserHostAddress, context.Session.SessionID, dvUser.LeoCnxID);
            if (string.IsNullOrEmpty(result))
                return false;

            RedirectToLicenseIssuePage(context.Response, result);
            return true;
        }

        /// <summary>An error of a partial post back, with the page it came from.</summary>
        public class AsyncPostBackErrorException : Exception
        {
            public AsyncPostBackErrorException(Exception inner) : base(inner == null ? "Asynchronous post back error" : inner.Message, inner) { }
            public Uri Url { get; set; }
        }

        #endregion

        /// <summary>The site's own support contact (appSettings Support*), what a plain user's support page shows.</summary>
        public static SupportInfo GetInternalSupportInfos()
        {
            return new SupportInfo
            {
                Company = GetAppSettingValue("SupportCompany", string.Empty),
                Address = GetAppSettingValue("SupportAddress", string.Empty),
                Phone = GetAppSettingValue("SupportPhone", string.Empty),
                Contact = GetAppSettingValue("SupportContact", string.Empty),
                Mail = GetAppSettingValue("SupportMail", string.Empty),
                WebSite = GetAppSettingValue("SupportWebSite", string.Empty)
            };
        }

        /// <summary>The maker's product news and the support details (Support.aspx, the users' RSS), refreshed in the background.</summary>
        public static readonly DWNewsFeedCache NewsFeedCache = new DWNewsFeedCache();

        protected void Application_Start(object sender, EventArgs e)
        {
            // the metrics (108) report this worker process under "dvweb": they read its pid here
            using (var key = global::Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DataSet\Dynamic Data Web\General"))
            {
                key.SetValue("dvweb_w3wp", System.Diagnostics.Process.GetCurrentProcess().Id);
            }

            DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper = EnableReverseProxySupport ? new ReverseProxyHelper() : new FakeReverseProxyHelper();

            // key of the cookies DWCookie encrypts (UID), new at each start
            using (var aes = Aes.Create())
            {
                Application["RMKey"] = aes.Key;
                Application["RMIV"] = aes.IV;
            }

            NewsFeedCache.StartUpdateThread();
        }

        protected void Application_End(object sender, EventArgs e)
        {
            NewsFeedCache.StopUpdateThread();
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            // the connection ID under which the services log this session's calls
            DWState.LeoCnxID = Guid.NewGuid().ToString("N");
            Session["IDVWEBPropertiesForCustomAuthentication"] = new PropertiesForCustomAuthentication();
        }

        protected void Session_End(object sender, EventArgs e)
        {
            DVUser dvUser = Session[DWState._DVUser] as DVUser;
            if (dvUser != null && dvUser.User != null)
                DVLicense.RemoveSecureUserAccessLicense(dvUser.User, Session.SessionID);
        }
    }
}
