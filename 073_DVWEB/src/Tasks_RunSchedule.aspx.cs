/*
 * An ASP.NET page that shows one schedule, named in the query string, in a grid, and exposes two
 * static page methods for client script: one runs the schedule, the other reads its status. On the
 * first request, Page_Load builds the navigation bar and enables page methods on the master page's
 * ScriptManager. It then resolves the schedule through DWTasks.GetGridScheduleItem, emits a JSON
 * resource object as a startup script, and binds the schedule as a one-row grid. If the name is
 * missing or the lookup fails, it shows an error instead. Both page methods turn any exception
 * into a SOAP server fault that carries the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Threading;

using ZalviRo.Security.Cryptography;

using DVWEB;

using Resources;

public class DVWEB_Tasks_RunSchedule : System.Web.UI.Page
{
    protected System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected NavBarControl ctrlNavBar;
    protected System.Web.UI.UpdatePanel upanSchedules;
    protected ZalviRo.Web.UI.Controls.GridView gridScheduleItem;
    protected ZalviRo.Web.UI.Controls.HighlightLabel labError;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // ASP.NET only accepts a Page.Theme assignment up to PreInit, so this cannot move into
        // Page_Load.
        Page.Theme = DWCookie.Theme;
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        // The request URL becomes the last navigation entry, and its Text is also used for the
        // page title.
        return new DWMenuItems.MenuLink { URL = Request.Url.ToString(), Text = Tasks.TASKS_RunTask, target = "_self" };
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks only run session handling and return, so the navbar, script and grid are built
        // on the first request only.
        if (IsPostBack)
        {
            DVWEB.Global.ManageNewSession(this.Session, this.Response);
            return;
        }

        if (DWState.DVUser.CanCreateSchedule)
        {
            DWState.NavMenuState = DVNavMenuState.Planify;
        }
        else
        {
            DWState.NavMenuState = DVNavMenuState.Init;
        }

        // navigation bar
        List<DWMenuItems.MenuLink> links = new List<DWMenuItems.MenuLink>();

        links.Add(DWState.GetHomeRootLink(""));
        // The navbar has three entries (home, section, this page) for users who can create
        // schedules, and two entries otherwise.
        if (DWState.DVUser.CanCreateSchedule)
        {
            links.Add(DWState.GetCurrentNavMenuSectionLink(""));
        }
        links.Add(GetCurrentPageLink());

        var navbarLinks = links.Select(lnk => new { Text = lnk.Text, URL= lnk.URL, target = lnk.target });
        ctrlNavBar.DataSource = navbarLinks;
        ctrlNavBar.DataBind();

        // Last() is always the entry from GetCurrentPageLink, because that link is added after the
        // others.
        this.Page.Title = DWDisplay.BuildPageTitle(navbarLinks.Last().Text);

        var mstr = (System.Web.UI.ScriptManager)Master.FindControl("ScriptManager1");
        // The static WebMethods below can only be called from script through the page-methods
        // proxy once this flag is set.
        mstr.EnablePageMethods = true;

        var qString = this.Page.Request.QueryString;

        if (DVBLL.DVQS.GetScheduleName(qString) != null)
        {
            var schName = DVBLL.DVQS.GetScheduleName(qString);

            var taskManager = DWTasks.TaskManager;

            // A null result leads to the no-run-permission error below.
            var schedule = DWTasks.GetGridScheduleItem(schName);

            if (schedule != null)
            {
                // needed data for client functions
                if (!Page.ClientScript.IsStartupScriptRegistered("RunScheduleResources"))
                {
                    var json = new Newtonsoft.Json.Linq.JObject();
                    json.Add("Error", new Newtonsoft.Json.Linq.JValue(Resources.Resources.OK));
                    // The schedule name is formatted into the confirmation text, and Json.NET
                    // escapes it when serializing, so quotes in a name still give valid script.
                    json.Add("ConfirmMessage", new Newtonsoft.Json.Linq.JValue(String.Format(Resources.Tasks.Schedule_Confirm_Run, schName)));

                    StringBuilder sb = new StringBuilder();
                    sb.Append("<script type=\"text/javascript\"");
                    // The script defines the global zalviroRunScheduleResources object, holding
                    // the Error and ConfirmMessage values.
                    sb.Append(">\n  zalviroRunScheduleResources = ");
                    sb.Append(json.ToString());
                    sb.Append(";\n</script>");

                    Page.ClientScript.RegisterStartupScript(Page.GetType(),
                        "RunScheduleResources", sb.ToString());
                }

                // The grid expects an enumerable source, so the single schedule is wrapped in a
                // list.
                var ls = new List<ScheduleItem>();
                ls.Add(schedule);

                this.gridScheduleItem.DataSource = ls;
                this.gridScheduleItem.DataBind();
            }
            else
            {
                labError.Text =
                    HttpUtility.HtmlEncode(Tasks.Error_ScheduleName_NoRunPermission);
                labError.Visible = true;
            }
        }
        else
        {
            labError.Text =
                HttpUtility.HtmlEncode(Tasks.Error_ScheduleName_Missing);
            labError.Visible = true;
        }
    }

    [System.Web.Services.WebMethod]
    public static void RunScheduledTask(string queryString)
    {
        // A static method has no page request of its own, so the client passes the query string
        // and it is parsed here.
        NameValueCollection uriQueryParams = HttpUtility.ParseQueryString(queryString);

        if (DVBLL.DVQS.GetScheduleName(uriQueryParams) != null)
        {
            var schName = DVBLL.DVQS.GetScheduleName(uriQueryParams);

            var taskManager = DWTasks.TaskManager;

            // The schedule is looked up again on every call; if the name or the lookup is missing,
            // the method returns without running anything or reporting an error.
            var schedule = DWTasks.GetGridScheduleItem(schName);

            if (schedule != null)
            {
                // Each key that remains after PurgeQS becomes a forced parameter, with that key's
                // value from the collection.
                var qs = DVBLL.DVQS.PurgeQS(uriQueryParams);

                var taskParams = new List<DVBLL.DVTaskParam>();
                foreach (var key in qs.AllKeys)
                {
                    var taskParam = new DVBLL.DVTaskParam();
                    taskParam.Name = key;
                    taskParam.Value = qs[key];
                    taskParams.Add(taskParam);
                }

                try
                {
                    taskManager.RunScheduleWithForcedParamValues(schedule.ScheduleName, taskParams);
                }
                catch (Exception ex)
                {
                    // The original exception is replaced by a SOAP fault, so the client receives
                    // only the message text.
                    throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode);
                }
            }
        }
    }

    [System.Web.Services.WebMethod(EnableSession = true)]
    public static ScheduleInfos GetScheduleInfos(string scheduleName)
    {
        try
        {
            // Needed to Thread.CurrentThread Culture for String comparison fail in 'DWTasks.GetScheduleInfos'
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            string Status, LastRunTime, NextRunTime, LastRunResult, LastRunError;

            // Each of the five status strings comes back through an out parameter and is copied
            // into the result.
            DWTasks.GetScheduleInfos(scheduleName, out Status, out LastRunTime, out NextRunTime, out LastRunResult, out LastRunError);

            return new ScheduleInfos(scheduleName, Status, LastRunTime, NextRunTime, LastRunResult, LastRunError);
        }
        catch (Exception ex)
        {
            throw new System.Web.Services.Protocols.SoapException(ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode);
        }
    }

    /// <summary>
    /// This is the return type of GetScheduleInfos. Its public fields are what is serialized back
    /// to the calling script.
    /// </summary>
    public class ScheduleInfos
    {
        public string ScheduleName;
        public string Status;
        public string LastRunTime;
        public string NextRunTime;
        public string LastRunResult;
        public string LastRunError;

        public ScheduleInfos(string _scheduleName, string _status, string _lastRunTime, string _nextRunTime, string _lastRunResult, string _LastRunError)
        {
            ScheduleName = _scheduleName;
            Status = _status;
            LastRunTime = _lastRunTime;
            NextRunTime = _nextRunTime;
            LastRunResult = _lastRunResult;
            LastRunError = _LastRunError;
        }
    }
}
