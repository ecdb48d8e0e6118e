/*
 * Lists scheduled jobs in a paged, searchable grid and handles the grid's delete, run and shortcut
 * commands. Access needs the scheduled-tasks licence and the right to create schedules. Page_Load
 * turns on page methods on the master page's script manager. After the page is rendered, client
 * script uses them to call the static web methods here, which return the status, run times and
 * last results for one or many schedules, and a schedule's comment. The grid's page size starts
 * from the global setting and can be changed through a hidden field posted by a button.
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

using System.Collections.Generic;

using DVBLL;
using DVWEB;
using ZalviRo.Web.UI.Controls;
using Resources;

using System.Data.SqlClient;


using ZalviRo.Driver.Interop;

using System.Globalization;

public partial class DVWEB_Tasks_Schedules : System.Web.UI.Page
{
	/// <summary>
	/// Access here depends on the licence and the CanCreateSchedule right, not on administrator
	/// status.
	/// </summary>
	protected void Page_PreInit( object sender, EventArgs e )
	{
		if ( !( Global.IsLicenceScheduledTasks && DWState.DVUser.CanCreateSchedule ) )
			throw new HttpException(403, Resources.Resources.PageForbidden);

		this.Page.Theme = DWCookie.Theme;
	}

	private DWMenuItems.MenuLink GetCurrentPageLink()
	{
		return new DWMenuItems.MenuLink() { URL = Request.Url.AbsolutePath, Text = Resources.Tasks.TASKS_Schedules, target = "_self" };
	}
	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}
	protected void Page_Load( object sender, EventArgs e )
	{
		if ( IsPostBack )
		{
			Global.ManageNewSession(Session, Response);
			return;
		}

		DWState.NavMenuState = DVNavMenuState.Planify;

		// enable page method
		ScriptManager sm = (ScriptManager)this.Master.FindControl( "ScriptManager1" );
		// Without this, the browser could not call the static WebMethods below through the
		// page-method proxy.
		sm.EnablePageMethods = true;


		var CurrentState = new List<DWMenuItems.MenuLink>() { 
					DWState.GetHomeRootLink(string.Empty),
					DWState.GetCurrentNavMenuSectionLink(string.Empty),
					GetCurrentPageLink() 
				}
				.Select( delegate( DWMenuItems.MenuLink lnk )
				{
					return new { lnk.Text, lnk.URL, lnk.target };
				} );

		this.ctrlNavBar.DataSource = CurrentState;
		this.ctrlNavBar.DataBind();

		Page.Title = DWDisplay.BuildPageTitle( CurrentState.Last().Text );


		// Pressing Enter in the form fires the search button, and the search box gets the initial
		// focus.
		this.Form.DefaultButton = this.butSearch.UniqueID;
		this.Form.DefaultFocus = this.txtSearch.UniqueID;

		this.gridScheduleItems.PageSize = Global.GridPageSize;
	}


	protected void NewScheduleClick( object sender, EventArgs e )
	{
		Response.Redirect( "~/Tasks/Schedule.aspx", true );
	}


	protected void SetSchedulesPageSize_Click( object sender, EventArgs e )
	{
		try
		{
			int _tmp;
			// A value is applied only if it parses and differs from the current size: with size
			// 20, "50" switches to 50, while "abc" or "20" leaves it unchanged.
			if ( Int32.TryParse( hidSchedsPageSize.Value, out _tmp ) && _tmp != gridScheduleItems.PageSize )
			{
				gridScheduleItems.PageSize = _tmp;
			}
		}
		catch ( Exception ) { }
	}


	protected void gridScheduleItems_RowCreated( object sender, GridViewRowEventArgs e )
	{
		System.Web.UI.WebControls.GridView gv = sender as System.Web.UI.WebControls.GridView;
		// Only the footer row is handled; its cells are merged from column 0, and it holds the
		// new-schedule button.
		if ( e.Row.RowType != DataControlRowType.Footer )
			return;

		ZalviRo.Web.UI.Controls.GridView.MergeRowCells( gv, e.Row, 0 );


		// create button invisible in footer
		if ( !DWState.DVUser.CanCreateSchedule )
		{
			// find new button
			WebControl webNew = e.Row.FindControl( "imaNew" ) as WebControl;
			if ( webNew != null )
				webNew.Visible = false;
		}
	}

	protected void gridScheduleItems_RowCommand( object sender, GridViewCommandEventArgs e )
	{
		switch ( e.CommandName )
		{
			// After a delete, the grid is rebound so the removed row disappears; running a
			// schedule leaves the grid as it is.
			case "DeleteSchedule":
				string SchedName = e.CommandArgument.ToString();
				// handle delete
				var mg = DWTasks.TaskManager;
				mg.DeleteSchedule(SchedName);
				gridScheduleItems.DataBind();
				break;
			case "RunSchedule":
				SchedName = e.CommandArgument.ToString();
				DWTasks.TaskManager.RunSchedule(SchedName);
				break;

			case "DisplayShortcut":
				string sched = e.CommandArgument.ToString();

				// The shortcut is built on the scheme, user info, host and port of the URL this
				// request came in on, so it points back at the same server.
				var sharURI = ZalviRo.ZalviroUri.GetSchemeUserPasswordHostAndPort ( HttpContext.Current.Request.Url );

				var txt = DWTasks.BuildRunScheduleURLShortcut( sharURI, sched );
				txtRunShortcut.Text = txt;

				labRunShortcut.Text = String.Format( Resources.Tasks.ShareRunTitle, sched );
				// On servers whose OS major version is below 6, a warning says that parameter
				// values cannot be forced in shortcuts.
				if ( Environment.OSVersion.Version.Major < 6 )
					labTaskError.Text = "Warning: parameters values cannot be forced in shortcuts with the operating system of the server";

				break;
		}
	}

	[System.Web.Services.WebMethod( EnableSession = true )]
	public static List<ScheduleInfos> GetSchedulesInfos( List<string> schedulesNames )
	{
		try
		{
			// Resource strings used while building the results follow the thread's formatting
			// culture.
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;

			var nb = schedulesNames.Count;
			var vResult = new List<ScheduleInfos>();

			// One entry is added per requested name, in the same order; an empty list gives an
			// empty result.
			for ( int i = 0; i < nb; i++ )
			{
				string stat, lastRunTime, nextRunTime, LastRunResult, LastRunError;
				string sched = schedulesNames[i];
				DWTasks.GetScheduleInfos( sched, out stat, out lastRunTime, out nextRunTime, out LastRunResult, out LastRunError );
				vResult.Add( new ScheduleInfos( sched, stat, lastRunTime, nextRunTime, LastRunResult, LastRunError ) );
			}
			return vResult;
		}
		catch ( Exception ex )
		{
			// Any failure, including a null list, reaches the client as a SOAP server fault that
			// carries only the exception message.
			throw new System.Web.Services.Protocols.SoapException( ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode );
		} 
	}

	/// <summary>
	/// The fields are public so each value appears in the object serialized back to the calling
	/// script.
	/// </summary>
	public class ScheduleInfos
	{
		public string ScheduleName;
		public string Status;
		public string LastRunTime;
		public string NextRunTime;
		public string LastRunResult;
		public string LastRunError;
		public ScheduleInfos( string _scheduleName, string _status, string _lastRunTime, string _nextRunTime, string _lastRunResult, string _LastRunError )
		{
			ScheduleName = _scheduleName;
			Status = _status;
			LastRunTime = _lastRunTime;
			NextRunTime = _nextRunTime;
			LastRunResult = _lastRunResult;
			LastRunError = _LastRunError;
		}
	}


	[System.Web.Services.WebMethod( EnableSession = true )]
	public static ScheduleInfos GetScheduleInfos( string scheduleName )
	{
		try
		{
			// Both cultures come from the language cookie, so dates and texts follow the user's
			// chosen language.
			CultureInfo ci = new CultureInfo(DWCookie.Language);
			System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
			System.Threading.Thread.CurrentThread.CurrentCulture = ci;

			string stat, lastRunTime, nextRunTime, LastRunResult, LastRunError;
			DWTasks.GetScheduleInfos( scheduleName, out stat, out lastRunTime, out nextRunTime, out LastRunResult, out LastRunError );
			return new ScheduleInfos( scheduleName, stat, lastRunTime, nextRunTime, LastRunResult, LastRunError );
		}
		catch ( Exception ex )
		{
			throw new System.Web.Services.Protocols.SoapException( ex.Message, System.Web.Services.Protocols.SoapException.ServerFaultCode );
		} 
	}


	protected void SearchSchedulesClick( object sender, EventArgs e )
	{
		// The grid is rebound so its data source runs again; the cancel button appears once a
		// search has run.
		this.gridScheduleItems.DataBind();
		this.butCancelSearch.Visible = true;
	}

	protected void CancelSearchSchedulesClick( object sender, EventArgs e )
	{
		// The search box is cleared before rebinding, so the grid is bound with no search text.
		this.txtSearch.Text = string.Empty;
		this.gridScheduleItems.DataBind();
		this.butCancelSearch.Visible = false;
	}
	
	[System.Web.Services.WebMethod( EnableSession = true )]
	public static string GetScheduleComment( string schedName )
	{
		// The name and the comment are HTML-encoded separately, so only the joining <br/> is
		// markup; a missing schedule or an empty comment gives just the name.
		string Comment = HttpUtility.HtmlEncode( schedName );
		var sched = DWTasks.TaskManager.GetScheduleItem(  schedName );
		if ( sched != null && sched.Comment.Length > 0 )
			Comment += "<br/>" + HttpUtility.HtmlEncode( sched.Comment );
		return Comment;
	}

}
