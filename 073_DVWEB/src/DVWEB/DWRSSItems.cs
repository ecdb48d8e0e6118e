/*
 * Builds the RSS item tables that the web pages show, and forwards add, update, delete, purge,
 * hide, restore and browse requests to a new DVRSSFeed engine created on each call.
 * CreateDataTable fixes a ten-column layout, and every method here that builds rows fills it by
 * position. GetRSSFeeds builds a per-user list in a set order: an optional home page entry taken
 * from a static HTML file, then cached product news, then read and hidden flags for those rows,
 * then the user's stored feeds. Feed ids of zero or less go to the engine's "New" calls, and
 * positive ids go to its feed calls.
 */
using ZalviRo.Driver.Interop.Secure;
using DVBLL;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

namespace DVWEB
{
    public static class DWRSSItems
    {        
        /// <summary>
        /// Column order is the contract for every Rows.Add in this class. The object arrays are
        /// matched by position, so reordering or inserting a column here shifts values into the
        /// wrong columns, or makes the add fail when a value does not convert to the column type.
        /// </summary>
        public static DataTable CreateDataTable()
        {
           return new DataTable
                {
                    Columns =
                        {
                            new DataColumn("RssID", typeof(int)), 
                            new DataColumn("Pubdate", typeof(DateTime)), 
                            new DataColumn("Link", typeof(string)), 
                            new DataColumn("Title", typeof(string)), 
                            new DataColumn("Description", typeof(string)), 
                            new DataColumn("ImageUrl", typeof(string)), 
                            new DataColumn("Category", typeof(string)), 
                            new DataColumn("Groups", typeof(string)),
                            new DataColumn("Browsed", typeof(bool)),
                            new DataColumn("Hidden", typeof(bool))
                        }
                };
        }

        /// <summary>
        /// Returns every feed stored under the fixed default company key, with no user or group
        /// filter, unlike GetRSSFeeds.
        /// </summary>
        public static DataTable GetAllRSSItems()
        {
            DataTable dtbl = DWRSSItems.CreateDataTable();

            foreach (ICnDRSSFeed feed in new DVRSSFeed().GetAllRSSFeeds("__defaultZalviRoCompany"))
            {
                dtbl.Rows.Add(new object[]
                                  {
                                      feed.RSSID, 
                                      feed.PubDate, 
                                      feed.Link, 
                                      feed.Title,
                                      feed.Description,
                                      feed.ImageURL,
                                      feed.Category,
                                      feed.Groups,
                                      feed.Browsed,
                                      feed.Hidden
                                  });
            }

            return dtbl;
        }

        /// <summary>
        /// Adds eight parameters by name and then sets each value through the same name. Pubdate
        /// arrives as a string into a SmallDateTime parameter, so it is converted when the command
        /// runs. The NVarChar parameters are added with no explicit size.
        /// </summary>
        private static void SetParams(SqlCommand objCommand, string Pubdate, string Title, string Description, string Link, string ImageUrl, string Category, string Users, string Groups)
        {
            objCommand.Parameters.Add("@Pubdate", SqlDbType.SmallDateTime);
            objCommand.Parameters["@Pubdate"].Value = Pubdate;

            objCommand.Parameters.Add("@Title", SqlDbType.NVarChar);
            objCommand.Parameters["@Title"].Value = Title;

            objCommand.Parameters.Add("@Description", SqlDbType.NVarChar);
            objCommand.Parameters["@Description"].Value = Description;

            objCommand.Parameters.Add("@Link", SqlDbType.NVarChar);
            objCommand.Parameters["@Link"].Value = Link;

            objCommand.Parameters.Add("@ImageUrl", SqlDbType.NVarChar);
            objCommand.Parameters["@ImageUrl"].Value = ImageUrl;

            objCommand.Parameters.Add("@Category", SqlDbType.NVarChar);
            objCommand.Parameters["@Category"].Value = Category;

            objCommand.Parameters.Add("@Users", SqlDbType.NVarChar);
            objCommand.Parameters["@Users"].Value = Users;

            objCommand.Parameters.Add("@Groups", SqlDbType.NVarChar);
            objCommand.Parameters["@Groups"].Value = Groups;
        }

        /// <summary>
        /// DateTime.Parse uses the current culture, so the pubdate text must match it; a null or
        /// unparseable value throws before the engine is called. The returned int is passed back
        /// unchanged from AddRSSFeed.
        /// </summary>
        public static int InsertRSS(JSRSSItem rssItem)
        {
            return new DVRSSFeed().AddRSSFeed("__defaultZalviRoCompany", DateTime.Parse(rssItem.pubdate), rssItem.title, rssItem.description, rssItem.link, rssItem.imageurl, rssItem.category, rssItem.groups);
        }
        
        public static void DeleteRSSItem(int rssId)
        {
            new DVRSSFeed().DeleteRSSFeed(rssId);
        }

        public static void PurgeRSSItems(DateTime Before)
        {
            new DVRSSFeed().PurgeRSSFeeds(Before);
        }

        /// <summary>
        /// Parses pubdate the same way as InsertRSS, so the same date format rules and exceptions
        /// apply.
        /// </summary>
        public static void UpdateRSSItem(int rssid, JSRSSItem rssItem)
        {
            new DVRSSFeed().UpdateRSSFeed(rssid, DateTime.Parse(rssItem.pubdate), rssItem.title, rssItem.description, rssItem.link, rssItem.imageurl, rssItem.category, rssItem.groups);
        }

        public static DataTable GetRSSFeeds()
        {
            DataTable rssFeeds = CreateDataTable();

            // Home page as RSS item
            // home page __should__ exist, but check anyway
            // always use server based path corresponding to language of current session

            string homepage = string.Format("~/HomePages/HomePage_{0}.html", DWCookie.Language);
            // MapPath turns the virtual path into a disk path. For language "fr" the first try is
            // ~/HomePages/HomePage_fr.html, then the language-neutral HomePage.html; if neither
            // exists, no home page row is added.
            string homepagepath = HttpContext.Current.Server.MapPath(homepage);
            if (!File.Exists(homepagepath))
            {
               homepage = "~/HomePages/HomePage.html";
               homepagepath = HttpContext.Current.Server.MapPath(homepage);
               if (!File.Exists(homepagepath))
               {
                   homepage = null;
               }
            }

          if (homepage != null)
            {
                string homeContent = File.ReadAllText(homepagepath);
                string title = Resources.Resources.HomePageDefaultTitle;
				// Without Singleline, the title must sit on one line. The lazy group between the
				// two \s* trims surrounding spaces, and the captured text is HTML-decoded; with no
				// match the resource default title stays.
				Match m = Regex.Match(homeContent, @"<title\>\s*(.+?)\s*</title>");
				if (m.Success)
				{
					title = HttpUtility.HtmlDecode(m.Groups[1].Value);
				}

                string description = Resources.Resources.HomePageDefaultDesc;
                // Singleline lets the body span lines. The pattern needs a bare <body> tag, so a
                // body tag with attributes does not match and the default description stays.
                Regex re = new Regex(@"<body>\s*(.+?)\s*</body>", RegexOptions.Singleline);
                m = re.Match(homeContent);
                if (m.Success)
                {
                    // generate some content to put in the RSS description, get rid of HTML tags and white space
                    description = Regex.Replace(m.Groups[1].Value, @"<.+?>", String.Empty);
                    description = Regex.Replace(description, @"(\s*\r\n\s*)+", "\r\n");  // add this....it (almost) removes all white space
                    // take at most 2 lines of text, and if we still have too much text, take at most 150 chars
                    int first = description.IndexOf("\r\n");
                    // Example: "Welcome\r\nNews today\r\nMore" gives first 7 and second 19, so
                    // Substring(0, 20) keeps "Welcome\r\nNews today\r". With no second break the
                    // text is cut at its last space instead, so "Hello big world" becomes "Hello
                    // big".
                    int second = 0;
                    if (first > -1)
                        second = description.IndexOf("\r\n", first + 1);
                    if (second > 0)
                        description = description.Substring(0, second + 1);
                    else
                    {
                        int lastSpace = description.LastIndexOf(" ");
                        if (lastSpace > -1)
                            description = description.Substring(0, lastSpace);
                    }
                    // The 150-character cap applies after either cut. "..." is appended even when
                    // nothing was removed, and HTML entities are decoded only after cutting.
                    description = description.Substring(0, Math.Min(description.Length, 150));
                    description = description + "...";
                    description = HttpUtility.HtmlDecode(description);
                }

                string category = Resources.Resources.HomePageCategory;
                // Values follow CreateDataTable by position: id 0, the current time as the date,
                // the virtual home page path as the link, no image or groups, not browsed and not
                // hidden.
                rssFeeds.Rows.Add(new object[] {0, System.DateTime.Now, homepage, title, description, null, category, null, false, false});
            }
            
            // get the NEW rss feeds from cache
            rssFeeds.Merge(Global.NewsFeedCache.GetProductNews(DWState.DVUser.IsAdministrator));

            // The cached rows merged above are appended after the home page row, because the table
            // has no primary key to match on. Only the stored-feed step sits inside this try, so
            // failures while reading the home page or merging the cache go to the caller.
            try
            {
                // One engine instance serves both the flag lookups and the stored-feed query. A
                // non-numeric RSSFeedsDisplayTopN makes Int32.Parse throw; this lands in the catch
                // after the flags are set but before any stored feed is added.
                DVRSSFeed rssFeedEngine = new DVRSSFeed();
                // The flag loop runs before stored feeds are added, so it covers only the home
                // page row and the cached rows. Stored feeds keep the Browsed and Hidden values
                // that the engine returns with them.
                for (Int32 i = 0; i < rssFeeds.Rows.Count; i++)
                {
                    DataRow row = rssFeeds.Rows[i];
                    row["Browsed"] = rssFeedEngine.IsRssNewBrowsed(Int32.Parse(row["RssID"].ToString()), DWState.DVUser.User);
                    row["Hidden"] = rssFeedEngine.IsRssNewHidden(Int32.Parse(row["RssID"].ToString()), DWState.DVUser.User);
                }

                // then the user specific RSS feeds from the database...
                foreach (ICnDRSSFeed feed in rssFeedEngine.GetRSSFeeds("__defaultZalviRoCompany", DWState.DVUser.User, DWState.DVUser.Groups, Int32.Parse(Global.RSSFeedsDisplayTopN)))
                {
                    rssFeeds.Rows.Add(new object[] { feed.RSSID, feed.PubDate, feed.Link, feed.Title,feed.Description,feed.ImageURL,feed.Category,feed.Groups, feed.Browsed, feed.Hidden});
                }                
            }
            catch (Exception ex)
            {
                // Errors are traced with the message only and swallowed, so the caller gets
                // whatever rows were added before the failure.
                HttpContext.Current.Trace.Write("DWUsers.GetAllUsers ERROR", ex.Message);
            }

            return rssFeeds;
        }

        /// <summary>
        /// Id 0 or below, which includes the home page row's 0, goes to the New variant, and
        /// positive ids go to the stored-feed variant. RestoreRSSFeed and BrowseRSSFeed split the
        /// same way.
        /// </summary>
        public static void HideRSSFeed(int rssId, string user)
        {
            DVRSSFeed rssFeedEngine = new DVRSSFeed();
            if (rssId <= 0) rssFeedEngine.HideRssNew(rssId, user);
            else rssFeedEngine.HideRssFeed(rssId, user);
        }

        public static void RestoreRSSFeed(int rssId, string user)
        {
            DVRSSFeed rssFeedEngine = new DVRSSFeed();
            if (rssId <= 0) rssFeedEngine.RestoreRssNew(rssId, user);
            else rssFeedEngine.RestoreRssFeed(rssId, user);
        }
        public static void BrowseRSSFeed(int rssId, string user)
        {
            DVRSSFeed rssFeedEngine = new DVRSSFeed();
            if (rssId <= 0) rssFeedEngine.BrowseRssNew(rssId, user);
            else rssFeedEngine.BrowseRssFeed(rssId, user);
        }
    }
}
