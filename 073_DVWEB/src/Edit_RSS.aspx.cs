/*
 * Serves the page where users with flow-management rights list and edit RSS items. On the first,
 * non-postback load it registers two startup scripts that hand the browser the upper-cased group
 * names, localized labels, date and time patterns, calendar names and the default purge retention.
 * It then builds the breadcrumb bar and binds the repeater to every RSS item. Postbacks only go
 * through the new-session check. The client changes items through four static page methods. Each
 * method repeats the CanManageFlows check, because page methods run without the page lifecycle
 * that calls OnPreInit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using DVBLL;
using DVWEB;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Collections;

public partial class DVWEB_Publish_EditRSS : Page
{
    #region Properties

    /// <summary>
    /// Kept in ViewState so the value survives postbacks, and it reads 0 until a value has been
    /// stored.
    /// </summary>
    private int Mode
    {
        get
        {
            if (ViewState["_Mode"] != null)
            {
                return (int)ViewState["_Mode"];
            }
            else
            {
                return 0;
            }
        }
        set
        {
            ViewState["_Mode"] = value;
        }
    }
    #endregion

    #region Util

    /// <summary>
    /// Builds the breadcrumb entry for this page from the request path, so the link points back to
    /// the current URL and opens in the same window.
    /// </summary>
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink
        {
            URL = Request.Url.AbsolutePath,
            Text = Resources.Resources.PUPLISH_EditRSS,
            target = "_self"
        };
    }

    #endregion

    #region Events

    /// <summary>
    /// Users without flow-management rights get HTTP 403 before any control is built. The theme is
    /// set here because PreInit is the last stage at which ASP.NET accepts a change to Page.Theme.
    /// </summary>
    protected override void OnPreInit(EventArgs e)
    {
        if (!DWState.DVUser.CanManageFlows)
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }

        base.Theme = DWCookie.Theme;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A postback only runs the new-session handling, and the scripts, nav bar and repeater are
        // not rebuilt.
        if (IsPostBack)
        {
            DVWEB.Global.ManageNewSession(Session, Response);
        }
        else
        {
            ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

            // Checking the key first keeps the script from being registered twice under the same
            // type and key.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("ZalviRoUserGroups"))
            {
                string[] groups = DVMiscTools.GetDVGroups();
                JArray groupsArray = new JArray();

                // Names are sent upper-cased, so client code comparing against _zalviroUserGroups
                // has to use upper-case names.
                for (int i = 0; i < groups.Length; i++)
                    groupsArray.Add(groups[i].ToUpper());

                StringBuilder sb = new StringBuilder();

                sb.Append("<script type=\"text/javascript\"");
                sb.Append(">\n  _zalviroUserGroups = ");
                // JArray.ToString() yields a JSON array literal, which is also a valid JavaScript
                // expression, so the list is assigned straight to a global variable.
                sb.Append(groupsArray.ToString());
                sb.Append(";\n</script>");

                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoUserGroups", sb.ToString());
            }

            if (!this.Page.ClientScript.IsStartupScriptRegistered("ZalviRoResources"))
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("<script type=\"text/javascript\">\n");

                // The labels are packed into one JSON object, which the client reads as
                // _zalviroRSSResources.OK, .Warning and so on. JValue serialization quotes and
                // escapes the translated text.
                JObject jsResources = new JObject();
                jsResources.Add("OK", new JValue(Resources.Resources.OK));
                jsResources.Add("Warning", new JValue(Resources.Resources.Warning));
                jsResources.Add("Delete", new JValue(Resources.Resources.Delete));
                jsResources.Add("Cancel", new JValue(Resources.Resources.Cancel));
                jsResources.Add("RSSProperties", new JValue(Resources.Flows.RSS_Properties));
                jsResources.Add("AllGroups", new JValue(Resources.Flows.RSS_AllGroups));
                jsResources.Add("Group", new JValue(Resources.Flows.RSS_Group));
                jsResources.Add("Groups", new JValue(Resources.Flows.RSS_Groups));
                jsResources.Add("PurgeTitle", new JValue(Resources.Flows.RSS_Purge_Title));
                jsResources.Add("PurgeLabel", new JValue(Resources.Flows.RSS_Purge_Label));
                
                sb.Append("_zalviroRSSResources = ");
                sb.Append(jsResources.ToString());
                sb.Append(";\n");

                sb.Append("_zalviroDatePattern = \"");
                // The pattern comes from the UI culture. Under en-US this writes "M/d/yyyy", and
                // the time line below writes "h:mm tt".
                sb.Append(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                sb.Append("\";\n");

                sb.Append("_zalviroTimePattern = \"");
                sb.Append(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern);
                sb.Append("\";\n");
                
                JArray dayMinNames = new JArray();

                // The list starts on Sunday, so index 0 is Sunday, the same order as JavaScript's
                // Date.getDay().
                dayMinNames.Add(Resources.Calendar.DaySundayMin);
                dayMinNames.Add(Resources.Calendar.DayMondayMin);
                dayMinNames.Add(Resources.Calendar.DayTuesdayMin);
                dayMinNames.Add(Resources.Calendar.DayWednesdayMin);
                dayMinNames.Add(Resources.Calendar.DayThursdayMin);
                dayMinNames.Add(Resources.Calendar.DayFridayMin);
                dayMinNames.Add(Resources.Calendar.DaySaturdayMin);

                sb.Append("_dayMinNames = ");
                sb.Append(dayMinNames.ToString());
                sb.Append(";\n");

                JArray monthNames = new JArray();

                // The twelve entries are zero-based from January, matching JavaScript's
                // Date.getMonth().
                monthNames.Add(Resources.Calendar.MonthJanuary);
                monthNames.Add(Resources.Calendar.MonthFebruary);
                monthNames.Add(Resources.Calendar.MonthMarch);
                monthNames.Add(Resources.Calendar.MonthApril);
                monthNames.Add(Resources.Calendar.MonthMay);
                monthNames.Add(Resources.Calendar.MonthJune);
                monthNames.Add(Resources.Calendar.MonthJuly);
                monthNames.Add(Resources.Calendar.MonthAugust);
                monthNames.Add(Resources.Calendar.MonthSeptember);
                monthNames.Add(Resources.Calendar.MonthOctober);
                monthNames.Add(Resources.Calendar.MonthNovember);
                monthNames.Add(Resources.Calendar.MonthDecember);

                sb.Append("_monthNames = ");
                sb.Append(monthNames.ToString());
                sb.Append(";\n");

                sb.Append("_firstDayWeek = ");
                // The value is appended without quotes, so the resource text becomes a JavaScript
                // expression. A resource holding 1 yields "_firstDayWeek = 1;".
                sb.Append(Resources.Calendar.FirstDay);
                sb.Append(";\n");

                sb.Append("_zalviroPurgeKeepLastDays = ");
                int keepLastDays;
                // The retention last saved in the cookie by PurgeRSSFeeds is preferred. When the
                // cookie is missing or not an integer, Global.PurgeDBKeepLast is used instead.
                if (!int.TryParse(DWCookie.PurgeDBKeepLast, out keepLastDays))
                    keepLastDays = Global.PurgeDBKeepLast;

                sb.Append(keepLastDays.ToString());
                sb.Append(";\n</script>");

                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoResources", sb.ToString());
            }
            
            // inform popup like modules should be closed on every page access
            // this should take place on every user access to a page from the navigation menu
            // it will not be used if the user performs an access from hyperlink on the same page
            DVWEB.DWState.NavMenuState = DVNavMenuState.Publish;
            // Each link's Text, URL and target are passed, in that order, to the h constructor for
            // the nav bar.
            IEnumerable<h<string, string, string>> hlist = 
                new List<DWMenuItems.MenuLink>
                {
                    DWState.GetHomeRootLink(""),
                    DWState.GetCurrentNavMenuSectionLink(""),
                    GetCurrentPageLink()
                }.Select(lnk => new h<string, string, string>(lnk.Text, lnk.URL, lnk.target));

            ctrlNavBar.DataSource = hlist;
            ctrlNavBar.DataBind();
            // The title uses the last breadcrumb, which is this page's own link. Select is lazy,
            // so the projection runs again here over the already built list.
            this.Page.Title = DWDisplay.BuildPageTitle(hlist.Last().Text);

            rptRSS.DataSource = DWRSSItems.GetAllRSSItems();
            rptRSS.DataBind();
        }
    }
    #endregion

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

	#region WebMethods
    [WebMethod]
    public static Int32 AddRSSItem(JSRSSItem rssItem)
    {
        if (!DWState.DVUser.CanManageFlows) throw new HttpException(403, Resources.Resources.PageForbidden);
        // Converts pubdate from the user's format culture to the fixed form "yyyy-MM-dd HH:mm"
        // before the insert, so seconds are dropped. A day-first string under a day-first culture
        // is read day-first. A string DateTime.Parse cannot read raises FormatException back to
        // the caller. The method returns InsertRSS's value.
        rssItem.pubdate = DateTime.Parse(
            rssItem.pubdate, 
            new System.Globalization.CultureInfo(DWCookie.LanguageFormats)).ToString("yyyy-MM-dd HH:mm");

        return DWRSSItems.InsertRSS(rssItem);
    }

    [WebMethod]
    public static void UpdateRSSItem(int rssid, JSRSSItem rssItem)
    {
        if (!DWState.DVUser.CanManageFlows) throw new HttpException(403, Resources.Resources.PageForbidden);
        // Applies the same culture-to-fixed-format conversion as AddRSSItem, and rssid selects the
        // item to update.
        rssItem.pubdate = DateTime.Parse(rssItem.pubdate,
            new System.Globalization.CultureInfo(DWCookie.LanguageFormats)).ToString("yyyy-MM-dd HH:mm");
        DWRSSItems.UpdateRSSItem(rssid, rssItem);
    }

    [WebMethod]
    public static void DeleteRSSItem(Int32 rssID)
    {
        if (!DWState.DVUser.CanManageFlows) throw new HttpException(403, Resources.Resources.PageForbidden);
        // Removes the item with this ID through DWRSSItems, after the rights check.
        DWRSSItems.DeleteRSSItem(rssID);
    }

    [WebMethod]
    public static void PurgeRSSFeeds(int keepLastDays)
    {
        if (!DWState.DVUser.CanManageFlows) throw new HttpException(403, Resources.Resources.PageForbidden);
        // The retention is saved to the cookie first, so the next page load offers it as the
        // default. The cutoff passed on is now minus keepLastDays, so 30 gives 30 days before the
        // server's local time.
        DWCookie.PurgeDBKeepLast = keepLastDays.ToString();
        DWRSSItems.PurgeRSSItems(DateTime.Now.AddDays(-keepLastDays));
    }
	#endregion
}
