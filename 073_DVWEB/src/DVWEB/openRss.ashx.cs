/*
 * Records a visit to an RSS feed link and then redirects to it, but only when the url and rssId
 * query values together match one row from DWRSSItems.GetRSSFeeds(). Any other request gets an
 * empty text/plain response.
 */
using System;
using System.Web;
using System.Collections.Specialized;
using System.Linq;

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
                   

            // only to the link of one of the user's feeds, as RSSFeedsControl lists them
            if (urlPost != null && rssId != null
                && DWRSSItems.GetRSSFeeds().Rows.Cast<System.Data.DataRow>().Any(row => row["RssID"].ToString() == rssId && row["Link"].ToString() == urlPost))
            {
                // The visit is logged before redirecting because Response.Redirect(url) ends the
                // response.
                DWRSSItems.BrowseRSSFeed(Convert.ToInt32(rssId), DWState.DVUser.User);
                context.Response.Redirect(urlPost);
            }
        }
       
        public bool IsReusable
        {
            get
            {
                // ASP.NET creates a new handler instance for each request.
                return false;
            }
        }
    }
}
