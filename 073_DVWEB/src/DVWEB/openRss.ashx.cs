using System;
using System.Web;
using System.Collections.Specialized;

namespace DVWEB
{
    public class openRss : IHttpHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {

            context.Response.ContentType = "text/plain";

            NameValueCollection qs = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
            string urlPost      = qs.Get("url");
            string rssId        = qs.Get("rssId");
                   

            // Both "url" and "rssId" are required; otherwise the reply is an empty text body.
            if (urlPost != null && rssId != null)
            {
                // rssId must be an integer or Convert.ToInt32 throws. The read is recorded before
                // the redirect, which ends the response.
                DWRSSItems.BrowseRSSFeed(Convert.ToInt32(rssId), DWState.DVUser.User);
                context.Response.Redirect(urlPost);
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
