/*
 * Sends the browser to an RSS link and records that the user opened that feed. It takes url and
 * rssId from the query string and acts only when one of the user's feed rows matches both values.
 * Otherwise it returns an empty text/plain response.
 */
namespace DVWEB
{
    using DVBLL;
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;


    public class openRss : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            NameValueCollection reqParams = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());

            String url = reqParams.Get("url");
            String rssId = reqParams.Get("rssId");

            // only to the link of one of the user's feeds, as RSSFeedsControl lists them
            if (url != null && rssId != null
                && DWRSSItems.GetRSSFeeds().Rows.Cast<System.Data.DataRow>().Any(row => row["RssID"].ToString() == rssId && row["Link"].ToString() == url))
            {
                // The visit is recorded before Redirect, which by default ends the response.
                DWRSSItems.BrowseRSSFeed(Convert.ToInt32(rssId), DWState.DVUser.User);
                context.Response.Redirect(url);
            }

        }

        /// <summary>
        /// False, so ASP.NET creates a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }

}
