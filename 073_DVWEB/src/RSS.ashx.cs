/*
 * Writes an RSS 2.0 feed for the session user straight to the response stream. Channel metadata
 * comes from application settings, followed by one item per feed returned for the user and their
 * groups, capped at a configured count. Any failure clears the response and sends the exception
 * message as HTML, and the response is ended in both cases.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Xml;

using ZalviRo.Driver.Interop.Secure;
using DVBLL;
using DVWEB;

public class RSS : IHttpHandler, IRequiresSessionState, IReadOnlySessionState
{

    public void ProcessRequest(HttpContext context)
    {
        context.Response.Clear();

        try
        {
            context.Response.ContentType = "text/xml";

            XmlTextWriter xmlWriter = new XmlTextWriter(context.Response.OutputStream, System.Text.Encoding.UTF8);

            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("rss");  //opening rss tag
            xmlWriter.WriteAttributeString("version", "2.0");  //rss version
            xmlWriter.WriteStartElement("channel");  //opening channel tag

            //Write the article's channel elements
            xmlWriter.WriteElementString("title", Global.RSSTitle);
            xmlWriter.WriteElementString("link", context.Request.Url.OriginalString);
            xmlWriter.WriteElementString("description", Global.RSSDescription);
            xmlWriter.WriteElementString("copyright", Global.RSSCopyright);
            xmlWriter.WriteElementString("ttl", Global.RSSTimeToLive);

            DVRSSFeed rssFeeds = new DVRSSFeed();
            // The cap is a string setting parsed here; a non-numeric value throws and lands in the
            // error branch.
            ICnDRSSFeed[] feeds = rssFeeds.GetRSSFeeds("__defaultZalviRoCompany", DWState.DVUser.User, DWState.DVUser.Groups, Int32.Parse(Global.RSSFeedsDisplayTopN));

            //Get feeds
            foreach (ICnDRSSFeed feed in feeds)
            {
                xmlWriter.WriteStartElement("item");  //start of item tag
                xmlWriter.WriteElementString("title", feed.Title);
                xmlWriter.WriteElementString("link", feed.Link);
                xmlWriter.WriteElementString("description", feed.Description);
                // R writes the RFC 1123 date form that the RSS pubDate element uses.
                xmlWriter.WriteElementString("pubDate", feed.PubDate.ToString("R"));
                // Category and image are optional: each is emitted only when the feed supplies it,
                // and the image block reuses the item's title and link.
                if (feed.Category != null) xmlWriter.WriteElementString("category", feed.Category);

                if (feed.ImageURL != null)
                {
                    string imgURL = feed.ImageURL;

                    xmlWriter.WriteStartElement("image");
                    xmlWriter.WriteElementString("url", imgURL);
                    xmlWriter.WriteElementString("title", feed.Title);
                    xmlWriter.WriteElementString("link", feed.Link);
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();  //end of channel tag
            xmlWriter.WriteEndElement();  //end of rss tag
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();
            xmlWriter.Close();
        }
        catch (Exception ex)
        {
            //deliver the error msg in HTML form
            System.Web.HttpContext.Current.Trace.Write("RSS ERROR", ex.Message);
            // Clearing discards buffered partial XML so the message is not mixed into it.
            context.Response.Clear();
            context.Response.ContentType = "text/html";
            context.Response.Write(ex.Message);
        }
        // Ends the request after either branch so nothing else is appended to the output.
        context.Response.End();
    }

    public bool IsReusable
    {
        get
        {
            return true;
        }
    }

}
