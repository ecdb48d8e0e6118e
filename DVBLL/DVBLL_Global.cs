using ZalviRo.Web.Protocol.Http;

namespace DVBLL.DVBLL_Global
{
    /// <summary>
    /// What the portal's Global hands to the business layer at start: the helper that finds the
    /// client's address (behind a trusted reverse proxy when the site enables it).
    /// </summary>
    public static partial class DVWEBGlobalPropertiesForDVBLL
    {
        private static IReverseProxyHelper _reverseProxyHelper = new FakeReverseProxyHelper();

        public static IReverseProxyHelper Global_ReverseProxyHelper
        {
            get { return _reverseProxyHelper; }
            set { _reverseProxyHelper = value ?? new FakeReverseProxyHelper(); }
        }
    }
}
