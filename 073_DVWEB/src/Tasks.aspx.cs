/*
 * Lists scheduled tasks in a paged, searchable grid and handles the grid's delete and test-run
 * commands. Access needs the scheduled-tasks licence and the right to create tasks. The footer
 * buttons that open the SQL and generic task editors are shown only to administrators. Page_Load
 * enables page methods on the master page's script manager, so client script can call GetTaskInfos
 * and GetJobRunInfos after the page is rendered. The grid's page size starts from the global
 * setting and can be changed through a hidden field.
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
using ZalviRo.Driver.Interop;

using Resources;

public partial class DVWEB_Tasks_Tasks : System.Web.UI.Page
{
	protected void Page_PreInit(object sender, EventArgs e)
	{
		if ( !( Global.IsLicenceScheduledTasks && DWState.DVUser.CanCreateTask ) )
			throw new HttpException(403, Resources.Resources.PageForbidden);

		this.Page.Theme = DWCookie.Theme;
	}

	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}

	private DWMenuItems.MenuLink GetCurrentPageLink()
	{
		return new DWMenuItems.MenuLink() { URL = Request.Url.AbsolutePath, Text = Resources.Tasks.TASKS_Tasks, target = "_self" };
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
		ScriptManager sm = (ScriptManager)Master.FindControl( "ScriptManager1" );
		// Without this, the static WebMethods below could not be called from the browser.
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

		ctrlNavBar.DataSource = CurrentState;
		ctrlNavBar.DataBind();

		Page.Title = DWDisplay.BuildPageTitle( CurrentState.Last().Text );

		gridTaskItems.PageSize = Global.GridPageSize;

		this.Form.DefaultButton = this.butSearch.UniqueID;
		this.Form.DefaultFocus = this.txtSearch.UniqueID;

	}

	protected void SetTasksPageSize_Click( object sender, EventArgs e )
	{
		try
		{
			int _tmp;
			// A value is applied only if it parses and differs from the current size; anything
			// else leaves the grid as it is.
			if ( Int32.TryParse( hidTasksPageSize.Value, out _tmp ) && _tmp != gridTaskItems.PageSize )
			{
				gridTaskItems.PageSize = _tmp;
			}
		}
		catch ( Exception ) { }
	}


	protected void gridTaskItems_RowCreated( object sender, GridViewRowEventArgs e )
	{


		System.Web.UI.WebControls.GridView gv = sender as System.Web.UI.WebControls.GridView;
		if ( e.Row.RowType != DataControlRowType.Footer )
			return;

		ZalviRo.Web.UI.Controls.GridView.MergeRowCells( gv, e.Row, 0 );


		// create button invisible in footer
		if ( !DWState.DVUser.IsAdministrator )
		{
			// find new button
			WebControl webNewSQL = e.Row.FindControl( "imaNewSQLTask" ) as WebControl;
			if ( webNewSQL != null )
				webNewSQL.Visible = false;

			// find new button
			WebControl webNew = e.Row.FindControl( "imaNewGenericTask" ) as WebControl;
			if ( webNew != null )
				webNew.Visible = false;
		}
	}

	protected void gridTaskItems_RowCommand( object sender, GridViewCommandEventArgs e )
	{
		// Any error from a previous command is hidden first, so only the current command's message
		// shows.
		labTaskError.Visible = false;
		switch ( e.CommandName )
		{
			case "DeleteTask":
				string TaskName = e.CommandArgument.ToString();
				// handle delete
				var mg = DWTasks.TaskManager;
				// A task referenced by a schedule is not deleted; the schedule names from
				// GetSchedulesUsingTask are HTML-encoded into the message.
				if ( mg.IsTaskUsed( TaskName ) )
				{
					// cannot suppress this task because used in a schedule
					labTaskError.Text = String.Format(Resources.Tasks.Task_UsedJobError, HttpUtility.HtmlEncode( mg.GetSchedulesUsingTask( TaskName ) ));
					labTaskError.Visible = true;
					return;
				}

				try
				{
					mg.DeleteTask( TaskName );
					gridTaskItems.DataBind();
				}
				catch ( Exception ex )
				{
					// An exception with HResult -701 is shown as the second in-use message; any
					// other exception is rethrown.
					if ( ex.HResult == -701 )
					{
						labTaskError.Text = Resources.Tasks.Task_UsedJobError2;
						labTaskError.Visible = true;
					}
					else
					{
						throw ex;
					}
				}

				break;
			case "TaskInfos":
				// nothing to do
				break;
			case "RunTask":
				TaskName = e.CommandArgument.ToString();
				// RunJobForTest returns error text; a blank or whitespace result shows nothing,
				// and the grid is rebound in both cases.
				string err = DWTasks.TaskManager.RunJobForTest( TaskName );
				if ( !String.IsNullOrWhiteSpace( err ) )
				{
					labTaskError.Text = HttpUtility.HtmlEncode( err );
					labTaskError.Visible = true;
				}
				gridTaskItems.DataBind();
				break;
		}
	}

	protected void NewSQLTaskClick( object sender, EventArgs e )
	{
		Response.Redirect( "SQLTask.aspx", true );
	}


	protected void NewGenericTaskClick( object sender, EventArgs e )
	{
		Response.Redirect( "GenericTask.aspx", true );
	}


	protected void SearchTasksClick( object sender, EventArgs e )
	{
		this.gridTaskItems.DataBind();
		this.butCancelSearch.Visible = true;
	}

	protected void CancelSearchTasksClick( object sender, EventArgs e )
	{
		this.txtSearch.Text = string.Empty;
		this.gridTaskItems.DataBind();
		this.butCancelSearch.Visible = false;
	}

	[System.Web.Services.WebMethod( EnableSession = true )]
	public static string GetTaskInfos( string taskName )
	{
			// Returns null when no task of that name exists.
			var taskItem = DWTasks.TaskManager.GetTaskItem( taskName );
			if ( taskItem != null )
				return DWTasks.GetTaskInfos( taskItem );
			return null;
	}


	[System.Web.Services.WebMethod( EnableSession = true )]
	public static RunTaskInfos GetJobRunInfos( string jobname )
	{
		return DWTasks.GetJobRunInfos( jobname );
	}

	protected void btnDatabind_Click( object sender, EventArgs e )
	{
		this.gridTaskItems.DataBind();
	}
}
