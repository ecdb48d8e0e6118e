using DVBLL.OAuth2;

namespace DVBLL.DVBLL_Global
{
    public static partial class DVWEBGlobalPropertiesForDVBLL
    {
        /// <summary>The site's oauth2_* settings (the site's Global hands them on).</summary>
        public static IOAuth2GlobalProperties Global_OAuth2GlobalProperties { get; set; }
    }
}
