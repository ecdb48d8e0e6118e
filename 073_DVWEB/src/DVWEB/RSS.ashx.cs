 using System;
using System.Xml;
using System.Transactions;
using System.Web;
using System.Text;
using ZalviRo.Configuration.Common;
using ZalviRo.Configuration.Common.QConfig;
using ZalviRo.Configuration.Common.ExprConfig;
using ZalviRo.Core;
using DVBLL;
using ZalviRo.Data.Query;

namespace DVWEB
{
    public class RSS : IHttpHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest (HttpContext context)
        {
            context.Response.Clear();
            try
            {
                context.Response.ContentType = "text/xml";

                XmlTextWriter rss = new XmlTextWriter(context.Response.OutputStream, System.Text.Encoding.UTF8);

                rss.WriteStartDocument();
                rss.WriteStartElement("rss");
                rss.WriteAttributeString("version", "2.0");

                rss.WriteStartElement("channel");

                rss.WriteElementString("title", Global.RSSTitle);
                rss.WriteElementString("link", context.Request.Url.OriginalString);
                rss.WriteElementString("description", Global.RSSDescription);
                rss.WriteElementString("copyright", Global.RSSCopyright);
                rss.WriteElementString("ttl", Global.RSSTimeToLive);

                var RSSFeed = new DVBLL.DVRSSFeed();
                // RSSFeedsDisplayTopN must parse as an integer, else int.Parse throws and the
                // error branch runs.
                foreach (var RSSFeedItem in RSSFeed.GetRSSFeeds("__defaultZalviRoCompany", DWState.DVUser.User, DWState.DVUser.Groups, int.Parse(Global.RSSFeedsDisplayTopN)))
                {
                    rss.WriteStartElement("item");
                    rss.WriteElementString("title", RSSFeedItem.Title);
                    rss.WriteElementString("link", RSSFeedItem.Link);
                    rss.WriteElementString("description", RSSFeedItem.Description);
                    // The "R" format writes RFC 1123 text, the date form RSS 2.0 uses for pubDate.
                    rss.WriteElementString("pubDate", RSSFeedItem.PubDate.ToString("R"));
                    if (RSSFeedItem.Category != null) { rss.WriteElementString("category", RSSFeedItem.Category); }
                    if (RSSFeedItem.ImageURL != null)
                    {
                        string imageurl = RSSFeedItem.ImageURL;
                        rss.WriteStartElement("image");
                        rss.WriteElementString("url", imageurl);
                        rss.WriteElementString("title", RSSFeedItem.Title);
                        rss.WriteElementString("link", RSSFeedItem.Link);
                        rss.WriteEndElement();
                    }
                    rss.WriteEndElement();
                }
                rss.WriteEndElement();
                rss.WriteEndElement();

                rss.WriteEndDocument();

                rss.Flush();
                rss.Close();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Trace.Write("RSS ERROR", ex.Message);
                context.Response.Clear();
                context.Response.ContentType = "text/html";
                context.Response.Write(ex.Message);
            }
            // Outside the try, so the request ends after either the feed or the error text, and no
            // later page output is added.
            context.Response.End();
        }
 
        public bool IsReusable {
            get {
                return true;
            }
        }
    }
}
