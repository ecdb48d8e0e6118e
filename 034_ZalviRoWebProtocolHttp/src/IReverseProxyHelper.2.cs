/*
 * Contract for finding the client address, forwarded protocol and host, and the request URI when a
 * request may have come through a reverse proxy. Each overload with an out reverseProxyDetected
 * also reports whether a proxy was seen.
 */
namespace ZalviRo.Web.Protocol.Http {
    using System;
    using System.Net.NetworkInformation;
    using System.Web;

    public interface IReverseProxyHelper {
        string GetUserHostAddress(HttpRequest request, out bool reverseProxyDetected);
        string GetUserHostAddress(HttpRequest request);
        bool GetForwardedProtocolAndHost(HttpRequest request, out string forwardedProtocol, out string forwardedHost);
        Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request, out bool reverseProxyDetected);
        Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request);
        /// <summary>
        /// Takes the request together with a Uri and returns a Uri built from both.
        /// </summary>
        Uri RebuildOriginalUri(HttpRequest request, Uri uri);
    }
}
