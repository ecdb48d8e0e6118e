/*
 * IReverseProxyHelper that assumes no reverse proxy. The client address and URL come straight from
 * the HttpRequest, every detection flag is false, forwarded protocol and host are empty, and
 * RebuildOriginalUri returns the uri unchanged.
 */
using System;
using System.Web;

namespace ZalviRo.Web.Protocol.Http
{
	public class FakeReverseProxyHelper : IReverseProxyHelper
	{
		public string GetUserHostAddress(HttpRequest request, out bool reverseProxyDetected)
		{
			reverseProxyDetected = false;
			return request.UserHostAddress;
		}

		public string GetUserHostAddress(HttpRequest request)
		{
			return request.UserHostAddress;
		}

		public bool GetForwardedProtocolAndHost(HttpRequest request, out string forwardedProtocol, out string forwardedHost)
		{
			forwardedHost = string.Empty;
			forwardedProtocol = string.Empty;
			// false means no forwarded values were found.
			return false;
		}

		public Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request, out bool reverseProxyDetected)
		{
			reverseProxyDetected = false;
			return request.Url;
		}

		public Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort(HttpRequest request)
		{
			return request.Url;
		}

		public Uri RebuildOriginalUri(HttpRequest request, Uri uri)
		{
			return uri;
		}
	}
}
