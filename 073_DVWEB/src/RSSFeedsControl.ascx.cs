/*
 * Lists RSS feed items in a repeater and offers a minimize toggle whose state lives in view state.
 * The toggle starts from a cookie that the page's web service updates. Page_Load emits, once per
 * page, a script that sets the page size and tooltip strings, and binds the feeds only on the
 * first request. Each bound row is then styled from the Hidden, Link, RssID, Browsed, ImageUrl and
 * PubDate columns.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Data.SqlClient;
using System.Web.Services;
using System.Collections.Specialized;
using System.Security.AccessControl;
using System.Security.Principal;
using DVBLL;
using DVWEB;

public partial class RSSFeedsControl : System.Web.UI.UserControl
{
  /// <summary>
  /// Reads as false until a value has been stored.
  /// </summary>
  private bool _ShowAll
  {
    get
    {
      return this.ViewState["_ShowAll"] != null && (bool)this.ViewState["_ShowAll"];
    }
    set
    {
      this.ViewState["_ShowAll"] = value;
    }
  }

  /// <summary>
  /// Unset reads as false. The setter also swaps the button's icon class and text so the button
  /// matches the stored state.
  /// </summary>
  public bool Minimized
  {
    get
    {
      return this.ViewState["_Minimized"] != null && (bool)this.ViewState["_Minimized"];
    }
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

  protected void Page_Load(object sender, EventArgs e)
  {
    // The script is keyed by name, so several instances of this control register it only once.
    // RSSFeedsPageSize must parse as an integer, or int.Parse throws.
    if (!this.Page.ClientScript.IsStartupScriptRegistered("CnDRSSFeedControlJS"))
    {
      StringBuilder xml = new StringBuilder();
      xml.Append("<script type=\"text/javascript\">\n");
      xml.Append("_pageSize = ");
      xml.Append(int.Parse(Global.RSSFeedsPageSize));
      xml.Append(";\n");
      xml.Append("_minimizeTooltip = \"");
      xml.Append(Resources.Flows.RSS_Minimize);
      xml.Append("\";\n");
      xml.Append("_maximizeTooltip = \"");
      xml.Append(Resources.Flows.RSS_Maximize);
      xml.Append("\";\n</script>");
      this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "CnDRSSFeedControlJS", xml.ToString());
    }

    // Postbacks rebuild the repeater and Minimized from view state, so only the first request
    // reads the cookie and the feed source.
    if (!this.IsPostBack)
    {
      // Page initialization here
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
  /// The data source's items must be DataRowView rows, or the casts throw.
  /// </summary>
  protected void rptRSSFeeds_ItemDataBound(object Sender, RepeaterItemEventArgs e)
  {
    if ((bool)((System.Data.DataRowView)e.Item.DataItem)["Hidden"])
    {
      System.Web.UI.WebControls.Panel panel = (System.Web.UI.WebControls.Panel)e.Item.FindControl("rssRow");
      panel.CssClass += " zalviroRowHidden";
    }

    HyperLink hypLink = (HyperLink)e.Item.FindControl("rssLink");
    HyperLink hypLinkMin = (HyperLink)e.Item.FindControl("rssLinkMin");

    string strLink = ((System.Data.DataRowView)e.Item.DataItem)["Link"].ToString();
    string strRssId = ((System.Data.DataRowView)e.Item.DataItem)["RssID"].ToString();
    // Feeds with no link keep their markup URL. Otherwise both the full and the minimized link go
    // through openRss.ashx with the url and rssId.
    if (strLink.Length > 0)
    {
      var qs = new NameValueCollection();
      qs.Add("url", strLink);
      qs.Add("rssId", strRssId);
      hypLink.NavigateUrl = hypLinkMin.NavigateUrl = "~/openRss.ashx" + DVQS.BuildQS(qs);
    }
    if ((bool)((System.Data.DataRowView)e.Item.DataItem)["Browsed"])
    {
      hypLink.CssClass = hypLink.CssClass + " zalviroBrowsed";
      hypLinkMin.CssClass = hypLinkMin.CssClass + " zalviroBrowsed";
    }

    System.Web.UI.WebControls.Panel rssImage = (System.Web.UI.WebControls.Panel)e.Item.FindControl("rssImage");
    string strImageUrl = ((System.Data.DataRowView)e.Item.DataItem)["ImageUrl"].ToString();
    if (strImageUrl.Length > 0)
    {
      // relative web path to absolute path
      Uri imgUri;
      if (!Uri.TryCreate(strImageUrl, UriKind.Absolute, out imgUri))
        strImageUrl = new Uri(this.Page.Request.Url, strImageUrl).AbsoluteUri;

      // add Style property dynamicaly for the panel object
      rssImage.Style.Add("background-image", "url(" + strImageUrl + ")");
    }
    else
      rssImage.Visible = false;

    // Time Stamp
    DateTime pubDate = (DateTime)((System.Data.DataRowView)e.Item.DataItem)["PubDate"];
    string strPubdate;
    // Only the day-of-month numbers are compared: equal numbers show the time, anything else shows
    // the date.
    if (DateTime.Now.Day == pubDate.Day)
      strPubdate = pubDate.ToShortTimeString();
    else
      strPubdate = pubDate.ToShortDateString();
    Label rssPubdate = (Label)e.Item.FindControl("rssPubdate");
    rssPubdate.Text = strPubdate;

    // Update minimized mode
    Label rssMinPubdate = (Label)e.Item.FindControl("rssMinPubdate");
    rssMinPubdate.Text = strPubdate;

  }
}
