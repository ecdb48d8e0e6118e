// Stand-in for the maker's shop and subscription site (its OAuth2 server and subscription API, used
// by 042/044), which can't be had here. It is a licence server, so it always refuses: the authorize
// page sends the browser back with error=access_denied, the token endpoint answers 400
// invalid_grant to every grant, and every API call (/oauth/me, the subscription and user-info
// scripts, wp-json users) answers 403 not_subscribed. An HttpListener on 127.0.0.1 (free port);
// point OAuthClient at Host/Port with the scheme "http" (or the WordpressOAuth2* appSettings).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Stubs.SubscriptionSite
{
    public class SubscriptionSite : LocalHttpServer
    {
        public string Host => "127.0.0.1";
        /// <summary>How many requests were refused.</summary>
        public int Refused { get; private set; }

        public SubscriptionSite() : base(0)
        {
            Start();
        }

        protected override void Handle(HttpListenerContext context)
        {
            try { Answer(context); }
            catch (Exception) { }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var response = context.Response;
            Refused++;
            if (path == "/oauth/authorize")
            {
                var redirect = context.Request.QueryString["redirect_uri"];
                if (redirect != null)
                {
                    response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "error=access_denied&error_description=" +
                        Uri.EscapeDataString("No subscription.") + "&state=" + Uri.EscapeDataString(context.Request.QueryString["state"] ?? string.Empty));
                    response.Close();
                    return;
                }
            }
            int status;
            JObject body;
            if (path == "/oauth/token")
            {
                status = 400;
                body = new JObject { ["error"] = "invalid_grant", ["error_description"] = "No subscription: every grant is refused." };
            }
            else
            {
                status = 403;
                body = new JObject
                {
                    ["code"] = 403,
                    ["content_type"] = "application/json",
                    ["result"] = new JObject { ["error"] = "not_subscribed", ["error_description"] = "No subscription." },
                };
            }
            var bytes = Encoding.UTF8.GetBytes(body.ToString());
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
