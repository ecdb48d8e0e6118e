/*
 * Reads the client address, scheme and host from an ASP.NET HttpRequest when a reverse proxy may
 * sit in front. Overloads with an out bool also report whether a proxy was detected.
 */
using System;
using System.Web;

namespace ZalviRo.Web.Protocol.Http {
	public interface IReverseProxyHelper {
		string GetUserHostAddress(HttpRequest request, out bool reverseProxyDetected);
		string GetUserHostAddress(HttpRequest request);
		bool GetForwardedProtocolAndHost(HttpRequest request, out string forwardedProtocol, out string forwardedHost);
		Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request, out bool reverseProxyDetected);
		Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request);
		Uri RebuildOriginalUri(HttpRequest request, Uri uri);
	}
}
