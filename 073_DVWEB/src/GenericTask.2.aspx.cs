/*
 * Edits or creates one generic scheduled task (a task with a run command) for administrators who
 * hold the scheduled-task licence. On first load, the task name comes from the query string and is
 * kept in view state. If a generic-type task exists under that name, its comment, command and
 * failure settings fill the form. On the Finish postback, that same view-state name decides
 * between a new item and the stored one. The form is copied into the item, the task manager saves
 * it, and the browser returns to the task list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using Resources;

using DVWEB;
using DVBLL;

using static DVWEB.DWMenuItems;

using ZalviRo.Security.Cryptography;
using ZalviRo;

public partial class DVWEB_Tasks_GenericTask : System.Web.UI.Page
{
    #region override Methods

    protected void Page_PreInit(Object sender, EventArgs e)
    {
        // The user must be an administrator and the licence must include scheduled tasks;
        // otherwise the request ends with HTTP 403 before any state or control is touched.
        if (!DWState.DVUser.IsAdministrator || !Global.IsLicenceScheduledTasks)
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }
        // The theme is set here because ASP.NET accepts Page.Theme only during PreInit; the value
        // comes from the user's cookie.
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Exposes the page view state so the original task name survives from the first load to the
    /// Finish postback.
    /// </summary>
    public StateBag WorkingState
    {
        get { return this.ViewState; }
    }

    #endregion

    #region Privates methods
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        DWMenuItems.MenuLink link = new DWMenuItems.MenuLink();
        link.URL = Request.Url.ToString();
        // A null task name means a new task, so the breadcrumb and page title fall back to the
        // new-task caption.
        link.Text = DWState.DVTaskName == null ? Resources.Tasks.NewGenericTaskPageTitle : DWState.DVTaskName;
        link.target = "_self";
        return link;
    }
    #endregion

    #region Events Handlers

    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (IsPostBack)
        {
            // Postbacks only run the session check; the form values come back through the controls
            // and view state.
            Global.ManageNewSession(Session, Response);
        }
        else
        {
            DWState.NavMenuState = DVWEB.DVNavMenuState.Planify;

            // Without DW state in the query string, the page was reached afresh, so task, schedule
            // and tree names left in session state by earlier navigation are cleared before the
            // task name is read.
            if (DVBLL.DVQS.GetDWState(this.Page.Request.QueryString) == null)
            {
                DWState.DVTaskName = null;
                DWState.DVScheduleName = null;
                DWState.DVLastTreeTaskItem = null;
            }

            DWState.DVTaskName = DVBLL.DVQS.GetTaskName(Request.QueryString);
            // FinishClick reads the original name from here rather than from the text box, which
            // is how it detects a rename.
            WorkingState["TaskName"] = DWState.DVTaskName;

            List<MenuLink> lm = new List<MenuLink>();
            lm.Add(DWState.GetHomeRootLink(""));
            lm.Add(DWState.GetCurrentNavMenuSectionLink(""));
            lm.Add(DWState.GetTasksLink(""));
            lm.Add(GetCurrentPageLink());

            var NavPath = lm.Select(lnk => new { lnk.Text, lnk.URL, lnk.target });

            ctrlNavBar.DataSource = NavPath;
            ctrlNavBar.DataBind();
            Page.Title = DWDisplay.BuildPageTitle(NavPath.Last().Text);

            if (DWState.DVTaskName != null)
            {
                txtTaskName.Text = DWState.DVTaskName;

                DVTaskManager taskmanager = DWTasks.TaskManager;
                DVTaskItem ti = taskmanager.GetTaskItem(DWState.DVTaskName);

                // If no task has this name, or the task is of another type, the form stays empty
                // apart from the name.
                if (ti != null && ti.TaskType == DVTaskItem.TASK_GENERIC_TYPE)
                {
                    DVGenericTaskItem gti = (DVGenericTaskItem)ti;

                    txtComment.Text = ti.Comment;
                    txtRunCommand.Text = gti.Runcommand;

                    // Failure flags are stored as integers, where 1 means checked.
                    chkCriticalTask.Checked = (gti.FailMgt.CriticalTask == 1);
                    chkSendMailWhenFail.Checked = (gti.FailMgt.SendErrorMail == 1);

                    // The mail fields are loaded and the mail tab shown only when the send-mail
                    // flag is set.
                    if (chkSendMailWhenFail.Checked)
                    {
                        TabMail.Visible = true;

                        txtMailFrom.Text = gti.FailMgt.MailFrom;
                        txtMailTo.Text = gti.FailMgt.MailTo;
                        txtMailSubject.Text = gti.FailMgt.MailSubject;
                        txtMailBody.Text = gti.FailMgt.MailBody;
                    }

                    chkSendErrorEventViewer.Checked = (gti.FailMgt.SendErrorToEventViewer == 1);
                }
            }
        }
    }

    #endregion

    #region Controls Handlers

    protected void FinishClick(System.Object sender, EventArgs e)
    {
        if (!Page.IsValid)
        { 
            return;
        }

        DVTaskManager taskmanager = DWTasks.TaskManager;
        // The name captured on first load; null means creation mode, and anything else means the
        // stored task with that name is edited.
        DWState.DVTaskName = (string)WorkingState["TaskName"];

        DVTaskItem ti = null;

        if (DWState.DVTaskName == null)
        {
            ti = new DVGenericTaskItem();
        }
        else
        {
            ti = taskmanager.GetTaskItem(DWState.DVTaskName);
        }
        // A name that no longer resolves to a generic task stops the save with an exception
        // instead of writing over a task of another type.
        if (ti == null || ti.TaskType != DVTaskItem.TASK_GENERIC_TYPE)
            throw new Exception("The generic task cannot be found !");

        string taskName = txtTaskName.Text.Trim();

        // Uniqueness is checked only for a new task or a rename, compared case-insensitively.
        // Renaming "Backup" to "backup" skips the check, while renaming "Backup" to "Backup2"
        // stops with an error if "Backup2" exists.
        if (DWState.DVTaskName == null || (DWState.DVTaskName != null 
            && DWState.DVTaskName.ToLower() != taskName.ToLower()))
        {
            if (DWTasks.TaskManager.TaskExists(taskName))
            {
                labTaskError.Text = Resources.Tasks.Task_ExistTaskNameError;
                return;
            }
        }

        DVGenericTaskItem gti = (DVGenericTaskItem)ti;

        ti.TaskName = taskName;
        ti.Comment = txtComment.Text;
        ti.TaskOwner = DWState.DVUser.User;
        gti.Runcommand = txtRunCommand.Text;
        gti.FailMgt.CriticalTask = chkCriticalTask.Checked ? 1 : 0;
        gti.FailMgt.SendErrorMail = chkSendMailWhenFail.Checked ? 1 : 0;

        if (chkSendMailWhenFail.Checked)
        {
            gti.FailMgt.MailFrom = txtMailFrom.Text;
            gti.FailMgt.MailTo = txtMailTo.Text;
            gti.FailMgt.MailSubject = txtMailSubject.Text;
            gti.FailMgt.MailBody = txtMailBody.Text;
        }
        else
        {
            // When mail on failure is off, the mail fields are cleared, so addresses from an
            // earlier save do not stay in the stored task.
            gti.FailMgt.MailFrom = null;
            gti.FailMgt.MailTo = null;
            gti.FailMgt.MailSubject = null;
            gti.FailMgt.MailBody = null;
        }
        gti.FailMgt.SendErrorToEventViewer = chkSendErrorEventViewer.Checked ? 1 : 0;

        try
        {
            // The original name (null for a new task) is passed next to the item, which already
            // carries the possibly new name.
            taskmanager.SaveTask(ti, DWState.DVTaskName);
            Response.Redirect("Tasks.aspx", true);
        }
        catch (System.Exception error)
        {
            // A save failure keeps the user on the page and shows the exception message in the
            // error label.
            labTaskError.Text = string.Format(Resources.Tasks.ErrorSavingTask, error.Message);
         
        }

    }
    #endregion

   /// <summary>
   /// Runs on the checkbox postback, so the mail tab appears or disappears as soon as the box is
   /// toggled, using the same rule as the load and save code.
   /// </summary>
   protected void SendMailWhenFail_CheckedChanged(object sender, EventArgs e)
    {
        if (chkSendMailWhenFail.Checked)
        {
            TabMail.Visible = true;
        }
        else
        {
            TabMail.Visible = false;
        }


    }
}
