using ZalviRo.OAuth2.Client.TokensManager;

namespace DVBLL.DVBLL_Global
{
    public static partial class DVWEBGlobalPropertiesForDVBLL
    {
        /// <summary>The site's Power BI token manager (the site's Global hands it on): the tokens of each session.</summary>
        public static TokenManager Global_PowerBITokenManager { get; set; }
    }
}
