/*
 * Lists tasks in a paged, searchable grid for users with the scheduled-tasks licence and the
 * task-creation right. A row command either deletes a task, unless a schedule uses it, or runs it
 * for a test and shows any text it returns. The footer's creation buttons are hidden for
 * non-administrators, and they redirect to the SQL or generic task editor. Static page methods,
 * enabled on the master page's ScriptManager, return a task's info text and a job's run
 * information to client script.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Linq;

using DVBLL;
using System.Web.Services;
using DVWEB;

public partial class DVWEB_Tasks_Tasks : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Missing the licence or the task-creation right throws a 403 before anything renders.
        if (!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateTask)
        {
            throw new HttpException((int)System.Net.HttpStatusCode.Forbidden, Resources.Resources.PageForbidden);
        }

        // Set the theme too
        Page.Theme = DWCookie.Theme;
    }
    protected override void InitializeCulture() 
    {
        // Adapt also the current display. Best to do it here
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink() { URL = this.Request.Url.AbsolutePath, Text = Resources.Tasks.TASKS_Tasks , target = "_self" };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if ( this.IsPostBack )
        {
            // Postbacks only call ManageNewSession. The nav bar, page size and default button are
            // set on the first load only.
            Global.ManageNewSession( Session, Response);
        
            return;
        }

        // Manage the new navigation menu
        // ==============================
        DWState.NavMenuState = DVNavMenuState.Planify;

        ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

        List<DWMenuItems.MenuLink> arLink = new List<DWMenuItems.MenuLink>();
        arLink.Add(DWState.GetHomeRootLink(""));             	// Root

        arLink.Add(DWState.GetCurrentNavMenuSectionLink(""));      		// Section title

        // Add current page
        arLink.Add(GetCurrentPageLink());
        // ==============================

        var strbind = from lnk in arLink select new { lnk.Text, lnk.URL, lnk.target };
        ctrlNavBar.DataSource = strbind;
        ctrlNavBar.DataBind();
        string strLastItem = strbind.Last().Text;
        this.Page.Title = DWDisplay.BuildPageTitle(strLastItem);

        gridTaskItems.PageSize = Global.GridPageSize;

        Form.DefaultButton = this.butSearch.UniqueID;
        Form.DefaultFocus = this.txtSearch.UniqueID;
    }

    /// <summary>
    /// Change the number of displayed tasks 
    /// </summary>
    /// 
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void SetTasksPageSize_Click(object sender, EventArgs e)
    {
        try
        {
            int intPageSize;
            // Same rule as on the schedules page: a parseable size that differs from the current
            // one is applied, anything else is ignored, and exceptions are swallowed.
            if (Int32.TryParse(this.hidTasksPageSize.Value, out intPageSize))
                if (intPageSize != this.gridTaskItems.PageSize)
                    this.gridTaskItems.PageSize = intPageSize;
        }
        catch (Exception ) { }
    }


    protected void gridTaskItems_RowCreated(object sender, GridViewRowEventArgs e)
    {
        //
        // Manage the footer
        //
        GridView theGrid = sender as GridView;
        if (e.Row.RowType == DataControlRowType.Footer)
        {
            ZalviRo.Web.UI.Controls.GridView.MergeRowCells(theGrid, e.Row, 0);

            // Both creation buttons are hidden for non-administrators, matching SQLTask.aspx,
            // which rejects such users in its PreInit.
            if (!DWState.DVUser.IsAdministrator)
            {
                WebControl imaNewSQLTask = e.Row.FindControl(@"imaNewSQLTask") as WebControl;
                if (imaNewSQLTask != null)
                    imaNewSQLTask.Visible = false;

                WebControl imaNewGenericTask = e.Row.FindControl(@"imaNewGenericTask") as WebControl;
                if (imaNewGenericTask != null)
                    imaNewGenericTask.Visible = false;
            }
        }
    }

    protected void gridTaskItems_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // The error label is hidden first, so a message from an earlier command does not stay
        // visible after the next one.
        labTaskError.Visible = false;

        switch (e.CommandName)
        {
            case "DeleteTask":
                {
                    string strName = e.CommandArgument.ToString();

                    DVTaskManager mgr = DWTasks.TaskManager;
                    // A task that a schedule uses is not deleted. The error message lists the
                    // schedules returned by GetSchedulesUsingTask.
                    if (mgr.IsTaskUsed(strName))
                    {
                        labTaskError.Text = string.Format(Resources.Tasks.Task_UsedJobError, mgr.GetSchedulesUsingTask(strName));
                        labTaskError.Visible = true;
                        return;
                    }

                    try
                    {
                        mgr.DeleteTask(strName);
                        gridTaskItems.DataBind();
                    }
                    catch (Exception ex)
                    {
                        // Only an exception with this HResult is shown as the second used-task
                        // message; any other exception is rethrown.
                        if (ex.HResult == -701)
                        {
                            labTaskError.Text = Resources.Tasks.Task_UsedJobError2;
                            labTaskError.Visible = true;
                        }
                        else
                            throw ex;
                    }
                }
                break;

            // The server does nothing for TaskInfos; the command is accepted and ignored.
            case "TaskInfos":
                break;

            case "RunTask":
                {
                    string strName = e.CommandArgument.ToString();

                    DVTaskManager mgr = DWTasks.TaskManager;                    
                    // Any non-blank text returned by RunJobForTest is shown HTML-encoded, and the
                    // grid is rebound either way.
                    string result = mgr.RunJobForTest(strName);
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        labTaskError.Text = HttpUtility.HtmlEncode(result);
                        labTaskError.Visible = true;
                    }
                    gridTaskItems.DataBind();
                }
                break;
        }
    }

    protected void NewSQLTaskClick(object sender, EventArgs e)
    {
        Response.Redirect(@"SQLTask.aspx", true);
    }

    protected void NewGenericTaskClick(object sender, EventArgs e)
    {
        Response.Redirect(@"GenericTask.aspx", true);
    }

    protected void SearchTasksClick(object sender, EventArgs e)
    {
        // Search rebinds the grid and shows the cancel button. Cancel clears txtSearch, rebinds
        // the grid and hides the button again.
        this.gridTaskItems.DataBind();
        this.butCancelSearch.Visible = true;
    }

    protected void CancelSearchTasksClick(object sender, EventArgs e)
    {
        this.txtSearch.Text = string.Empty;
        this.gridTaskItems.DataBind();
        this.butCancelSearch.Visible = false;
    }

  [System.Web.Services.WebMethod(EnableSession = true)]
  public static string GetTaskInfos(string taskName)
  {
      // Returns null when no task has that name; otherwise returns the text built by
      // DWTasks.GetTaskInfos.
      DVTaskItem itm = DWTasks.TaskManager.GetTaskItem(taskName);
      if (itm != null)
          return DWTasks.GetTaskInfos(itm);

      return null;
  }

  [System.Web.Services.WebMethod(EnableSession = true)]
  public static RunTaskInfos GetJobRunInfos(string jobname)
  {
      return DWTasks.GetJobRunInfos(jobname);
  }

    /// <summary>
    /// Rebinds the grid and changes nothing else.
    /// </summary>
    protected void btnDatabind_Click(object sender, EventArgs e)
    {
        gridTaskItems.DataBind();
    }
}
