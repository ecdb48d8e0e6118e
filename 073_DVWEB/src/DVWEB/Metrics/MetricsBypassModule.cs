using System;
using System.Security.Principal;
using System.Web;

namespace DVWEB.Metrics
{
	// Normally unauthenticated requests to HttpHandlers (like the ones under /Metrics) would be redirected to the Login page. This is OK, because in practice, the request is a JavaScript XHR, and a redirection - even to a login page - would be followed transparently by the XmlHttpRequest, and the resulting HTML of the Login.aspx page returned to the javascript caller as the response text
	// Our Javascript code, on the other hand, does not understand HTML, and would ignore an XMLHttpRequest that failed to return a 200 OK response.
	// This HttpModule provides an alternative, short of tediously putting byPassAuth in every custom ASHX handler
	// the only problem is we have to make this work, and interfere minimally with the application's authentication
	public class MetricsBypassModule : IHttpModule
	{
		/// <summary>
		/// PostAuthenticateRequest runs after authentication and before authorization. The
		/// principal set here is what URL authorization checks.
		/// </summary>
		public void Init(HttpApplication context)
		{
			context.PostAuthenticateRequest += (s, e) =>
			{
				HttpApplication app = (HttpApplication)s;

				// Request.Path includes the application's virtual directory, so this matches only
				// when the site runs at the root. The prefix test also matches paths such as
				// "/MetricsX".
				if (app.Request.Path.StartsWith("/Metrics", StringComparison.OrdinalIgnoreCase))
				{
					// A GenericIdentity with a non-empty name reports IsAuthenticated as true, so
					// requests under /Metrics are not redirected to the login page.
					app.Context.User = new GenericPrincipal(new GenericIdentity("anonymous-metrics-user"), new string[]{});
				}
			};
		}

		public void Dispose()
		{
		}
	}
}
