/*
 * Builds the base URI of the running site from a host name, the application's virtual path, a
 * scheme and a port. When it is built from a request, the host comes from the SERVER_NAME server
 * variable and the scheme and port come from the request URL.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Hosting;

namespace ZalviRo.Web
{
  public class ZalviRoWebUtilities
  {
    public static UriBuilder BuildCurrentSiteUriBuilder(HttpRequest request)
    {
      return BuildCurrentSiteUriBuilder(request.ServerVariables, request.Url.Scheme, request.Url.Port);
    }

    public static UriBuilder BuildCurrentSiteUriBuilder(NameValueCollection serverVariables, string scheme = "http", int port = 80)
    {
      return BuildServerSiteUriBuilder(GetWebServerName(serverVariables), HostingEnvironment.ApplicationVirtualPath, scheme, port);
    }

    public static string GetWebServerName(NameValueCollection serverVariables)
    {
      return serverVariables["SERVER_NAME"];
    }

    public static int GetWebServerPort(NameValueCollection serverVariables)
    {
      // Throws if SERVER_PORT is missing or not numeric.
      return int.Parse(serverVariables["SERVER_PORT"]);
    }

    public static Uri BuildServerSiteUri(
        string hostName,
        string virtualPath,
        string schemeName = "http",
        int port = 80)
    {
      return BuildServerSiteUriBuilder(hostName, virtualPath, schemeName, port).Uri;
    }

    public static UriBuilder BuildServerSiteUriBuilder(
        string hostName,
        string virtualPath,
        string schemeName = "http",
        int port = 80)
    {
      var uri = new UriBuilder(schemeName, hostName);
      uri.Path = virtualPath;
      var schemeLower = schemeName.ToLower();
      if (("http" == schemeLower && 80 != port) || ("https" == schemeLower && 443 != port))
      {
        uri.Port = port;
      }
      return uri;
    }
  }
}
