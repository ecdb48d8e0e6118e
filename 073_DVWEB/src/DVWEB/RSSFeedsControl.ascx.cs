/*
 * User control that lists RSS feed items in a repeater and can be shown minimized. On first load
 * it takes the minimized state from a cookie and binds the feed rows; each row gets its link,
 * image, browsed and hidden styling, and a date in ItemDataBound. A startup script sets the page
 * size and tooltip texts for client script, registered once per page.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using DVBLL;

namespace DVWEB
{
	public class RSSFeedsControl : System.Web.UI.UserControl
	{
		protected ScriptManagerProxy ScriptManagerProxy1;

		protected Button butMinimize;

		protected Repeater rptRSSFeeds;

		/// <summary>
		/// Stored in view state; reads false when no value has been saved.
		/// </summary>
		private bool _ShowAll
		{
			get { return (this.ViewState["_ShowAll"] != null) && (bool)this.ViewState["_ShowAll"]; }
			set
			{
				this.ViewState["_ShowAll"] = value;
			}
		}

		/// <summary>
		/// Setting it stores the flag and swaps the button icon class between ui-icon-minus and
		/// ui-icon-extlink, along with the button text.
		/// </summary>
		public bool Minimized
		{
			get { return (this.ViewState["_Minimized"] != null) && (bool)this.ViewState["_Minimized"]; }
			set
			{
				this.ViewState["_Minimized"] = value;

				if (value == true)
				{
					butMinimize.CssClass = butMinimize.CssClass.Replace("ui-icon-minus", "ui-icon-extlink");
					butMinimize.Text = Resources.Flows.RSS_Minimize;
				}
				else
				{
					butMinimize.CssClass = butMinimize.CssClass.Replace("ui-icon-extlink", "ui-icon-minus");
					butMinimize.Text = Resources.Flows.RSS_Maximize;
				}
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.ClientScript.IsStartupScriptRegistered("CnDRSSFeedControlJS"))
			{
				StringBuilder init = new StringBuilder(200);
				init.Append("<script type=\"text/javascript\">\n");
				// The configured page size is parsed as an integer before being written into the
				// script, so a non-numeric setting throws here.
				init.Append("_pageSize = "); init.Append(int.Parse(Global.RSSFeedsPageSize)); init.Append(";\n");
				init.Append("_minimizeTooltip = \""); init.Append(Resources.Flows.RSS_Minimize); init.Append("\";\n");
				init.Append("_maximizeTooltip = \""); init.Append(Resources.Flows.RSS_Maximize); init.Append("\";\n");
				init.Append("</script>");
				this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "CnDRSSFeedControlJS", init.ToString());
			}

			if (!IsPostBack)
			{
				Minimized = DWCookie.RSSFeedsMinimized;

				rptRSSFeeds.DataSource = DWRSSItems.GetRSSFeeds();
				rptRSSFeeds.DataBind();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}

		/// <summary>
		/// Each data item is a DataRowView with columns Hidden, Link, RssID, Browsed, ImageUrl and
		/// PubDate. Both the full and minimized link and date controls are filled.
		/// </summary>
		protected void rptRSSFeeds_ItemDataBound(object Sender, RepeaterItemEventArgs e)
		{
			if ((bool)((DataRowView)e.Item.DataItem)["Hidden"])
			{
				((Panel)e.Item.FindControl("rssRow")).CssClass += " zalviroRowHidden";
			}

			HyperLink rssLink = (HyperLink)e.Item.FindControl("rssLink");
			HyperLink rssLinkMin = (HyperLink)e.Item.FindControl("rssLinkMin");
			string url = ((DataRowView)e.Item.DataItem)["Link"].ToString();
			string rssID = ((DataRowView)e.Item.DataItem)["RssID"].ToString();
			if (url.Length > 0)
			{
				System.Collections.Specialized.NameValueCollection qs = new System.Collections.Specialized.NameValueCollection();
				qs.Add("url", url);
				qs.Add("rssId", rssID);
				// Both links go through openRss.ashx with url and rssId in the query string; when
				// Link is empty the links keep their markup URL.
				rssLink.NavigateUrl = rssLinkMin.NavigateUrl = "~/openRss.ashx" + DVQS.BuildQS(qs);
			}
			if ((bool)((DataRowView)e.Item.DataItem)["Browsed"])
			{
				rssLink.CssClass = rssLink.CssClass + " zalviroBrowsed";
				rssLinkMin.CssClass = rssLinkMin.CssClass + " zalviroBrowsed";
			}

			Panel rssImage = (Panel)e.Item.FindControl("rssImage");
			string imageUrl = ((DataRowView)e.Item.DataItem)["ImageUrl"].ToString();
			if (imageUrl.Length > 0)
			{
				Uri imageAbsoluteUri;
				if (!Uri.TryCreate(imageUrl, UriKind.Absolute, out imageAbsoluteUri))
				{
					imageUrl = new Uri(Page.Request.Url, imageUrl).AbsoluteUri;
				}
				rssImage.Style.Add("background-image", "url(" + imageUrl + ")");
			}
			else rssImage.Visible = false;

			DateTime pubDate = (DateTime)((DataRowView)e.Item.DataItem)["PubDate"];
			string dateString;
			// Items published today show only the time, and older ones show only the date.
			if (DateTime.Now.Date == pubDate.Date)
			{
				dateString = pubDate.ToShortTimeString();
			}
			else
			{
				dateString = pubDate.ToShortDateString();
			}

			((Label)e.Item.FindControl("rssPubdate")).Text = dateString;
			((Label)e.Item.FindControl("rssMinPubdate")).Text = dateString;
		}
	}
}
