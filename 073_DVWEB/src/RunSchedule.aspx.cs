/*
 * Shows one schedule the current user may run in a single-row grid, with a navigation bar and a
 * script block holding the localized confirmation text. Page_Load builds the page only on the
 * first request and switches on page methods in the master page's ScriptManager. This lets client
 * script call the two static web methods. RunScheduledTask repeats the handler's lookup and runs
 * the schedule with forced parameter values from a query string sent by the client.
 * GetScheduleInfos returns the schedule's status and run times as a ScheduleInfos object.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DVBLL;
using DVWEB;

public class DVWEB_Tasks_RunSchedule : Page
{
	protected ScriptManagerProxy ScriptManagerProxy1;
	protected NavBarControl ctrlNavBar;
	protected UpdatePanel upanSchedules;
	protected ZalviRo.Web.UI.Controls.GridView gridScheduleItem;
	protected ZalviRo.Web.UI.Controls.HighlightLabel labError;

	protected void Page_PreInit(Object sender, EventArgs e)
	{
		// The theme has to be set in PreInit, because ASP.NET rejects changes to Page.Theme after
		// this stage.
		Page.Theme = DWCookie.Theme;
	}

	DWMenuItems.MenuLink GetCurrentPageLink()
	{
		return (
			new DWMenuItems.MenuLink
			{ URL = Request.Url.ToString(),
				Text = Resources.Tasks.TASKS_RunTask, target = "_self"
			});
	}

	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();

		base.InitializeCulture();
	}

	protected void Page_Load(Object sender, EventArgs e)
	{
		if (IsPostBack)
		{
			// Postbacks return straight after session handling, so the navigation bar, grid and
			// script set-up below run only on the first request.
			Global.ManageNewSession(Session, Response);

			return;
		}

		// Users who can create schedules get the Planify menu state and an extra breadcrumb to
		// that menu section.
		DWState.NavMenuState = DWState.DVUser.CanCreateSchedule ? DVNavMenuState.Planify : DVNavMenuState.Init;

		// navigation bar
		List<DWMenuItems.MenuLink> lnks = new List<DWMenuItems.MenuLink>();
		lnks.Add(DWState.GetHomeRootLink(""));
		if (DWState.DVUser.CanCreateSchedule) { lnks.Add(DWState.GetCurrentNavMenuSectionLink("")); }
		lnks.Add(GetCurrentPageLink());

		var breadcrumbs = from lnk in lnks
					 select new { Text = lnk.Text, URL = lnk.URL, target = lnk.target };

		ctrlNavBar.DataSource = breadcrumbs;
		ctrlNavBar.DataBind();

		// page title
		Page.Title = DWDisplay.BuildPageTitle( breadcrumbs.Last().Text );

		// enable page methods at the script manager level
		ScriptManager sm = (ScriptManager)Master.FindControl("ScriptManager1");
		// The static web methods below can be called from script only while EnablePageMethods is
		// on.
		sm.EnablePageMethods = true;

		if (DVQS.GetScheduleName(Page.Request.QueryString) != null)
		{
			// verify schedule_name find, with current user owner
			String scheduleName = DVQS.GetScheduleName(Page.Request.QueryString);
			DVTaskManager tm = DWTasks.TaskManager;

			ScheduleItem si = DWTasks.GetGridScheduleItem(scheduleName);
			if (si != null)
			{
				// js logic resources
				if (!Page.ClientScript.IsStartupScriptRegistered("RunScheduleResources"))
				{
					// Newtonsoft serializes these values as JSON strings, so a schedule name
					// inside the confirmation message arrives properly escaped.
					JObject o = new JObject();
					o.Add("Error", new JValue(Resources.Resources.OK));
					o.Add("ConfirmMessage", new JValue(String.Format(Resources.Tasks.Schedule_Confirm_Run, scheduleName)));

					StringBuilder startupScript = new StringBuilder();
					startupScript.Append("<script type=\"text/javascript\"");
					startupScript.Append(">\n  zalviroRunScheduleResources = ");
					startupScript.Append(o.ToString());
					startupScript.Append(";\n</script>");

					Page.ClientScript.RegisterStartupScript(Page.GetType(), "RunScheduleResources", startupScript.ToString());
				}

				// build the "virtual" grid
				List<ScheduleItem> list = new List<ScheduleItem>();
				list.Add(si);

				gridScheduleItem.DataSource = list;
				gridScheduleItem.DataBind();
			}
			else
			{
				labError.Text = HttpUtility.HtmlEncode(Resources.Tasks.Error_ScheduleName_NoRunPermission);
				labError.Visible = true;
			}
		}
		else
		{
			labError.Text = HttpUtility.HtmlEncode(Resources.Tasks.Error_ScheduleName_Missing);
			labError.Visible = true;
		}
	}

	[WebMethod]
	public static void RunScheduledTask(String queryString)
	{
		// The client sends its own query string; if the schedule name is missing or not found, the
		// method returns without running anything and without an error.
		NameValueCollection nvc = HttpUtility.ParseQueryString(queryString);
		String scheduleName = null;
		if (DVQS.GetScheduleName(nvc) != null)
		{
			scheduleName = DVQS.GetScheduleName(nvc);
			DVTaskManager tm = DWTasks.TaskManager;

			ScheduleItem si = DWTasks.GetGridScheduleItem(scheduleName);
			if (si != null)
			{
				NameValueCollection nv = DVQS.PurgeQS(nvc);
				List<DVTaskParam> paramValues = new List<DVTaskParam>();
				foreach (String name in nv.AllKeys)
				{
					DVTaskParam dvTaskParam = new DVTaskParam();
					dvTaskParam.Name = name;
					dvTaskParam.Value = (string)nv[name];
					paramValues.Add(dvTaskParam);

				}

				try {
					// The name is taken from the resolved ScheduleItem, not from the raw query
					// value.
					tm.RunScheduleWithForcedParamValues(si.ScheduleName, paramValues);
				} catch (Exception ex) {
					// Wrapping the message in a SoapException with the server fault code sends it
					// back to the calling script as a server fault.
					throw new SoapException(ex.Message, SoapException.ServerFaultCode);
				}

			}
		}
	}

	/// <summary>
	/// Only this method has session state turned on; RunScheduledTask runs without it.
	/// </summary>
	[WebMethod(EnableSession = true)]
	public static ScheduleInfos GetScheduleInfos(String scheduleName)
	{
		try
		{
		// This copies the formatting culture into the UI culture so that the resource strings
		// returned here match it.
		Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture; // refresh culture

		String scheduleLastRunTime, scheduleNextRunTime, scheduleStatus, scheduleLastRunResult, scheduleLastRunError;
		DWTasks.GetScheduleInfos(scheduleName, out scheduleStatus, out scheduleLastRunTime, out scheduleNextRunTime, out scheduleLastRunResult, out scheduleLastRunError);

		return new ScheduleInfos(
			scheduleName,
			scheduleStatus,
			scheduleLastRunTime,
			scheduleNextRunTime,
			scheduleLastRunResult,
			scheduleLastRunError);
		}
		catch (Exception ex)
		{
			throw new SoapException(ex.Message, SoapException.ServerFaultCode);
		}
	}

	/// <summary>
	/// Returned by GetScheduleInfos; its public fields are serialized as the properties of the
	/// result object that the script receives.
	/// </summary>
	public class ScheduleInfos
	{
		public String ScheduleName;
		public String Status;
		public String LastRunTime;
		public String NextRunTime;
		public String LastRunResult;
		public String LastRunError;

		public ScheduleInfos(String _scheduleName, 
			String _status, 
			String _lastRunTime, 
			String _nextRunTime, 
			String _lastRunResult, 
			String _LastRunError)
		{
			ScheduleName = _scheduleName;
			Status = _status;
			LastRunTime = _lastRunTime;
			NextRunTime = _nextRunTime;
			LastRunResult = _lastRunResult;
			LastRunError = _LastRunError;
		}
	} // :END Class ScheduleInfos

} // !END CLASS
