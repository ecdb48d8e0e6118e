/*
 * Serves a page for editing RSS items. Only users who can manage flows may use it. On the first
 * request it writes two startup scripts: one with the security groups, and one with localized
 * captions, date and time patterns, calendar names and the purge-days default. It then fills the
 * breadcrumb, the page title and the RSS item repeater. Adding, updating, deleting and purging
 * items happen through static page methods that the client calls. Each of those methods repeats
 * the permission check, and the add and update methods first rewrite the item's publish date into
 * a fixed form.
 */
namespace DVWEB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Web;
    using System.Web.Services;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    
    using Newtonsoft.Json.Linq;
    using Zalviro.Web.UI.Controls.ImpStyleSheet;
    using ZalviRo;

    public partial class DVWEB_Publish_EditRSS : System.Web.UI.Page
    {
        /// <summary>
        /// Kept in ViewState so the value survives postbacks. Reads 0 until something assigns it.
        /// </summary>
        private int Mode
        {
            get
            {
                if (this.ViewState["_Mode"] != null)
                    return (int)this.ViewState["_Mode"];
                else
                    return 0;
            }
            set
            {
                this.ViewState["_Mode"] = value;
            }
        }
        
        /// <summary>
        /// Builds the last breadcrumb entry from the current request path, so it points back to
        /// this same page in the same window.
        /// </summary>
        private DWMenuItems.MenuLink GetCurrentPageLink ()
        {
            return (new DWMenuItems.MenuLink
            {
                URL = Request.Url.AbsolutePath,
                Text = Resources.Resources.PUPLISH_EditRSS,
                target = "_self"
            });
        }
        
        /// <summary>
        /// The permission check runs before anything else, so a user without flow rights gets a 403
        /// before any theme, culture or data work. The theme has to be assigned here, because
        /// ASP.NET accepts Page.Theme only during PreInit.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            if (!DWState.DVUser.CanManageFlows)
                throw new HttpException(403, Resources.Resources.PageForbidden);

            this.Page.Theme = DWCookie.Theme;
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // A postback only refreshes the session and returns, so the scripts, breadcrumb and
            // repeater are built only on the first GET and then rebuilt by the controls from their
            // own state.
            if (this.IsPostBack)
            {
                Global.ManageNewSession(Session, Response);
                return;
            }
            
            // Page methods must be enabled on the master page's ScriptManager, or the client-side
            // calls to the WebMethods below are not generated.
            ScriptManager lMasterScriptManager = (ScriptManager)this.Master.FindControl("ScriptManager1");
            lMasterScriptManager.EnablePageMethods = true;
            
            // The key check keeps the group array from being registered twice if this code runs
            // again in the same request.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("ZalviRoUserGroups"))
            {
                // Obtenim primerament tots els grups de seguretat
                string[] dvGroups = DVBLL.DVMiscTools.GetDVGroups();
                JArray groups = new JArray();
                for (int iGroup = 0; iGroup < dvGroups.Length; iGroup++)
                {
                    // Group names are upper-cased so the client can compare them without regard to
                    // case.
                    groups.Add(dvGroups[iGroup].ToUpper());
                }
                
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                strb.Append("<script type=\"text/javascript\"");
                strb.Append(">\n  _zalviroUserGroups = ");
                strb.Append(groups.ToString());
                strb.Append(";\n</script>");
                //Register the Clientscript
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoUserGroups", strb.ToString());
            }
            
            // Everything the client dialogs need goes into one script: captions as a JSON object,
            // the UI culture's short date and time patterns, day and month names, the first day of
            // the week and the purge default.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("ZalviRoResources"))
            {
                var script = new System.Text.StringBuilder();
                script.Append("<script type=\"text/javascript\">\n");
                JObject resources = new JObject();
                resources.Add("OK", new JValue(Resources.Resources.OK));
                resources.Add("Warning", new JValue(Resources.Resources.Warning));
                resources.Add("Delete", new JValue(Resources.Resources.Delete));
                resources.Add("Cancel", new JValue(Resources.Resources.Cancel));
                resources.Add("RSSProperties", new JValue(Resources.Flows.RSS_Properties));
                resources.Add("AllGroups", new JValue(Resources.Flows.RSS_AllGroups));
                resources.Add("Group", new JValue(Resources.Flows.RSS_Group));
                resources.Add("Groups", new JValue(Resources.Flows.RSS_Groups));
                resources.Add("PurgeTitle", new JValue(Resources.Flows.RSS_Purge_Title));
                resources.Add("PurgeLabel", new JValue(Resources.Flows.RSS_Purge_Label));
                script.Append("_zalviroRSSResources = ");
                script.Append(resources.ToString());
                script.Append(";\n");
                script.Append("_zalviroDatePattern = \"");
                script.Append(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                script.Append("\";\n");
                script.Append("_zalviroTimePattern = \"");
                script.Append(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern);
                script.Append("\";\n");
                JArray arr = new JArray();
                // Day abbreviations are added Sunday first, so index 0 is Sunday, matching
                // JavaScript's Date.getDay.
                arr.Add(Resources.Calendar.DaySundayMin);
                arr.Add(Resources.Calendar.DayMondayMin);
                arr.Add(Resources.Calendar.DayTuesdayMin);
                arr.Add(Resources.Calendar.DayWednesdayMin);
                arr.Add(Resources.Calendar.DayThursdayMin);
                arr.Add(Resources.Calendar.DayFridayMin);
                arr.Add(Resources.Calendar.DaySaturdayMin);
                script.Append("_dayMinNames = ");
                script.Append(arr.ToString());
                script.Append(";\n");
                arr = new JArray();
                arr.Add(Resources.Calendar.MonthJanuary);
                arr.Add(Resources.Calendar.MonthFebruary);
                arr.Add(Resources.Calendar.MonthMarch);
                arr.Add(Resources.Calendar.MonthApril);
                arr.Add(Resources.Calendar.MonthMay);
                arr.Add(Resources.Calendar.MonthJune);
                arr.Add(Resources.Calendar.MonthJuly);
                arr.Add(Resources.Calendar.MonthAugust);
                arr.Add(Resources.Calendar.MonthSeptember);
                arr.Add(Resources.Calendar.MonthOctober);
                arr.Add(Resources.Calendar.MonthNovember);
                arr.Add(Resources.Calendar.MonthDecember);
                script.Append("_monthNames = ");
                script.Append(arr.ToString());
                script.Append(";\n");
                script.Append("_firstDayWeek = ");
                // The FirstDay resource is written without quotes, so it is emitted as a bare
                // JavaScript expression and must hold a number.
                script.Append(Resources.Calendar.FirstDay);
                script.Append(";\n");
                script.Append("_zalviroPurgeKeepLastDays = ");
                int keepLastDays;
                // The last purge choice is taken from the cookie. A cookie value such as "30"
                // gives 30, while a missing or non-numeric value falls back to the global default.
                if (!int.TryParse(DWCookie.PurgeDBKeepLast, out keepLastDays))
                {
                    keepLastDays = Global.PurgeDBKeepLast;
                }
                script.Append(keepLastDays.ToString());
                script.Append(";\n</script>");
                //Register the Clientscript
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoResources", script.ToString());
            }

            // Fem saber a l'usuari la pàgina en la que es troba
            DWState.NavMenuState = DVNavMenuState.Publish;
            List<DWMenuItems.MenuLink> menuL = new List<DWMenuItems.MenuLink>();
            menuL.Add(DWState.GetHomeRootLink());
            menuL.Add(DWState.GetCurrentNavMenuSectionLink());
            menuL.Add(GetCurrentPageLink());
            // The links are projected to anonymous objects holding just the three fields the nav
            // bar binds to. The query is lazy, so Last() below enumerates it again.
            var menu = menuL.Select(lnk => new {
                    Text = lnk.Text,
                    URL  = lnk.URL,
                    target = lnk.target
                });
        
            // Binding gives home, then section, then this page. Last() therefore yields this
            // page's caption for the title.
            this.ctrlNavBar.DataSource = menu;
            this.ctrlNavBar.DataBind();

            // Update page Title
            this.Page.Title = DWDisplay.BuildPageTitle(menu.Last().Text);

            // Carreguem els elements RSS
            this.rptRSS.DataSource = DWRSSItems.GetAllRSSItems();
            this.rptRSS.DataBind();
        }
        
        protected void Page_PreInit(object sender, EventArgs e)
        {
            this.Page.Theme = DWCookie.Theme;
        }
        
        protected override void InitializeCulture()
        {
            DWWebInfo.InitializeCulture();
            
            base.InitializeCulture();
        }
        
        /// <summary>
        /// Page methods skip the page lifecycle, so OnPreInit's check never runs for them, and each
        /// one repeats it.
        /// </summary>
        [WebMethod]
        public static int AddRSSItem(JSRSSItem rssItem)
        {
            if (!DWState.DVUser.CanManageFlows)
                throw new HttpException(403, Resources.Resources.PageForbidden);
            // The date comes from the client in the user's format culture and is stored as
            // "yyyy-MM-dd HH:mm", dropping seconds. Text that cannot be parsed throws before
            // anything is inserted, and the new item's id is returned.
            rssItem.pubdate = DateTime.Parse(rssItem.pubdate, new System.Globalization.CultureInfo(DWCookie.LanguageFormats)).ToString("yyyy-MM-dd HH:mm");
            var rssID = DWRSSItems.InsertRSS(rssItem);
            return rssID;
        }
        
        [WebMethod]
        public static void UpdateRSSItem(int rssid, JSRSSItem rssItem)
        {
            if (!DWState.DVUser.CanManageFlows)
                throw new HttpException(403, Resources.Resources.PageForbidden);
            // Same normalization as in AddRSSItem, so stored dates keep one format no matter which
            // culture edited them.
            rssItem.pubdate = DateTime.Parse(rssItem.pubdate, new System.Globalization.CultureInfo(DWCookie.LanguageFormats))
                              .ToString("yyyy-MM-dd HH:mm");
            DWRSSItems.UpdateRSSItem(rssid, rssItem);
        }
        
        [WebMethod]
        public static void DeleteRSSItem(int rssID)
        {
            if (!DWState.DVUser.CanManageFlows)
                throw new HttpException(403, Resources.Resources.PageForbidden);
            DWRSSItems.DeleteRSSItem(rssID);
        }
        
        [WebMethod]
        public static void PurgeRSSFeeds(int keepLastDays)
        {
            if (!DWState.DVUser.CanManageFlows)
                throw new HttpException(403, Resources.Resources.PageForbidden);
            DWCookie.PurgeDBKeepLast = keepLastDays.ToString();
            // The cutoff is the current local time minus keepLastDays. For example, 30 gives the
            // moment 30 days ago, 0 gives now, and a negative value gives a cutoff in the future.
            DateTime DateOlder = DateTime.Now.AddDays(-keepLastDays);
            DWRSSItems.PurgeRSSItems(DateOlder);
        }
    }
}
