using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.IO;
using ZalviRo.Driver.Interop.Secure;

namespace DVWEB
{
	/// <summary>
	/// News (RSS) items for the home page.
	/// </summary>
	public static class DWRSSItems
	{
		/// <summary>
		/// Creates a schema for ZalviRo News datatable
		/// </summary>
		/// <returns>ZalviRo News schema</returns>
		public static DataTable CreateDataTable()
		{
			DataTable schema = new DataTable
			{
				Columns =
				{
					new DataColumn("RssID", typeof(Int32)),
					new DataColumn("Pubdate", typeof(DateTime)),
					new DataColumn("Link", typeof(String)),
					new DataColumn("Title", typeof(String)),
					new DataColumn("Description", typeof(String)),
					new DataColumn("ImageUrl", typeof(String)),
					new DataColumn("Category", typeof(String)),
					new DataColumn("Groups", typeof(String)),
					new DataColumn("Browsed", typeof(Boolean)),
					new DataColumn("Hidden", typeof(Boolean))
				}
			};

			return schema;
		}

		public static DataTable GetAllRSSItems()
		{
			DataTable RSSItems = CreateDataTable();
			DVBLL.DVRSSFeed DVRSSFeed = new DVBLL.DVRSSFeed();
			// Returns every stored feed for the default company with no user or group filter. The
			// Browsed and Hidden values come straight from each feed.
			ICnDRSSFeed[] rssFeeds = DVRSSFeed.GetAllRSSFeeds("__defaultZalviRoCompany");
			foreach (ICnDRSSFeed feed in rssFeeds)
			{
				RSSItems.Rows.Add(new object[]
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
			return RSSItems;
		}

		/// <summary>
		/// Creates a parameter values for News
		/// </summary>
		/// <param name="objCommand">DbCommand Object</param>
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
		/// Inserts a new News
		/// </summary>
		/// <param name="rssItem">News item</param>
		/// <returns>News id</returns>
		public static int InsertRSS(JSRSSItem rssItem)
		{
			DVBLL.DVRSSFeed DVRSSFeed = new DVBLL.DVRSSFeed();
			// DateTime.Parse uses the current culture and throws on a malformed pubdate before
			// anything is stored.
			return DVRSSFeed.AddRSSFeed("__defaultZalviRoCompany", DateTime.Parse(rssItem.pubdate), rssItem.title, rssItem.description, rssItem.link, rssItem.imageurl, rssItem.category, rssItem.groups);
		}

		/// <summary>
		/// Delete RSS
		/// </summary>
		/// <param name="rssId"> RSS id</param>
		public static void DeleteRSSItem(int rssId)
		{
			DVBLL.DVRSSFeed DVRSSFeed = new DVBLL.DVRSSFeed();
			DVRSSFeed.DeleteRSSFeed(rssId);
		}

		public static void PurgeRSSItems(DateTime Before)
		{
			DVBLL.DVRSSFeed DVRSSFeed = new DVBLL.DVRSSFeed();
			DVRSSFeed.PurgeRSSFeeds(Before);
		}
		/// <summary>
		/// Update RSS
		/// </summary>
		/// <param name="rssid">RSS id</param>
		/// <param name="rssItem">RSS item</param>
		public static void UpdateRSSItem(int rssid, JSRSSItem rssItem)
		{
			DVBLL.DVRSSFeed feed = new DVBLL.DVRSSFeed();
			feed.UpdateRSSFeed(rssid, DateTime.Parse(rssItem.pubdate), rssItem.title, rssItem.description, rssItem.link,
								rssItem.imageurl, rssItem.category, rssItem.groups);
		}

		/// <summary>
		/// Get News Feeds
		/// </summary>
		/// <returns>News table</returns>
		public static DataTable GetRSSFeeds()
		{
			DataTable rssString = CreateDataTable();
			// The language-specific home page is tried first, then the neutral HomePage.html. If
			// neither exists, url stays null and no home-page row is added.
			string url = "~/HomePages/HomePage_" + DWCookie.Language + ".html";
			String filePath = HttpContext.Current.Server.MapPath(url);
			if (!File.Exists(filePath))
			{
				url = "~/HomePages/HomePage.html";
				filePath = HttpContext.Current.Server.MapPath(url);
				if (!File.Exists(filePath))
				{
					url = null;
				}
			}

			// Defaults
			String demoTitle = Resources.Resources.HomePageDefaultTitle,
				   demoDesc = Resources.Resources.HomePageDefaultDesc,
				   categoryTitle = Resources.Resources.HomePageCategory;
			// Assign HomepageConfig values if available...
			if (url != null)
			{
				string filedata = File.ReadAllText(filePath);

				var match = Regex.Match(filedata, @"<title\>\s*(.+?)\s*</title>");
				if (match.Success)
				{
					demoTitle = HttpUtility.HtmlDecode(match.Groups[1].Value);
				}

				// Singleline lets '.' span line breaks, because the body normally covers many
				// lines. The title pattern has no such option, so a title split across lines is
				// not matched and the default title stays.
				Regex bodyregex = new Regex(@"<body>\s*(.+?)\s*</body>", RegexOptions.Singleline);
				match = bodyregex.Match(filedata);
				if (match.Success)
				{
					// Tags are removed with a non-greedy match, so every <...> run is dropped but
					// its inner text is kept.
					demoDesc = Regex.Replace(match.Groups[1].Value, @"<.+?>", String.Empty);
					// Runs of whitespace that contain at least one CRLF collapse to a single CRLF.
					// This removes blank lines so the two-line cut below counts only lines with
					// text. Bare '\n' line endings are not matched, so such files fall back to the
					// space-based trim.
					demoDesc = Regex.Replace(demoDesc, @"(\s*\r\n\s*)+", "\r\n");

					// The lines are now separated by single CRLFs. Keeping text up to the second
					// CRLF keeps the first two lines plus the '\r' of the second break. For
					// "A\r\nB\r\nC", first is 1, next is 4, and the result is "A\r\nB\r".
					int first = demoDesc.IndexOf("\r\n");
					int next = 0;
					if (first > -1)
						next = demoDesc.IndexOf("\r\n", first + 1);
					if (next > 0)
						demoDesc = demoDesc.Substring(0, next + 1);
					else
					{
						// This branch runs only when there are fewer than two line breaks. Cutting
						// at the last space drops a word that may be partial. With no space at
						// all, the text is kept whole.
						int lastSpace = demoDesc.LastIndexOf(" ");
						if (lastSpace > -1)
							demoDesc = demoDesc.Substring(0, lastSpace);
					}

					// The 150-character cap is applied after the line or word trim, so a long
					// first line can still be cut mid-word. The "..." is always appended, even
					// when nothing was cut.
					demoDesc = demoDesc.Substring(0, Math.Min(demoDesc.Length, 150));
					demoDesc = demoDesc + "...";
					// Decoding runs last so that entities like &amp; count as their encoded length
					// in the 150 cap. It also means tags were stripped before decoding could turn
					// &lt; into '<'.
					demoDesc = HttpUtility.HtmlDecode(demoDesc);
				}
				// Add news to DataTable
				DataRowCollection drow = rssString.Rows;
				// The home-page row always uses RssID 0. The rssId <= 0 branches in Hide, Restore
				// and Browse route it to the "RssNew" calls instead of the feed calls. Browsed and
				// Hidden start false and are filled per user in the loop below.
				drow.Add(new object[] 
				{
					0,
					DateTime.Now,
					url,
					demoTitle,
					demoDesc,
					null,
					categoryTitle,
					null,
					false,
					false
				});
			}
			// Product news is merged before the per-user loop so its rows get Browsed and Hidden
			// flags as well. The Merge needs that table's columns to line up with this schema.
			rssString.Merge(Global.NewsFeedCache.GetProductNews(DWState.DVUser.IsAdministrator));
			try
			{
				DVBLL.DVRSSFeed DVRssFeed = new DVBLL.DVRSSFeed();

				// the following code block must insert Browsed, Hidden nodes so that the UI knows how to
				// to gray out the respective images property.
				for(int i = 0; i < rssString.Rows.Count; i++)
				{
					// loop through the RSSNews items and determine if that item was already hidden or browsed
					// if so indicate it to the UI
					DataRow rssItem = rssString.Rows[i];
					// RssID is round-tripped through a string and Int32.Parse. A row with an empty
					// or non-numeric RssID throws, which skips the rest of the loop and the stored
					// feeds.
					rssItem["Browsed"] = DVRssFeed.IsRssNewBrowsed(Int32.Parse(rssItem["RssID"].ToString()), DWState.DVUser.User);
					rssItem["Hidden"] = DVRssFeed.IsRssNewHidden(Int32.Parse(rssItem["RssID"].ToString()), DWState.DVUser.User);
				}
				// RSSFeedsDisplayTopN must parse as an integer. If it does not, the exception
				// lands in the catch below and no stored feeds are returned.
				ICnDRSSFeed[] rssFeeds = DVRssFeed.GetRSSFeeds("__defaultZalviRoCompany", DWState.DVUser.User, DWState.DVUser.Groups, Int32.Parse(Global.RSSFeedsDisplayTopN));
				foreach (ICnDRSSFeed feed in rssFeeds)
				{
					rssString.Rows.Add(new object[]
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
			}
			catch (Exception ex)
			{
				HttpContext.Current.Trace.Write("DWUsers.GetAllUsers ERROR", ex.Message);
			}

			return rssString;
		}
		/// <summary>
		/// Hides the RSSFeed the specified user.  Theses will show up when the RSSNews calls the PushRSSNews and GetRSSFeeds WebMethods.
		/// BY EXTENSION, the RSSNews (node=-1) will call the same WebMethods so this dialog works transiently for both
		/// </summary>
		/// <param name="rssId">The rss id of the RSSFeed.</param>
		/// <param name="user">The user to show this message to, can be null, when this is the case</param>
		public static void HideRSSFeed(int rssId, String user)
		{
			DVBLL.DVRSSFeed DVRssFeed = new DVBLL.DVRSSFeed();
			// Ids at or below zero refer to the home-page item, which is tracked apart from the
			// stored feeds.
			if (rssId <= 0 )
			{
				DVRssFeed.HideRssNew(rssId, user);
			}
			else
			{
				DVRssFeed.HideRssFeed(rssId, user);
			}
		}

		public static void RestoreRSSFeed(int rssId, String user)
		{
			DVBLL.DVRSSFeed DVRssFeed = new DVBLL.DVRSSFeed();
			if (rssId <= 0)
			{
				DVRssFeed.RestoreRssNew(rssId, user);
			}
			else
			{
				DVRssFeed.RestoreRssFeed(rssId, user);
			}
		}

		/// <summary>
		/// Notes that the user has browsed the RSSFeed. This allow UI to change up how the user sees this message.
		/// (e.g., not a new item to read).
		/// </summary>
		/// <param name="rssId">The rss id of the RSSFeed being browsed.</param>
		/// <param name="user">The user that browsed the RSSFeed</param>
		public static void BrowseRSSFeed(int rssId, String user)
		{
			DVBLL.DVRSSFeed DVRssFeed = new DVBLL.DVRSSFeed();
			if (rssId <= 0)
			{
				DVRssFeed.BrowseRssNew(rssId, user);
			}
			else
			{
				DVRssFeed.BrowseRssFeed(rssId, user);
			}
		}
	}
}
