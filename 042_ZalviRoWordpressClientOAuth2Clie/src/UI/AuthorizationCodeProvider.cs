using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ZalviRo.Wordpress.Client.OAuth2Client.Tokens;

namespace ZalviRo.Wordpress.Client.OAuth2Client.UI
{
	/// <summary>
	/// Signs the user in with the system browser: opens the site's authorize page (or the login
	/// page given, which goes on to it) and waits for the redirect on a loopback HttpListener, whose
	/// query holds the code.
	/// </summary>
	public class AuthorizationCodeProvider : IAuthorizationCodeProvider
	{
		public bool AlwaysForceLogin { get; set; }
		public string RedirectUri { get; set; }

		/// <summary>How long the browser sign-in may take.</summary>
		public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(5);

		public string GetCode(OAuthClient oauthClient, string scope, bool forceLogin = false)
		{
			return GetCode(oauthClient, scope, forceLogin, null);
		}

		public string GetCode(OAuthClient oauthClient, string scope, string wpLoginPage)
		{
			return GetCode(oauthClient, scope, AlwaysForceLogin, wpLoginPage);
		}

		private string GetCode(OAuthClient oauthClient, string scope, bool forceLogin, string wpLoginPage)
		{
			if (RedirectUri == null)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				RedirectUri = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
				probe.Stop();
			}
			var state = Guid.NewGuid().ToString("N");
			var url = oauthClient.BuildAuthorizeUrl(scope, RedirectUri, state, forceLogin || AlwaysForceLogin);
			if (!string.IsNullOrWhiteSpace(wpLoginPage))
				url = wpLoginPage + (wpLoginPage.Contains("?") ? "&" : "?") + "redirect_to=" + Uri.EscapeDataString(url);
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add(RedirectUri);
				listener.Start();
				var contextTask = listener.GetContextAsync();
				Process.Start(url);
				if (!contextTask.Wait(Timeout))
					throw new OAuthException("The sign-in was not completed in time.");
				var context = contextTask.Result;
				var buffer = Encoding.UTF8.GetBytes("<html><body>Please return to the app.</body></html>");
				context.Response.ContentLength64 = buffer.Length;
				context.Response.OutputStream.Write(buffer, 0, buffer.Length);
				context.Response.Close();
				var query = context.Request.QueryString;
				if (query["state"] != state || string.IsNullOrWhiteSpace(query["code"]))
					throw new OAuthException("The sign-in was refused.") { Error = query["error"] ?? "invalid_state", ErrorDescription = query["error_description"] };
				return query["code"];
			}
		}
	}
}
