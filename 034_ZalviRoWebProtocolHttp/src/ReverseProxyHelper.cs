using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ZalviRo.Web.Protocol.Http
{
    public class ReverseProxyHelper : IReverseProxyHelper
    {
        private const string X_Forwarded_Host = "X-Forwarded-Host";
        private const string X_Forwarded_Proto = "X-Forwarded-Proto";
        private const string X_Forwarded_For = "X-Forwarded-For";

        public IList<string> TrustedProxies { get; set; }
        /// <summary>
        /// Keyed by source IP and never evicted. Results already cached ignore later changes to
        /// TrustedProxies.
        /// </summary>
        private ConcurrentDictionary<string, bool> _mapIPToXForwardedHeadersTrusted = new ConcurrentDictionary<string, bool>();

        public ReverseProxyHelper()
            : base() {

            // This virtual call runs before a derived constructor body, so an override cannot rely
            // on fields that constructor sets.
            TrustedProxies = GetTrustedProxies();
        }

        /// <summary>
        /// Returns the patterns of the proxies whose x-forwarded-* headers
        /// are trusted; the default "*" trusts everybody.
        /// xff means x-forwarded-for...
        /// 
        /// xff headers are dangerous: a client may deliberately send
        /// a bogus xff header, so the X-Forwarded-For received will contain:
        /// 
        /// deliberate_bogus_value, client_ip
        /// </summary>
        /// <returns></returns>
        protected virtual IList<string> GetTrustedProxies()
        {
            return _defaultTrustedProxies;
        }

        /// <summary>
        /// Retrieve the first of the comma separated values of a
        /// x-forwarded-* header; in x-forwarded-for the first of the strings
        /// is the client, following pass through proxies...
        /// </summary>
        private static string SplitCommasAndGetFirstString(string s)
        {
            if (String.IsNullOrWhiteSpace(s))
                return string.Empty;

            // Empty entries are dropped and entries are not trimmed. ",a, b" gives "a"; " a,b"
            // gives " a".
            string[] items = s.Split(_commas, StringSplitOptions.RemoveEmptyEntries);

            return items.Length > 0 ? items[0] : string.Empty;
        } // private static string SplitCommasAndGetFirstString(...

        /// <summary>
        /// Checks whether the given IP matches one of the trusted proxies
        /// patterns for x-forwarded- headers.
        /// </summary>        
        private bool DoAreXForwardedHeadersTrusted(string sourceIP)
        {
            foreach (string IPMatch in TrustedProxies)
            {
                // '*' matches any run of characters and '?' a single character; the default "*"
                // matches every address.
                if (ZalviRo.Core.Strings.Extensions.Like(sourceIP, IPMatch, '*', '?'))
                    return true;
            }

            return false;
        } // private bool DoAreXForwardedHeadersTrusted(string sourceIP)

        /// <summary>
        /// Checks whether the given IP is in a trusted range for x-forwarded-
        /// headers. If that is the case, here the result is cached in order
        /// to reduce time consumption.
        /// Note that threading management of _mapIPToXForwardedHeadersTrusted
        /// is naïvely assumed to be correct.
        /// </summary>
        private bool AreXForwardedHeadersTrusted(string sourceIP)
        {

            bool result;

            // Two threads may compute the same IP at once. Both store the same value, since the
            // result depends only on sourceIP and TrustedProxies.
            if (!_mapIPToXForwardedHeadersTrusted.TryGetValue(sourceIP, out result))
            {
                result = DoAreXForwardedHeadersTrusted(sourceIP);
                _mapIPToXForwardedHeadersTrusted[sourceIP] = result;
            }

            return result;
        } // private bool AreXForwardedHeadersTrusted(string sourceIP)


        /// <summary>
        /// Retrieves the IP address of the request. Detects reverse
        /// proxies and uses the x-forwarded-for header to get the
        /// address of the requester.
        /// </summary>
        public string GetUserHostAddress(HttpRequest request, out bool reverseProxyDetected)
        {
            string result;

            if (AreXForwardedHeadersTrusted(request.UserHostAddress))
            {
                reverseProxyDetected = true;

                result = SplitCommasAndGetFirstString(request.Headers[X_Forwarded_For]);

                // A trusted source without an X-Forwarded-For header falls back to the socket
                // address but still reports a proxy.
                if (String.IsNullOrWhiteSpace(result))
                    result = request.UserHostAddress;

            }
            else
            {
                reverseProxyDetected = false;
                result = request.UserHostAddress;
            }

            return result;
        } // GetUserHostAddress(HttpRequest request, out bool reverseProxyDetected)

        public string GetUserHostAddress(HttpRequest request)
        {
            bool dummy;
            return GetUserHostAddress(request, out dummy);
        }

        /// <summary>
        /// Retrieves the protocol and host used from the requester
        /// in the request.
        /// There are no exceptions: the only concern for clients is the fact 
        /// host and protocol are empty, returning false also in this case.
        /// </summary>
        public bool GetForwardedProtocolAndHost(HttpRequest request, out string forwardedProtocol, out string forwardedHost)
        {
            if (AreXForwardedHeadersTrusted(request.UserHostAddress))
            {
                forwardedHost = SplitCommasAndGetFirstString(request.Headers[X_Forwarded_Host]);
                forwardedProtocol = SplitCommasAndGetFirstString(request.Headers[X_Forwarded_Proto]);
            }
            else
            {
                forwardedHost = String.Empty;
                forwardedProtocol = String.Empty;
            }


            // Both headers are required: with only one, this returns false, though both outs keep
            // what was read.
            if (!String.IsNullOrWhiteSpace(forwardedHost) && !String.IsNullOrWhiteSpace(forwardedProtocol))
            {
                // here the client see a protocol and an host different
                // from ones closer to the web server which provides the 
                // request od the client.
                return true;
            }
            else return false;

        } // public bool GetForwardedProtocolAndHost(HttpRequest request, out string forwardedProtocol, out string forwardedHost)


        public Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request, out bool reverseProxyDetected)
        {
            Uri result;

            reverseProxyDetected = GetForwardedProtocolAndHost(request, out string forwardedProtocol, out string forwardedHost);

            if (reverseProxyDetected)
            {
                // The host may carry a port, for example "https" and "example.org:8443". A value
                // that does not form a URI makes the Uri constructor throw UriFormatException.
                result = new Uri(forwardedProtocol + "://" + forwardedHost);
            }
            else
                result = request.Url;

            return result;
        }

        public Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request)
        {
            bool dummy;
            return GetUriToUseToBuildSchemeUserPasswordHostAndPort(request, out dummy);
        }


        /// <summary>
        ///  This method is to be used when we are passing across a reverse proxy:
        /// the given uri is rebuilt with the scheme, user info, host and port the
        /// requester used (as reported by the x-forwarded-* headers), keeping
        /// its path and query.
        /// 
        /// For example
        ///      uri   = http://x.x.x.x:80/ccc.jsf
        ///      forwarded protocol and host = https, localhost
        ///      ---->   https://localhost/ccc.jsf
        /// 
        /// When no reverse proxy is detected the uri is returned as is.
        /// </summary>
        public Uri RebuildOriginalUri(HttpRequest request, Uri uri)
        {
            Uri result;

            Uri u = GetUriToUseToBuildSchemeUserPasswordHostAndPort(request, out bool reverseProxyDetected);

            if (reverseProxyDetected)
            {
                // rebuild URI considering the protocol, host and port from the x-forwarded-* headers
                // instead which from the url of the request.
                var userOrPassword = (u.UserInfo == String.Empty ? String.Empty : "@");

                string uriBase = (u.Scheme + Uri.SchemeDelimiter + u.UserInfo + userOrPassword + u.Authority);

                // PathAndQuery starts with "/", so a trailing slash here would double it.
                if (uriBase.EndsWith("/"))
                    uriBase = uriBase.Substring(0, uriBase.Length - 1);

                result = new Uri(uriBase + uri.PathAndQuery);


            }
            else
            {
                result = uri;
            }

            return result;
        }

        static char[] _commas = new char[] { ',' };
        static List<string> _defaultTrustedProxies = new List<string>() { "*" };
    }
}
