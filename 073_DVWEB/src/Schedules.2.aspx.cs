/*
 * Lists schedules in a paged, searchable grid and acts on them. PreInit requires the
 * scheduled-tasks licence and the user's schedule-creation right. Row commands delete or run the
 * schedule named in the command argument, or build a run shortcut for it. Static page methods,
 * enabled on the master page's ScriptManager on the first load, let client script fetch each
 * schedule's status, run times, last result and comment through DWTasks. The grid's page size
 * starts at Global.GridPageSize and can be changed through a hidden field.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using DVBLL;
using System.Web.Services;
using DVWEB;

public partial class DVWEB_Tasks_Schedules : System.Web.UI.Page
{
    /// <summary>
    /// Missing the licence or the schedule-creation right throws a 403 before anything renders.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if ( !Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateSchedule )
        {
            throw new HttpException((int) System.Net.HttpStatusCode.Forbidden, Resources.Resources.PageForbidden);
        }
        
        // Set the theme too
        Page.Theme = DWCookie.Theme;
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink() { URL = this.Request.Url.AbsolutePath, Text = Resources.Tasks.TASKS_Schedules, target = "_self" };
    }

    protected override void InitializeCulture() 
    {
        // Adapt also the current display. Best to do it here
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if ( this.IsPostBack )
        {
            // Postbacks only call ManageNewSession. The nav bar, the default button and the
            // starting page size are set only on the first load.
            Global.ManageNewSession( Session, Response);
        
            return;
        }
        
        ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;            
        

        // Manage the new navigation menu
        // ==============================
        DWState.NavMenuState = DVNavMenuState.Planify;

        List<DWMenuItems.MenuLink> arLink = new List<DWMenuItems.MenuLink>();
        arLink.Add(DWState.GetHomeRootLink(""));                // Root

        arLink.Add(DWState.GetCurrentNavMenuSectionLink(""));       // Section title

        // Add current page
        arLink.Add(GetCurrentPageLink());
        // ==============================

        var strbind = from lnk in arLink select new { lnk.Text, lnk.URL, lnk.target };
        ctrlNavBar.DataSource = strbind;
        ctrlNavBar.DataBind();
        string strLastItem = strbind.Last().Text;
        this.Page.Title = DWDisplay.BuildPageTitle(strLastItem);

        // Pressing Enter in the form triggers the search button, and the search box gets the
        // initial focus.
        Form.DefaultButton = this.butSearch.UniqueID;
        Form.DefaultFocus = this.txtSearch.UniqueID;


        this.gridScheduleItems.PageSize = Global.GridPageSize;
    }

    protected void NewScheduleClick(object sender, EventArgs e)
    {
        Response.Redirect(@"~/Tasks/Schedule.aspx", true);
    }

    /// <summary>
    /// Change the number of displayed tasks 
    /// </summary>
    /// 
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void SetSchedulesPageSize_Click(object sender, EventArgs e)
    {
        try
        {
            int intPageSize;
            // Only a parseable value that differs from the current size is applied. For example,
            // "25" with size 10 sets 25, while "abc" or "10" changes nothing. A value below 1
            // makes the PageSize setter throw, and the empty catch swallows that.
            if (Int32.TryParse(this.hidSchedsPageSize.Value, out intPageSize))
                if (intPageSize != this.gridScheduleItems.PageSize)
                    this.gridScheduleItems.PageSize = intPageSize;
        }
        catch (Exception ) { }
    }


    protected void gridScheduleItems_RowCreated(object sender, GridViewRowEventArgs e)
    {
        //
        // Manage the footer
        //
        GridView theGrid = sender as GridView;
        // Only the footer row is changed: it goes to MergeRowCells with index 0, and imaNew is
        // hidden for users without the schedule-creation right.
        if (e.Row.RowType == DataControlRowType.Footer)
        {
            ZalviRo.Web.UI.Controls.GridView.MergeRowCells(theGrid, e.Row, 0);

            if (!DWState.DVUser.CanCreateSchedule)
            {
                WebControl imaNewSched = e.Row.FindControl(@"imaNew") as WebControl;
                if (imaNewSched != null)
                    imaNewSched.Visible = false;
            }
        }
    }

    protected void gridScheduleItems_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        switch (e.CommandName)
        {
            // The command argument carries the schedule name. Delete rebinds the grid, while run
            // does not.
            case "DeleteSchedule":
                {
                    string strName = e.CommandArgument.ToString();

                    DVTaskManager mgr = DWTasks.TaskManager;
                    mgr.DeleteSchedule(strName);
                    gridScheduleItems.DataBind();
                }
                break;

            case "RunSchedule":
                {
                    string strName = e.CommandArgument.ToString();

                    DVTaskManager mgr = DWTasks.TaskManager;
                    mgr.RunSchedule(strName);
                }
                break;

            case "DisplayShortcut":
                {
                    string strSchedName = e.CommandArgument.ToString();

                    // The shortcut is built from the value GetSchemeUserPasswordHostAndPort
                    // returns for the current request, plus the schedule name, and is shown in
                    // txtRunShortcut.
                    txtRunShortcut.Text = DWTasks.BuildRunScheduleURLShortcut(ZalviRo.ZalviroUri.GetSchemeUserPasswordHostAndPort(System.Web.HttpContext.Current.Request), strSchedName);

                    labRunShortcut.Text = string.Format(Resources.Tasks.ShareRunTitle, strSchedName);

                    // On a server whose OS major version is below 6, a warning is added to
                    // labTaskError.
                    if ( Environment.OSVersion.Version.Major < 6 )
                        labTaskError.Text = @"Warning: parameters values cannot be forced in shortcuts with the operating system of the server";
                }
                break;
        }
    }


    /// <summary>
    /// Plain data returned to client script by the page methods. All run values arrive as
    /// preformatted strings.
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

  [System.Web.Services.WebMethod(EnableSession = true)]
  public static List<ScheduleInfos> GetSchedulesInfos(List<string> schedulesNames)
  {
      try
      {
          // Sets the UI culture to the thread's culture, so resource strings use the same language
          // as formatting.
          Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

          string strSchedStatus;
          string strSchedLastRun;
          string strSchedNextRun;
          string strSchedLastRunResult;
          string strSchedLastRunError;

          // Names are looked up in order, so the result has one entry per input name, duplicates
          // included, and an empty list gives an empty result. Any failure, including a null list,
          // becomes a SoapException that carries the message.
          int intSchedCount = schedulesNames.Count;
          List<ScheduleInfos> infos = new List<ScheduleInfos>();
          for (int i = 0; i < intSchedCount; i++)
          {
              string strSchedName = schedulesNames[i];

              DWTasks.GetScheduleInfos(strSchedName, out strSchedStatus, out strSchedLastRun, out strSchedNextRun, out strSchedLastRunResult, out strSchedLastRunError);

              infos.Add(new ScheduleInfos(strSchedName, strSchedStatus, strSchedLastRun, strSchedNextRun, strSchedLastRunResult, strSchedLastRunError));
          }
          return infos;
      }
      catch (Exception ex)
      {
          throw new SoapException(ex.Message, SoapException.ServerFaultCode);
      }
  }

  [System.Web.Services.WebMethod(EnableSession = true)]
  public static ScheduleInfos GetScheduleInfos(string scheduleName)
  {
      try
      {
          // Set the culture from the cookie
          Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(DWCookie.Language);
          Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(DWCookie.Language);

          string strSchedStatus;
          string strSchedLastRun;
          string strSchedNextRun;
          string strSchedLastRunResult;
          string strSchedLastRunError;

          DWTasks.GetScheduleInfos(scheduleName, out strSchedStatus, out strSchedLastRun, out strSchedNextRun, out strSchedLastRunResult, out strSchedLastRunError);

          return new ScheduleInfos(scheduleName, strSchedStatus, strSchedLastRun, strSchedNextRun, strSchedLastRunResult, strSchedLastRunError);
      }
      catch (Exception ex)
      {
          throw new SoapException(ex.Message, SoapException.ServerFaultCode);
      }
  }

  protected void SearchSchedulesClick(object sender, EventArgs e)
  {
      // Search rebinds the grid and shows the cancel button. Cancel clears txtSearch, rebinds the
      // grid and hides the button again.
      this.gridScheduleItems.DataBind();
      this.butCancelSearch.Visible = true;
  }

  protected void CancelSearchSchedulesClick(object sender, EventArgs e)
  {
      this.txtSearch.Text = string.Empty;
      this.gridScheduleItems.DataBind();
      this.butCancelSearch.Visible = false;
  }

  [System.Web.Services.WebMethod(EnableSession = true)]
  public static string GetScheduleComment(string schedName)
  {
      // Returns the HTML-encoded name, followed by <br/> and the encoded comment when the schedule
      // exists and its comment is non-empty. For example, name "A&B" with comment "x" gives
      // "A&amp;B<br/>x".
      string strResult = HttpUtility.HtmlEncode(schedName);
      DVScheduleItem itm = DWTasks.TaskManager.GetScheduleItem(schedName);
      if (itm != null)
      {
          if (itm.Comment.Length > 0)
              strResult = strResult + @"<br/>" + HttpUtility.HtmlEncode(itm.Comment);
      }
      return strResult;
  }
}
