/*
 * Lets an administrator create or edit a generic task that runs a command, with options for
 * handling failure. Page_PreInit refuses the request unless the user is an administrator and
 * scheduled tasks are licensed. The first GET reads the task name from the query string into
 * DWState and into ViewState, builds the navbar, and fills the form from the stored task.
 * FinishClick then uses the ViewState name to choose between create and edit, checks that the name
 * is unique, copies the form into the task item, saves it and redirects to Tasks.aspx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviRo.Web.UI.Controls;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using DVBLL;
using DVWEB;
using Resources;
using DVWEB.DWMenuItems;
using DVWEB.DWScheduler;
using DataDynamicsSchedValidator.Shared;

using ZalviRo.Web;

public partial class DVWEB_Tasks_GenericTask : Page
{

    #region Private fields

    public StateBag WorkingState
    {
        get { return ViewState; }
    }

    /// <summary>
    /// Kept in ViewState so it survives postbacks; a null value means FinishClick creates a new
    /// task instead of loading an existing one.
    /// </summary>
    private string TaskName
    {
        get { return (string)ViewState["_Taskname"]; }
        set { ViewState["_Taskname"] = value; }
    }

    #endregion

    #region Private methods

    //create just the link for the current page
    private MenuLink GetCurrentPageLink()
    {
        // When DWState.DVTaskName is null (create mode), the link text falls back to the new-task
        // page title.
        MenuLink CurrentPageLink = new MenuLink()
        {
            URL = Request.Url.ToString(),
            Text = DWState.DVTaskName == null ? Resources.Tasks.NewGenericTaskPageTitle : DWState.DVTaskName,
            target = "_self"
        };

        return CurrentPageLink;
    }

    #endregion

    #region Event handlers

    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!DWState.DVUser.IsAdministrator || !Global.IsLicenceScheduledTasks)
            throw new HttpException(403, Resources.Resources.PageForbidden);

        Page.Theme = DVWEB.DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Returning early on postback stops the stored task values from overwriting what the user
        // typed into the form.
        if (IsPostBack)
        {
            //place here code to execute when V Web postback occurs
            Global.ManageNewSession(Session, Response);
            return;
        }

        //Modify pages access by V Web menu and navbar
        DWState.NavMenuState = DVNavMenuState.Planify;

        //unset some DWState variables if we are in create mode of the task edition
        if (DVQS.GetDWState(this.Page.Request.QueryString) == null)
        {
            // With no DW state in the query string, values left over from an earlier edit are
            // cleared before the task name is read again.
            DWState.DVTaskName = null;
            DWState.DVScheduleName = null;
            DWState.DVLastTreeTaskItem = null;
        }

        //set some page variables from the QueryString
        string tName = DVQS.GetTaskName(Request.QueryString);
        DWState.DVTaskName = tName;
        TaskName = tName;

        //create the navbar
        IEnumerable<h<String, String, String>> navEntities =
            from lnk in new List<MenuLink> { DWState.GetHomeRootLink(""), DWState.GetCurrentNavMenuSectionLink(""), DWState.GetTasksLink(""), GetCurrentPageLink() }
            select new h<String, String, String>(lnk.Text, lnk.URL, lnk.target);

        // The navbar has four entries: home, current section, tasks list and this page; the last
        // one's text also becomes the page title.
        ctrlNavBar.DataSource = navEntities;
        ctrlNavBar.DataBind();

        //initialize the page title
        this.Page.Title = DWDisplay.BuildPageTitle(navEntities.Last().Text);

        //initialize the GUI widgets
        if (DWState.DVTaskName != null)
        {
            txtTaskName.Text = DWState.DVTaskName;

            // Only items of the generic task type fill the form; a missing task or another type
            // leaves the fields empty.
            DVTaskItem ti = DWTasks.TaskManager.GetTaskItem(DWState.DVTaskName);
            if (ti != null)
                if (ti.TaskType == DVTaskItem.TASK_GENERIC_TYPE)
                {
                    DVGenericTaskItem currentTask = (DVGenericTaskItem)ti;
                    txtComment.Text = currentTask.Comment;
                    txtRunCommand.Text = currentTask.Runcommand;
                    // Failure flags are stored as integers, where 1 means set and any other value
                    // shows unchecked.
                    chkCriticalTask.Checked = currentTask.FailMgt.CriticalTask == 1;
                    chkSendMailWhenFail.Checked = currentTask.FailMgt.SendErrorMail == 1;
                    if (chkSendMailWhenFail.Checked)
                    {
                        // Mail fields are loaded and shown only when send-on-failure is on.
                        TabMail.Visible = true;
			            txtMailFrom.Text = currentTask.FailMgt.MailFrom;
                        txtMailTo.Text = currentTask.FailMgt.MailTo;
                        txtMailSubject.Text = currentTask.FailMgt.MailSubject;
                        txtMailBody.Text = currentTask.FailMgt.MailBody;
                    }
                    chkSendErrorEventViewer.Checked = currentTask.FailMgt.SendErrorToEventViewer == 1;
                }
        }
    }

    protected void FinishClick(object sender, EventArgs e)
    {
        // Stops here if any page validator failed.
        if (!Page.IsValid) return;
            
        var tm = DWTasks.TaskManager;
        DVTaskItem ti = null;
        if (TaskName == null)
        {
            ti = new DVGenericTaskItem();
        }
        else
        {
            ti = tm.GetTaskItem(TaskName);
        }
        if (ti == null || ti.TaskType != DVTaskItem.TASK_GENERIC_TYPE)
            throw new Exception("The generic task cannot be found !");
        
        var newTaskName = txtTaskName.Text.Trim();
        // Uniqueness is checked only when creating or renaming, and case is ignored, so renaming
        // "Backup" to "backup" skips the check.
        if (TaskName == null || (TaskName != null && TaskName.ToLower() != newTaskName.ToLower()))
        {
            if (DWTasks.TaskManager.TaskExists(newTaskName))
            {
                labTaskError.Text = Resources.Tasks.Task_ExistTaskNameError;
                return;
            }
        }
        
        DVGenericTaskItem currentTaskItem = (DVGenericTaskItem)ti;
        // ti and currentTaskItem are the same object, so these assignments all update the one
        // item.
        ti.TaskName = newTaskName;
        ti.Comment = txtComment.Text;
        currentTaskItem.TaskOwner = DWState.DVUser.User;
        currentTaskItem.Runcommand = txtRunCommand.Text;
        currentTaskItem.FailMgt.CriticalTask = chkCriticalTask.Checked ? 1 : 0;
        currentTaskItem.FailMgt.SendErrorMail = chkSendMailWhenFail.Checked ? 1 : 0;
        if (chkSendMailWhenFail.Checked)
        {
            currentTaskItem.FailMgt.MailFrom = txtMailFrom.Text;
            currentTaskItem.FailMgt.MailTo = txtMailTo.Text;
            currentTaskItem.FailMgt.MailSubject = txtMailSubject.Text;
            currentTaskItem.FailMgt.MailBody = txtMailBody.Text;
        }
        else
        {
            // Turning mail off clears the stored mail settings so that old addresses are not saved
            // with the task.
            currentTaskItem.FailMgt.MailFrom = null;
            currentTaskItem.FailMgt.MailTo = null;
            currentTaskItem.FailMgt.MailSubject = null;
            currentTaskItem.FailMgt.MailBody = null;
        }
        currentTaskItem.FailMgt.SendErrorToEventViewer = chkSendErrorEventViewer.Checked ? 1 : 0;

        try
        {
            // Passes the original name (null for a new task) along with the updated item, which
            // may carry a new name.
            tm.SaveTask(ti, TaskName);
            Response.Redirect("Tasks.aspx", true);
        }
        catch (Exception ex)
        {
            labTaskError.Text = String.Format(Resources.Tasks.ErrorSavingTask, ex.Message);
        }
    }

    #endregion

    protected void SendMailWhenFail_CheckedChanged(object sender, EventArgs e)
    {
        if (chkSendMailWhenFail.Checked)
            TabMail.Visible = true;
        else
            TabMail.Visible = false;
    }
 }
