using System;
using System.Collections.Concurrent;
using System.Web;

namespace DVWEB
{
    /// <summary>
    /// Short URLs of long portal links, kept in memory while the site runs. LookupShortUrl answers both
    /// ways: the long URL of a short one (for /ShortUrl.ashx) and the short URL already given to a long one.
    /// Short URLs are absolute, lower case: the handler looks up the request's URL in lower case.
    /// </summary>
    public class TempShortUrlCache
    {
        private readonly ConcurrentDictionary<string, string> _map = new ConcurrentDictionary<string, string>();

        public string LookupShortUrl(string url)
        {
            string found;
            return url != null && _map.TryGetValue(url, out found) ? found : null;
        }

        public string CreateShortUrl(string longUrl)
        {
            Uri uri = new Uri(longUrl);
            string shortUrl = (uri.GetLeftPart(UriPartial.Authority) + (HttpRuntime.AppDomainAppVirtualPath ?? "/").TrimEnd('/')
                + "/ShortUrl.ashx?u=" + Guid.NewGuid().ToString("N").Substring(0, 12)).ToLowerInvariant();
            _map[shortUrl] = longUrl;
            _map[longUrl] = shortUrl;
            return shortUrl;
        }
    }
}
