/*
 * Page that creates or edits an SQL scheduled task and is open only to administrators. Page_Load
 * puts the task name from the query string into DWState.DVTaskName and, for an existing SQL task,
 * fills the form from the stored item. FinishClick reads the same DWState.DVTaskName to choose
 * between a new DVSQLTaskItem and the stored one. It then checks that the name is unique, copies
 * the form into the item and saves it through DWTasks.TaskManager. The mail table's visibility
 * follows the send-mail checkbox, both on load and when the box changes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZalviRo.Web.UI.Controls;

using DVBLL;
using DVWEB;
using System.Collections.Generic;
using System.Linq;


public partial class DVWEB_Tasks_SQLTask : System.Web.UI.Page
{
    /// <summary>
    /// Non-administrators get a 403 HttpException here, before the theme is set or the page is
    /// built.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!DWState.DVUser.IsAdministrator)
        {
            throw new HttpException((int)System.Net.HttpStatusCode.Forbidden, Resources.Resources.PageForbidden);
        }

        // Set the theme too
        Page.Theme = DWCookie.Theme;
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        // When DWState.DVTaskName is null, which is creation mode, the breadcrumb shows the
        // new-task title instead of a task name.
        return new DWMenuItems.MenuLink() { URL = this.Request.Url.ToString(), Text = ((DWState.DVTaskName == null) ? Resources.Tasks.NewSQLTaskPageTitle : DWState.DVTaskName), target = "_self" };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if ( this.IsPostBack )
        {
            // Postbacks only call ManageNewSession and stop. DWState.DVTaskName keeps the value
            // set on the first load, and FinishClick relies on it.
            Global.ManageNewSession( Session, Response);
        
            return;
        }
        
        // Redirect with endResponse true ends the request, so the rest of this method runs only
        // for administrators who hold the scheduled-tasks licence.
        if (!DWState.DVUser.IsAdministrator || !Global.IsLicenceScheduledTasks)
        {
            Response.Redirect(@"~/Default.aspx", true);
        }

        // Manage the new navigation menu
        // ==============================
        DWState.NavMenuState = DVNavMenuState.Planify;

        // Without a DWState value in the query string, the stored task, schedule and tree-item
        // selections are cleared before the task name is read.
        if ( DVQS.GetDWState( this.Page.Request.QueryString ) == null  )
        {
            DWState.DVTaskName = null;
            DWState.DVScheduleName = null;
            DWState.DVLastTreeTaskItem = null;
        }

        // This value sets the page mode: null means a new task, and a name means that task is
        // loaded below and later updated by FinishClick.
        DWState.DVTaskName = DVQS.GetTaskName(Request.QueryString);

        List<DWMenuItems.MenuLink> arLink = new List<DWMenuItems.MenuLink>();
        arLink.Add(DWState.GetHomeRootLink(""));                    // Root

        arLink.Add(DWState.GetCurrentNavMenuSectionLink(""));       // Section title
        arLink.Add(DWState.GetTasksLink(""));                // Tasks

        // Add current page
        arLink.Add(GetCurrentPageLink());
        // ==============================

        var strbind = from lnk in arLink select new { lnk.Text, lnk.URL, lnk.target };
        ctrlNavBar.DataSource = strbind;
        ctrlNavBar.DataBind();
        string strLastItem = strbind.Last().Text;
        this.Page.Title = DWDisplay.BuildPageTitle(strLastItem);

        if (DWState.DVTaskName != null)
        {
            this.txtTaskName.Text = DWState.DVTaskName;
            DVTaskManager mgr = DWTasks.TaskManager;

            DVTaskItem titm = mgr.GetTaskItem(DWState.DVTaskName);

            if (titm != null)
            {
                // The cast happens only after the type check, so a name that belongs to a non-SQL
                // task leaves the form blank.
                if (titm.TaskType == DVTaskItem.TASK_SQL_TYPE)
                {
                    DVSQLTaskItem sitm = (DVSQLTaskItem)titm;

                    txtDataSource.Text = sitm.Datasource;
                    txtUserID.Text = sitm.User;
                    txtSQL.Text = sitm.Sql;
                    txtComment.Text = sitm.Comment;

                    // The password is never loaded back into the form. When a user ID is stored, a
                    // warning label is shown instead.
                    if (txtUserID.Text != string.Empty)
                        labWarningPassword.Visible = true;

                    // Manage fail management
                    // ----------------------

                    chkCriticalTask.Checked = sitm.FailMgt.CriticalTask == 1;
                    this.chkSendMailWhenFail.Checked = sitm.FailMgt.SendErrorMail == 1;

                    // The four mail fields are filled only when SendErrorMail is 1.
                    if (this.chkSendMailWhenFail.Checked)
                    {
                        // Show the table
                        this.TabMail.Visible = true;

                        txtMailFrom.Text = sitm.FailMgt.MailFrom;
                        txtMailTo.Text = sitm.FailMgt.MailTo;
                        txtMailSubject.Text = sitm.FailMgt.MailSubject;
                        txtMailBody.Text = sitm.FailMgt.MailBody;
                    }

                    this.chkSendErrorEventViewer.Checked = sitm.FailMgt.SendErrorToEventViewer == 1;

                }
            }
        }
    }
    protected override void InitializeCulture()
    {
        // Adapt also the current display. Best to do it here
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void FinishClick(object sender, EventArgs e)
    {
        if (!Page.IsValid)
        {
            return;
        }
        
        //
        // Manage the task
        //
        DVTaskManager mgr = DWTasks.TaskManager;
        DVTaskItem titm = null;

        // A null DWState.DVTaskName gives a fresh DVSQLTaskItem; otherwise the stored item is
        // fetched under that name.
        if (DWState.DVTaskName == null)
        {
            // Task creation mode
            titm = new DVSQLTaskItem();
        }
        else
        {
            // Task update mode
            titm = mgr.GetTaskItem(DWState.DVTaskName);
        }

        // A name with no stored task and a task of another type both end with this exception.
        if ((titm == null) || (titm.TaskType != DVTaskItem.TASK_SQL_TYPE))
        {
            throw new Exception("The SQL task cannot be found !");
        }

        string strTaskTestedName = txtTaskName.Text.Trim();
        // The name comparison ignores case, and the existence check is skipped when an existing
        // task keeps its name. For example, renaming "Backup" to "BACKUP" is not checked, while a
        // new task is always checked with TaskExists.
        if ((DWState.DVTaskName == null) || ((DWState.DVTaskName != null) && (DWState.DVTaskName.ToLower() != strTaskTestedName.ToLower())))
        {
            // When a new task is created or when the task name has been changed, check if an other task with this name already exists
            if (DWTasks.TaskManager.TaskExists(strTaskTestedName))
            {
                this.labTaskError.Text = Resources.Tasks.Task_ExistTaskNameError;
                return;
            }
        }
        
        //
        // Fill the SQL task
        //

        DVSQLTaskItem sitm = (DVSQLTaskItem)titm;
        sitm.TaskName = strTaskTestedName;

        sitm.TaskOwner = DWState.DVUser.User;

        // Generic info
        sitm.TaskName = txtTaskName.Text.Trim();
        sitm.Comment = txtComment.Text;

        // Config
        sitm.Datasource = txtDataSource.Text;
        sitm.User = txtUserID.Text;
        sitm.Password = txtPassword.Text;
        

        // SQL
        sitm.Sql = txtSQL.Text;

        // Fail management
        // ---------------
        sitm.FailMgt.CriticalTask = this.chkCriticalTask.Checked ? 1 : 0;
        sitm.FailMgt.SendErrorMail = this.chkSendMailWhenFail.Checked ? 1 : 0;
        // When mail is off, all four mail fields are set to null, so earlier addresses and text
        // are not kept on the item.
        if (this.chkSendMailWhenFail.Checked)
        {       
            sitm.FailMgt.MailFrom = this.txtMailFrom.Text;
            sitm.FailMgt.MailTo = this.txtMailTo.Text;
            sitm.FailMgt.MailSubject = this.txtMailSubject.Text;
            sitm.FailMgt.MailBody = this.txtMailBody.Text;
        }
        else
        {
            sitm.FailMgt.MailFrom = null;
            sitm.FailMgt.MailTo = null;
            sitm.FailMgt.MailSubject = null;
            sitm.FailMgt.MailBody = null;
        }

        sitm.FailMgt.SendErrorToEventViewer = this.chkSendErrorEventViewer.Checked ? 1 : 0;

        try
        {
            //
            // Save the task
            //
            mgr.SaveTask(sitm, DWState.DVTaskName);

            // Response.Redirect with true raises a ThreadAbortException inside this try, so the
            // catch below also sees it. The runtime rethrows that exception when the catch ends.
            Response.Redirect(@"Tasks.aspx", true);
        }
        catch (Exception ex)
        {
            this.labTaskError.Text = string.Format(Resources.Tasks.ErrorSavingTask, ex.Message);
            return;
        }
    }

    protected void SendMailWhenFail_CheckedChanged(object sender, EventArgs e)
    {
        // The mail table is only hidden, not cleared, so its text survives while it is hidden.
        // FinishClick saves that text only when the box is checked.
        if (this.chkSendMailWhenFail.Checked)
        {
            this.TabMail.Visible = true;
        }
        else
        {
            this.TabMail.Visible = false;
        }
    }
}
