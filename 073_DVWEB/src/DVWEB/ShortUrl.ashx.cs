/*
 * Resolves a temporary short URL to its long form. The full request URL, trimmed and lowercased,
 * is looked up in Global.TempShortUrlCache. A hit answers with a permanent redirect, and a miss
 * answers with a 400 HTML page.
 */
using System;
using System.Web;
using System.Net;

namespace DVWEB
{
    public class ShortUrl : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {

            HttpRequest request = context.Request;
            HttpResponse response = context.Response;

            try
            {
                // In all HTTP Methods, Hosts and Internet Connections (via proxy for example) 

                string shortUrl = request.Url.ToString().Trim().ToLower();

                // The key includes scheme, host, path and query, so a stored entry matches only if
                // it has this same lowercased full-URL form.
                string longUrl = Global.TempShortUrlCache.LookupShortUrl(shortUrl);

                if (longUrl == null)
                {
                    // The URL is HTML-encoded before it is placed into the not-found page.
                    string html = string.Format(Resources.Menus.Share_TempShortUrlNotFound, HttpUtility.HtmlEncode(shortUrl));
                    response.ContentType = "text/html; charset=utf-8";
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    response.Write(html);                    
                }
                else
                {
                    // RedirectPermanent sends a 301 status, which browsers may cache.
                    response.RedirectPermanent(longUrl);
                }
            }
            catch (Exception)
            {
               throw;
            }
        }
       
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
