using System;
using System.Web;
using DVBLL.DVBLL_Global;

namespace ZalviRo
{
    /// <summary>
    /// The client's address and the URI it asked for, through the site's reverse-proxy helper
    /// (DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper).
    /// </summary>
    public static class ZalviroUri
    {
        public static string GetUserHostAddress(HttpRequest request)
        {
            return DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(request);
        }

        public static Uri RebuildOriginalUri(HttpRequest request, Uri uri)
        {
            return DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.RebuildOriginalUri(request, uri);
        }

        public static Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request)
        {
            return DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUriToUseToBuildSchemeUserPasswordHostAndPort(request);
        }

        /// <summary>The URL without its user and password ("http://u:p@h/a/b.xml" gives "http://h/a/b.xml").</summary>
        public static string GetSchemeUserPaswordHostPortAndPath(string url)
        {
            var uri = new UriBuilder(url) { UserName = string.Empty, Password = string.Empty };
            return uri.Uri.ToString();
        }

        /// <summary>"scheme://[user[:password]@]host[:port]" of the URI the client used.</summary>
        public static string GetSchemeUserPasswordHostAndPort(this HttpRequest request)
        {
            return GetUriToUseToBuildSchemeUserPasswordHostAndPort(request).GetLeftPart(UriPartial.Authority);
        }

        /// <summary>"scheme://[user[:password]@]host[:port]" of that URI.</summary>
        public static string GetSchemeUserPasswordHostAndPort(Uri uri)
        {
            return uri.GetLeftPart(UriPartial.Authority);
        }
    }
}
