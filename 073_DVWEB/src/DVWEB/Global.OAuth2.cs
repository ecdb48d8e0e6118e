using DVWEB.oauth2;

namespace DVWEB
{
    /// <summary>The application's OAuth2 pieces: the oauth2_* settings and the tokens the token endpoint gives.</summary>
    public partial class Global
    {
        private static readonly OAuth2GlobalProperties _oAuth2GlobalProperties = new OAuth2GlobalProperties();
        private static readonly TokensAndCodesCache _tokensCache = new TokensAndCodesCache();

        public static DVBLL.OAuth2.IOAuth2GlobalProperties OAuth2GlobalProperties { get { return _oAuth2GlobalProperties; } }

        /// <summary>The bearer tokens of /oauth2/token.ashx and the Windows users they stand for.</summary>
        public static TokensAndCodesCache TokensCache { get { return _tokensCache; } }

        static Global()
        {
            DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_OAuth2GlobalProperties = _oAuth2GlobalProperties;
            // the pages that take a bearer token of the token endpoint instead of a signed-in user, under the site's
            // virtual path as the ASP.NET host gives it (read without System.Web, whose start would take over the
            // configuration of a program that is no site)
            string site = ((System.AppDomain.CurrentDomain.GetData(".appVPath") as string) ?? "/").TrimEnd('/') + "/";
            foreach (string page in GetAppSettingValue("OAuth2BearerPages", "~/oauth2/TestAfterLogin.aspx").Split(new[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries))
                OAuth2HttpModule.AddHandlePage(page.Trim().StartsWith("~/") ? site + page.Trim().Substring(2) : page.Trim());
        }

        public static bool DisableOAuth2HttpModule { get { return GetBool("DisableOAuth2HttpModule", false); } }
    }
}
