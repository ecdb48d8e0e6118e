/*
 * Edit page for one SQL scheduled task, open only to administrators. On the first request,
 * Page_Load reads the task name from the query string and stores it both in the shared DWState and
 * in this page's ViewState. It then builds the navigation bar and, when a stored SQL task of that
 * name exists, copies its fields into the form. FinishClick uses the ViewState name to choose
 * between creating and updating, checks the new name for clashes, copies the form back onto the
 * task item and saves it through the shared task manager before returning to Tasks.aspx. The
 * mail-settings table is visible only while the send-mail box is checked.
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
using ZalviRo.Driver.Interop;
using ZalviRo.Web.UI.Controls;
using Resources;

public partial class DVWEB_Tasks_SQLTask : System.Web.UI.Page
{
	protected void Page_PreInit( object sender, EventArgs e )
	{
		// The check runs before the theme is set, so a non-administrator gets a 403 before any
		// page work; Page_Load repeats it together with the licence check.
		if ( !DWState.DVUser.IsAdministrator )
			throw new HttpException( 403, Resources.Resources.PageForbidden );

		this.Page.Theme = DWCookie.Theme;
	}

	private DWMenuItems.MenuLink GetCurrentPageLink()
	{
		// When no task name is in the shared state, the crumb shows the new-task title instead of
		// an empty name.
		return new DWMenuItems.MenuLink() { URL = Request.Url.ToString(), Text = DWState.DVTaskName == null ? Resources.Tasks.NewSQLTaskPageTitle : DWState.DVTaskName, target = "_self" };
	}


	#region ViewState
	/// <summary>
	/// Name the task was loaded under, kept in ViewState so it survives postbacks; null means
	/// FinishClick creates a new task.
	/// </summary>
	private string TaskName
	{
		get { return (string)ViewState["_Taskname"]; }
		set { ViewState["_Taskname"] = value; }
	}

	#endregion ViewState

	protected void Page_Load( object sender, EventArgs e )
	{
		// Postbacks return here, so form values come from view state and the stored task is not
		// reloaded over the user's edits.
		if ( IsPostBack )
		{
			Global.ManageNewSession(Session, Response);
			return;
		}

		if ( !DWState.DVUser.IsAdministrator || !Global.IsLicenceScheduledTasks )
			Response.Redirect( "~/Default.aspx", true );

		DWState.NavMenuState = DVNavMenuState.Planify;

		// Without a DW state in the query string, leftover task, schedule and tree selections from
		// earlier pages are dropped.
		if ( DVQS.GetDWState( this.Page.Request.QueryString ) == null )
		{
			DWState.DVTaskName = null;
			DWState.DVScheduleName = null;
			DWState.DVLastTreeTaskItem = null;
		}

		string tname = DVQS.GetTaskName( Request.QueryString );
		DWState.DVTaskName = tname;
		TaskName = tname;

		var CurrentState = new List<DWMenuItems.MenuLink>() { 
					DWState.GetHomeRootLink(string.Empty),
					DWState.GetCurrentNavMenuSectionLink(string.Empty),
					DWState.GetTasksLink(string.Empty),
					GetCurrentPageLink() 
				}
				.Select( delegate( DWMenuItems.MenuLink lnk )
				{
					return new { lnk.Text, lnk.URL, lnk.target };
				} );

		this.ctrlNavBar.DataSource = CurrentState;
		this.ctrlNavBar.DataBind();

		Page.Title = DWDisplay.BuildPageTitle( CurrentState.Last().Text );

		if ( DWState.DVTaskName != null )
		{
			this.txtTaskName.Text = DWState.DVTaskName;

			DVBLL.DVTaskManager mg = DWTasks.TaskManager;

			DVBLL.DVTaskItem taskSQL = mg.GetTaskItem(DWState.DVTaskName) as DVBLL.DVTaskItem;
			if ( taskSQL != null && taskSQL.TaskType == DVSQLTaskItem.TASK_SQL_TYPE )
			{
				DVBLL.DVSQLTaskItem sqlTask = (DVBLL.DVSQLTaskItem)taskSQL;
				this.txtDataSource.Text = sqlTask.Datasource;
				this.txtUserID.Text = sqlTask.User;
				this.txtSQL.Text = sqlTask.Sql;
				this.txtComment.Text = sqlTask.Comment;

				// The password box is not filled on load, so the warning appears whenever a stored
				// task has a user ID.
				if ( this.txtUserID.Text != string.Empty )
					this.labWarningPassword.Visible = true;

				// Failure flags are stored as integers, and only the value 1 counts as checked.
				this.chkCriticalTask.Checked = sqlTask.FailMgt.CriticalTask == 1;
				this.chkSendMailWhenFail.Checked = sqlTask.FailMgt.SendErrorMail == 1;
				if ( this.chkSendMailWhenFail.Checked )
				{
					this.TabMail.Visible = true;
					this.txtMailFrom.Text = sqlTask.FailMgt.MailFrom;
					this.txtMailTo.Text = sqlTask.FailMgt.MailTo;
					this.txtMailSubject.Text = sqlTask.FailMgt.MailSubject;
					this.txtMailBody.Text = sqlTask.FailMgt.MailBody;
				}

				this.chkSendErrorEventViewer.Checked = sqlTask.FailMgt.SendErrorToEventViewer == 1;

			}
		}
	}

	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}

	protected void FinishClick( object sender, EventArgs e )
	{
		if(!this.Page.IsValid)
			return;

		var mg = DWTasks.TaskManager;
		DVTaskItem taskSQL = null;
		if ( TaskName == null ) // create new
			taskSQL = new DVSQLTaskItem();
		else // modify
			taskSQL = mg.GetTaskItem(TaskName);

		if ( taskSQL == null || taskSQL.TaskType != DVSQLTaskItem.TASK_SQL_TYPE )
			throw new System.Exception("The SQL task cannot be found !");

		string tname = this.txtTaskName.Text.Trim();

		// check duplicates
		if ( TaskName == null || (TaskName != null && TaskName.ToLower() != tname.ToLower()) )
		{
			if ( DWTasks.TaskManager.TaskExists( tname ) )
			{
				labTaskError.Text = Resources.Tasks.Task_ExistTaskNameError;
				return;
			}
		}

		DVSQLTaskItem sqlTask = (DVSQLTaskItem)taskSQL;
		taskSQL.TaskName = tname;
		taskSQL.TaskOwner = DWState.DVUser.User;
		taskSQL.TaskName = this.txtTaskName.Text.Trim();
		taskSQL.Comment = this.txtComment.Text;
		sqlTask.Datasource = this.txtDataSource.Text;
		sqlTask.User = this.txtUserID.Text;
		sqlTask.Password = this.txtPassword.Text;
		sqlTask.Sql = this.txtSQL.Text;
		sqlTask.FailMgt.CriticalTask = this.chkCriticalTask.Checked ? 1 : 0;
		sqlTask.FailMgt.SendErrorMail = this.chkSendMailWhenFail.Checked ? 1 : 0;
		if ( this.chkSendMailWhenFail.Checked )
		{
			sqlTask.FailMgt.MailFrom = this.txtMailFrom.Text;
			sqlTask.FailMgt.MailTo = this.txtMailTo.Text;
			sqlTask.FailMgt.MailSubject = this.txtMailSubject.Text;
			sqlTask.FailMgt.MailBody = this.txtMailBody.Text;
		}
		else
		{
			// With mail turned off, the stored mail settings are cleared rather than kept.
			sqlTask.FailMgt.MailFrom = null;
			sqlTask.FailMgt.MailTo = null;
			sqlTask.FailMgt.MailSubject = null;
			sqlTask.FailMgt.MailBody = null;
		}
		sqlTask.FailMgt.SendErrorToEventViewer = this.chkSendErrorEventViewer.Checked ? 1 : 0;

		try
		{
			// SaveTask receives the edited item and the name it was loaded under, which is null
			// for a new task; on an exception the message is shown in labTaskError and the form
			// stays open.
			mg.SaveTask( taskSQL, TaskName );
			Response.Redirect( "Tasks.aspx", true );
		}
		catch ( Exception ex )
		{
			this.labTaskError.Text = String.Format(Resources.Tasks.ErrorSavingTask, ex.Message);
		}
	}

	/// <summary>
	/// Runs on postback, so the mail table appears or disappears as the box is toggled.
	/// </summary>
	protected void SendMailWhenFail_CheckedChanged( object sender, EventArgs e )
	{
		if ( this.chkSendMailWhenFail.Checked )
		{
			this.TabMail.Visible = true;
		}
		else
		{
			this.TabMail.Visible = false;
		}
	}
}
