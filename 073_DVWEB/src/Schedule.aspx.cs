/*
 * Backs a web form that creates a new scheduled job or edits an existing one, built from a list of
 * tasks, a trigger frequency, optional repetition, retry on error and a run-as account. On the
 * first request Page_Load fills every control, either with defaults or from the schedule named in
 * the query string, and remembers that name in view state. Later postbacks only toggle panels,
 * move tasks between the two list boxes and show or hide rows and pickers. Several handlers reset
 * hidden fields to valid values, because FinishClick validates every validator before SaveSchedule
 * copies the controls into a schedule item and hands it to the task manager with the old name.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZalviRo;
using ZalviRo.Web.UI.Controls;

using DVWEB;
using DVBLL;


/// <summary>
/// Every page event below relies on the control fields declared here, which the markup wires up by
/// name.
/// </summary>
public class DVWEB_Tasks_Schedule : System.Web.UI.Page
{
    protected ScriptManagerProxy ScriptManagerProxy1;
	protected NavBarControl ctrlNavBar;
	protected global::System.Web.UI.UpdatePanel upanGeneral;
	protected global::System.Web.UI.WebControls.Panel panGeneral;
	protected global::System.Web.UI.WebControls.Label labGenTitle;
	protected global::System.Web.UI.WebControls.Label labScheduleName;
	protected global::System.Web.UI.WebControls.TextBox txtScheduleName;
	protected global::System.Web.UI.WebControls.Label labActions;
	protected global::System.Web.UI.WebControls.Label labAvailTasks;
	protected global::System.Web.UI.WebControls.Label labRunTasks;
	/// <summary>
	/// Wrapper around lbAllTasks; Page_Load gives it, and divRunTasks, a CSS height scaled by
	/// Global.NbTasksToDisplay.
	/// </summary>
	protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAllTasks;
	protected global::System.Web.UI.WebControls.ListBox lbAllTasks;
	protected global::System.Web.UI.WebControls.ImageButton butRight;
	protected global::System.Web.UI.WebControls.ImageButton butLeft;
	protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRunTasks;
	protected global::System.Web.UI.WebControls.ListBox lbRunTasks;
	protected global::System.Web.UI.WebControls.ImageButton butUp;
	protected global::System.Web.UI.WebControls.ImageButton butDown;
	/// <summary>
	/// Server validator backed by CheckRunTasks; RightClick fires it at once so its message updates
	/// as soon as tasks are moved in.
	/// </summary>
	protected global::System.Web.UI.WebControls.CustomValidator lbRunTasksValidator;
    protected global::System.Web.UI.WebControls.Label labComment;
    protected global::System.Web.UI.WebControls.TextBox txtComment;
    protected global::System.Web.UI.WebControls.CheckBox chkActive;
    protected global::System.Web.UI.WebControls.CheckBox chkRunHighestPrivileges;
    protected global::System.Web.UI.UpdatePanel upanFrequency;
    protected global::System.Web.UI.WebControls.Panel panFrequency;
    protected global::System.Web.UI.WebControls.Label labFrequencyTitle;
    protected global::System.Web.UI.WebControls.Label labFrequency;
    protected global::System.Web.UI.WebControls.DropDownList ddlFrequency;
    /// <summary>
    /// Visibility of this row and of EndDateRow, NowRow, DailyRow, WeeklyRow, MonthlyRow1 and
    /// MonthlyRow2 is driven only by UpdateFrequencyPart from the ddlFrequency value.
    /// </summary>
    protected global::System.Web.UI.WebControls.TableRow StartDateRow;
    protected global::System.Web.UI.WebControls.Label labStartDateTime;
    protected global::System.Web.UI.WebControls.TextBox txtStartDateTime;
    protected global::TimePickerControl calStartDateTime;
    protected global::System.Web.UI.WebControls.ImageButton LoadCalendarStart;
    protected global::System.Web.UI.WebControls.TableRow EndDateRow;
    protected global::System.Web.UI.WebControls.CheckBox chkEndDate;
    protected global::System.Web.UI.WebControls.TextBox txtEndDate;
    protected global::System.Web.UI.WebControls.Calendar calEndDate;
    protected global::System.Web.UI.WebControls.ImageButton LoadCalendarEnd;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator EndDateRequiredValidator;
    protected global::System.Web.UI.WebControls.CustomValidator EndDateCustomValidator;
	/// <summary>
	/// Receives the begin-after-end message that CheckDateEnd writes when the end date precedes the
	/// start.
	/// </summary>
	protected HighlightLabel labDateEndError;
    protected global::System.Web.UI.WebControls.TableRow NowRow;
    protected global::System.Web.UI.WebControls.CheckBox chkDeleteWhenDone;
    protected global::System.Web.UI.WebControls.TableRow DailyRow;
    protected global::System.Web.UI.WebControls.Label labRunEveryDay;
    protected global::System.Web.UI.WebControls.TextBox txtRunEverynDay;
    protected global::System.Web.UI.WebControls.Label labDays;
    protected global::System.Web.UI.WebControls.TableRow WeeklyRow;
    protected global::System.Web.UI.WebControls.Label labRunEverynWeek;
    protected global::System.Web.UI.WebControls.TextBox txtRunEverynWeek;
    protected global::System.Web.UI.WebControls.Label labWeeks;
    protected global::System.Web.UI.WebControls.CheckBox chkMonday;
    protected global::System.Web.UI.WebControls.CheckBox chkTuesday;
    protected global::System.Web.UI.WebControls.CheckBox chkWednesday;
    protected global::System.Web.UI.WebControls.CheckBox chkThursday;
    protected global::System.Web.UI.WebControls.CheckBox chkFriday;
    protected global::System.Web.UI.WebControls.CheckBox chkSaturday;
    protected global::System.Web.UI.WebControls.CheckBox chkSunday;
    protected global::System.Web.UI.WebControls.TableRow MonthlyRow1;
    protected global::System.Web.UI.WebControls.RadioButton chkMonthlyDate;
    protected global::System.Web.UI.WebControls.TextBox txtMonthDay;
    protected global::System.Web.UI.WebControls.Label labOfMonthDate;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator MonthDayRequiredValidator;
    protected global::System.Web.UI.WebControls.RangeValidator MonthDayRangeValidator;
    protected global::System.Web.UI.WebControls.RadioButton chkMonthlyDow;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonthWeek;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonthDay;
    protected global::System.Web.UI.WebControls.Label labOfMonthDow;
    protected global::System.Web.UI.WebControls.TableRow MonthlyRow2;
    protected global::System.Web.UI.WebControls.Label labRunMonths;
    protected global::System.Web.UI.WebControls.CheckBox chkJanuary;
    protected global::System.Web.UI.WebControls.CheckBox chkFebruary;
    protected global::System.Web.UI.WebControls.CheckBox chkMarch;
    protected global::System.Web.UI.WebControls.CheckBox chkApril;
    protected global::System.Web.UI.WebControls.CheckBox chkMay;
    protected global::System.Web.UI.WebControls.CheckBox chkJune;
    protected global::System.Web.UI.WebControls.CheckBox chkJuly;
    protected global::System.Web.UI.WebControls.CheckBox chkAugust;
    protected global::System.Web.UI.WebControls.CheckBox chkSeptember;
    protected global::System.Web.UI.WebControls.CheckBox chkOctober;
    protected global::System.Web.UI.WebControls.CheckBox chkNovember;
    protected global::System.Web.UI.WebControls.CheckBox chkDecember;
    protected global::System.Web.UI.UpdatePanel upanRepetition;
    protected global::System.Web.UI.WebControls.Panel panRepetition;
    protected global::System.Web.UI.WebControls.Label labRepetitionTitle;
    protected global::System.Web.UI.WebControls.CheckBox chkRepeatScheduledTask;
    protected global::System.Web.UI.WebControls.Label labInterval;
    protected global::System.Web.UI.WebControls.TextBox txtRepeatInterval;
    protected global::System.Web.UI.WebControls.DropDownList ddlRepeatIntervalUnit;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RepeatIntervalRequiredValidator;
    protected global::System.Web.UI.WebControls.RangeValidator RepeatIntervalRangeValidator;
    protected global::System.Web.UI.WebControls.Label labDuration;
    protected global::System.Web.UI.WebControls.TextBox txtHourDuration;
    protected global::System.Web.UI.WebControls.Label labHourDuration;
    protected global::System.Web.UI.WebControls.TextBox txtMinuteDuration;
    protected global::System.Web.UI.WebControls.Label labMinutesDuration;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator HourDurationRequiredFieldValidator;
    protected global::System.Web.UI.WebControls.RangeValidator HourDurationRangeValidator;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator MinuteDurationRequiredFieldValidator;
    protected global::System.Web.UI.WebControls.RangeValidator MinuteDurationRangeValidator;
    protected global::System.Web.UI.UpdatePanel upanRetryOnError;
    protected global::System.Web.UI.WebControls.Panel panRetryOnError;
    protected global::System.Web.UI.WebControls.Label labRetryOnErrorTitle;
    protected global::System.Web.UI.WebControls.CheckBox chkRetryOnError;
    protected global::System.Web.UI.WebControls.DropDownList ddlRetryOnErrorInterval;
    protected global::System.Web.UI.WebControls.Label labRetryOnErrorCount;
    protected global::System.Web.UI.WebControls.TextBox txtRetryOnErrorCount;
    protected global::System.Web.UI.WebControls.Label labRetryOnErrorTimes;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RetryOnErrorRequiredValidator;
    protected global::System.Web.UI.WebControls.RangeValidator RetryOnErrorRangeValidator;
    protected global::System.Web.UI.UpdatePanel upanAccount;
    protected global::System.Web.UI.WebControls.Panel panAccountInformation;
    protected global::System.Web.UI.WebControls.Label labRunAccountTitle;
    protected global::System.Web.UI.WebControls.Label labRunAs;
    protected global::System.Web.UI.WebControls.TextBox txtRunAs;
    protected global::System.Web.UI.WebControls.Label labPassword;
    protected global::System.Web.UI.WebControls.TextBox txtPassword;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labWarningPassword;
    protected global::System.Web.UI.UpdatePanel upanSave;
    /// <summary>
    /// Shows the duplicate-name and save-failure messages set by SaveSchedule.
    /// </summary>
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labScheduleError;
    protected global::System.Web.UI.WebControls.Button butFinish;
    protected global::System.Web.UI.HtmlControls.HtmlInputButton butCancel;
	
	/// <summary>
	/// Refuses the page with HTTP 403 unless the scheduled-tasks licence is on and the current user
	/// may create schedules. The theme is assigned here because ASP.NET only accepts Page.Theme
	/// during PreInit or earlier.
	/// </summary>
	protected void Page_PreInit(object sender, EventArgs e)
    {
        if ((!Global.IsLicenceScheduledTasks) || (!DWState.DVUser.CanCreateSchedule))
        {
            throw new HttpException((int)System.Net.HttpStatusCode.Forbidden, Resources.Resources.PageForbidden);
        }
		
		Page.Theme = DWCookie.Theme;
    }
	
	/// <summary>
	/// The project culture is applied before the base call, so every later DateTime.TryParse and
	/// Convert.ToDateTime with the current culture reads dates in that culture.
	/// </summary>
	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();      

		base.InitializeCulture();
	}
	
	/// <summary>
	/// Builds the last breadcrumb entry, pointing at this same URL and labelled with the schedule
	/// name, or with the new-schedule resource text when no schedule is being edited.
	/// </summary>
	private DWMenuItems.MenuLink GetCurrentPageLink()
	{
		return new DWMenuItems.MenuLink{
			URL = Request.Url.AbsoluteUri,
			Text = DWState.DVScheduleName == null ? Resources.Tasks.NewSchedulePageTitle : DWState.DVScheduleName,
			target = "_self"
		};
	}

    /// <summary>
    /// Name of the schedule as it was when the page first loaded, kept in view state across
    /// postbacks. SaveSchedule treats null as creating a new schedule and a value as the key of the
    /// one to update or rename.
    /// </summary>
    private string ScheduleName
    {
        get { return (string)ViewState["_ScheduleName"]; }
        set { ViewState["_ScheduleName"] = value; }
    }

    /// <summary>
    /// On postbacks control values come back from view state, so the only work left is sending an
    /// expired session to the timeout page; all loading below happens on the first request only.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            if (this.Session.IsNewSession)
            {
                Response.Redirect(Global.SessionTimeoutPage, true);
            }
            return;
        }
		
		// Without a state marker in the query string, the task, schedule and tree selections left
		// from earlier navigation are cleared before the schedule name is read.
		DWState.NavMenuState = DVNavMenuState.Planify;
		
		if (DVQS.GetDWState(Page.Request.QueryString) == null)
		{
			DWState.DVTaskName = null;
			DWState.DVScheduleName = null;
			DWState.DVLastTreeTaskItem = null;
		}

        // The name is copied both to the shared DWState and to this page's view state; only the
        // view-state copy is read at save time.
        string scheduleNameArg = DVQS.GetScheduleName(Request.QueryString);
		DWState.DVScheduleName = scheduleNameArg;
        ScheduleName = scheduleNameArg;

		Page.Title = String.Format(Resources.Tasks.NewSchedulePageTitle, "");

		// The four links are projected into the nav bar's tuple type; the projection is lazy and
		// is enumerated by DataBind and again by Last below.
		var routes = new List<DWMenuItems.MenuLink>
		{
			DWState.GetHomeRootLink(""),
			DWState.GetCurrentNavMenuSectionLink(""),
			DWState.GetShedulesLink(""),
			GetCurrentPageLink()            
		}.Select(lnk => new h<string,string,string>(lnk.Text, lnk.URL, lnk.target));
							
		ctrlNavBar.DataSource = routes;
		ctrlNavBar.DataBind();
		
		Page.Title = DWDisplay.BuildPageTitle(routes.Last().Text);
		
        // Every known task starts in the available list; when a schedule is edited, its own tasks
        // are taken out of it further down.
        DVTaskManager tm = DWTasks.TaskManager;

        // Load the tasks
        foreach (DVTaskItem o in tm.TaskItems)
        {
            lbAllTasks.Items.Add(o.TaskName);
        }

        string sSizeH = (Global.NbTasksToDisplay * 1.348).ToString() + "em";
        divAllTasks.Attributes.CssStyle.Add("height", sSizeH);
        divRunTasks.Attributes.CssStyle.Add("height", sSizeH);
        // The run list starts at the two-row minimum that LeftClick and RightClick also respect.
        lbRunTasks.Rows = 2;
        lbAllTasks.Rows = Math.Max(lbAllTasks.Items.Count, 2);

        // Defaults for a new schedule are a start of now and an end date of today, so both date
        // boxes always hold parseable text, which SaveSchedule needs even when the end date is
        // off.
        txtStartDateTime.Text = DWParam.Date2Display(DateTime.Now, DVParamDataType.Date_hhmm);
        txtEndDate.Text = DWParam.Date2Display(DateTime.Today, DVParamDataType.ShortDate);

        // Run-as falls back to SYSTEM unless the task manager has a default account with a
        // non-empty user name.
        txtRunAs.Text = "SYSTEM";
        if (tm.DefaultAccountInformation != null && tm.DefaultAccountInformation.User.Length > 0)
        {
            txtRunAs.Text = tm.DefaultAccountInformation.User;
        }

        if (DWState.DVScheduleName != null)
        {
            txtScheduleName.Text = DWState.DVScheduleName;

            DVScheduleItem o = tm.GetScheduleItem(DWState.DVScheduleName);
            // A name in the query string that matches no schedule ends the request with 404 rather
            // than showing an empty form.
            if (o == null) throw new HttpException(404, "The schedule cannot be found !");

            // Load the running tasks
            foreach (DVTaskItem t in o.TaskItems)
            {
                lbRunTasks.Items.Add(t.TaskName);
                lbAllTasks.Items.Remove(t.TaskName);
            }

            lbRunTasks.Rows = Math.Max(lbRunTasks.Items.Count, 2);
            lbAllTasks.Rows = Math.Max(lbAllTasks.Items.Count, 2);

            txtComment.Text = o.Comment;

            if (o.Active == 1)
            {
                chkActive.Checked = true;
            }
            else
            {
                chkActive.Checked = false;
            }

            if (o.RunWithHighestPrivileges == 1)
            {
                chkRunHighestPrivileges.Checked = true;
            }
            else
            {
                chkRunHighestPrivileges.Checked = false;
            }

            DVScheduleItemFrequency freq = o.Frequency;

            // Stored trigger type 4 has no entry of its own in ddlFrequency: it shows as "3" with
            // the day-of-week radio chosen. Any other type selects the entry with the same number,
            // and type 3 picks the day-of-month radio.
            switch (freq.TriggerType)
            {
                case 4:
                    ddlFrequency.SelectedValue = "3";
                    chkMonthlyDow.Checked = true;
                    chkMonthlyDate.Checked = false;
                    break;

                default:
                    ddlFrequency.SelectedValue = freq.TriggerType.ToString();

                    switch (freq.TriggerType)
                    {
                        case 3:
                            chkMonthlyDate.Checked = true;
                            chkMonthlyDow.Checked = false;
                            break;
                    }
                    break;
            }

            // The delete-when-done flag is loaded only for trigger type 10, the only frequency for
            // which UpdateFrequencyPart shows NowRow.
            if (freq.TriggerType == 10)
            {
                if (freq.DeleteWhenDone == 1)
                {
                    chkDeleteWhenDone.Checked = true;
                }
                else
                {
                    chkDeleteWhenDone.Checked = false;
                }
            }
            if (freq.TriggerType != 10)
            {
                txtStartDateTime.Text = freq.DatetimeBegin.ToString();
            }

            // An end date is shown only for types that display EndDateRow and only when the
            // schedule has one; otherwise the box keeps today's date.
            if (freq.TriggerType != 10 && freq.TriggerType != 0 && freq.HasDateEnd == 1)
            {
                chkEndDate.Checked = true;
                txtEndDate.Text = freq.DateEnd.ToString("d");
            }

            // Type 1 fills the daily interval and type 2 the weekly interval with day bits, Sunday
            // being 1 and Monday through Saturday 2 to 64. For example Days of 34 (2 + 32) ticks
            // Monday and Friday.
            switch (freq.TriggerType)
            {
                case 1:
                    txtRunEverynDay.Text = freq.Interval.ToString();
                    break;

                case 2:
                    txtRunEverynWeek.Text = freq.Interval.ToString();
                    int days = freq.Days;
                    chkMonday.Checked = ((days & 2) > 0);
                    chkTuesday.Checked = ((days & 4) > 0);
                    chkWednesday.Checked = ((days & 8) > 0);
                    chkThursday.Checked = ((days & 16) > 0);
                    chkFriday.Checked = ((days & 32) > 0);
                    chkSaturday.Checked = ((days & 64) > 0);
                    chkSunday.Checked = ((days & 1) > 0);					
                    break;

                default:
                    // The monthly branch is chosen by the dropdown value set above, so it runs for
                    // both type 3 and type 4. Each month is one bit, January 1 up to December
                    // 2048; Months of 2049 ticks January and December.
                    switch (ddlFrequency.SelectedValue)
                    {
                        case "3":
                            if (chkMonthlyDate.Checked) txtMonthDay.Text = freq.DayOfMonth.ToString();
                            if (chkMonthlyDow.Checked)
                            {
                                ddlMonthDay.SelectedValue = freq.Days.ToString();
                                ddlMonthWeek.SelectedValue = freq.nWhichWeek.ToString();
                            }
                            int months = freq.Months;
                            chkJanuary.Checked = ((months & 1) > 0);
                            chkFebruary.Checked = ((months & 2) > 0);
                            chkMarch.Checked = ((months & 4) > 0);
                            chkApril.Checked = ((months & 8) > 0);
                            chkMay.Checked = ((months & 16) > 0);
                            chkJune.Checked = ((months & 32) > 0);
                            chkJuly.Checked = ((months & 64) > 0);
                            chkAugust.Checked = ((months & 128) > 0);
                            chkSeptember.Checked = ((months & 256) > 0);
                            chkOctober.Checked = ((months & 512) > 0);
                            chkNovember.Checked = ((months & 1024) > 0);
                            chkDecember.Checked = ((months & 2048) > 0);
                            break;
                    }
                    break;
            }

            // A zero duration is read as repetition off. Otherwise an interval that divides evenly
            // by 60 is shown in unit "1" (hours) and any other in unit "0" (minutes): 120 shows as
            // 2 hours, 90 as 90 minutes.
            if (freq.MinuteDuration == 0)
            {
                chkRepeatScheduledTask.Checked = false;
            }
            else
            {
                chkRepeatScheduledTask.Checked = true;

                int interval = freq.MinuteInterval;
                if (interval % 60 == 0)
                {
                    txtRepeatInterval.Text = Convert.ToString(interval / 60);
                    ddlRepeatIntervalUnit.SelectedValue = "1";
                }
                else
                {
                    txtRepeatInterval.Text = Convert.ToString(interval);
                    ddlRepeatIntervalUnit.SelectedValue = "0";
                }

                // The duration is split into hours and minutes: 135 gives 2 hours and 15 minutes,
                // which SaveSchedule rebuilds as 2 * 60 + 15.
                int duration = freq.MinuteDuration;
                txtMinuteDuration.Text = Convert.ToString(duration % 60);
                txtHourDuration.Text = Convert.ToString((duration - (duration % 60)) / 60);
            }

            DVScheduleItemAccountInfo account = o.AccountInformation;
            if (account != null)
            {
                // An empty stored user means the SYSTEM account; the password warning is shown
                // only for a named account.
                if (account.User == string.Empty)
                {
                    txtRunAs.Text = "SYSTEM";
                }
                else
                {
                    txtRunAs.Text = account.User;
                }

                labWarningPassword.Visible = txtRunAs.Text != "SYSTEM";
            }

            // A schedule with no retry settings leaves the retry checkbox off and keeps the markup
            // defaults for interval and count.
            DVScheduleItemRetryOnError retryOnError = o.RetryOnError;
            if (retryOnError != null)
            {
                chkRetryOnError.Checked = true;
                ddlRetryOnErrorInterval.SelectedValue = Convert.ToString(retryOnError.Interval);
                txtRetryOnErrorCount.Text = Convert.ToString(retryOnError.Count);
            }
            else
            {
                chkRetryOnError.Checked = false;
            }
        }

        // These bring the enabled and visible states into line with the values just loaded, for
        // new and edited schedules alike.
        UpdateFrequencyPart();
        UpdateRepeatPart();
        UpdateRetryOnErrorPart();
    }

    // Validation on shared control doesn't work with ajax
    // Called when all controls are built
    protected override void Render(HtmlTextWriter writer)
    {
        // ClientScriptManager only accepts these registrations while the page renders, which is
        // why they come before base.Render.
        Page.ClientScript.RegisterForEventValidation(upanGeneral.UniqueID, ToString());
        Page.ClientScript.RegisterForEventValidation(upanFrequency.UniqueID, ToString());
        Page.ClientScript.RegisterForEventValidation(upanRepetition.UniqueID, ToString());
        base.Render(writer);
    }

    /// <summary>
    /// Flips the general panel between shown and hidden on each click.
    /// </summary>
    protected void GeneralTitleClick(object sender, EventArgs e)
    {
        if (panGeneral.Visible)
        {
            panGeneral.Visible = false;
        }
        else
        {
            panGeneral.Visible = true;
        }
    }

    /// <summary>
    /// Each pass moves the first selected run task to the available list; items added there are
    /// unselected, so the loop ends once no run task is still selected. The available list grows
    /// one row per item once it holds more than two, and the run list shrinks but never below two
    /// rows.
    /// </summary>
    protected void LeftClick(object sender, EventArgs e)
    {
        bool needSort = lbRunTasks.SelectedIndex > -1;
        while (lbRunTasks.SelectedIndex > -1)
        {
            lbAllTasks.Items.Add(lbRunTasks.SelectedValue);
            lbRunTasks.Items.Remove(lbRunTasks.SelectedValue);
            if (lbAllTasks.Items.Count > 2)
            {
                lbAllTasks.Rows = lbAllTasks.Rows + 1;
            }

            if (lbRunTasks.Rows > 2)
            {
                lbRunTasks.Rows = lbRunTasks.Rows - 1;
            }
        }

        // The available list is re-sorted by text only when something was moved, since moved tasks
        // were appended at the end.
        if (needSort)
        {
            var items = new List<ListItem>(lbAllTasks.Items.Cast<ListItem>());
            items = items.OrderBy(x => x.Text).ToList();
            lbAllTasks.Items.Clear();
            lbAllTasks.Items.AddRange(items.ToArray());
        }
    }

    /// <summary>
    /// When a run task is selected, moved tasks go in before it and keep their order: run list A,
    /// B, C with B selected and X, Y moved gives A, X, Y, B, C. With nothing selected they are
    /// appended.
    /// </summary>
    protected void RightClick(object sender, EventArgs e)
    {
        int insertIdx = lbRunTasks.SelectedIndex;
        while (lbAllTasks.SelectedIndex > -1)
        {
            if (insertIdx >= 0)
            {
                lbRunTasks.Items.Insert(insertIdx++, lbAllTasks.SelectedValue);
            }
            else
            {
                lbRunTasks.Items.Add(lbAllTasks.SelectedValue);
            }

            lbAllTasks.Items.Remove(lbAllTasks.SelectedValue);
            if (lbAllTasks.Rows > 2)
            {
                lbAllTasks.Rows = lbAllTasks.Rows - 1;
            }

            if (lbRunTasks.Items.Count > 2)
            {
                lbRunTasks.Rows = lbRunTasks.Rows + 1;
            }
        }

        // Clearing the selection stops the next move from inserting at a stale position.
        lbRunTasks.SelectedIndex = -1;

        this.lbRunTasksValidator.Validate();
    }

    /// <summary>
    /// Selected indices are walked in ascending order, and top marks the first slot a moved item
    /// may take. A selected block already at the top stays put: with 0, 1 and 3 selected, 0 and 1
    /// push top to 2 and only item 3 moves up to index 2.
    /// </summary>
    protected void UpClick(object sender, EventArgs e)
    {
        var a = lbRunTasks.GetSelectedIndices();
        int top = 0;
        for (int i = 0; i < a.GetLength(0); i++)
        {
            var x = a[i];
            if (x > top)
            {
                // swap item with the one above it
                var item = lbRunTasks.Items[x];
                lbRunTasks.Items.Remove(item);
                lbRunTasks.Items.Insert(x - 1, item);
            }
            else
            {
                top = x + 1;
            }
        }
    }

    /// <summary>
    /// Mirror of UpClick, walking from the last selected index so that a block already at the
    /// bottom stays put: with five items and 2 and 4 selected, 4 lowers bottom to 3 and item 2
    /// moves down to index 3.
    /// </summary>
    protected void DownClick(object sender, EventArgs e)
    {
        var a = lbRunTasks.GetSelectedIndices();
        int bottom = lbRunTasks.Items.Count - 1;
        for (int i = a.GetLength(0) - 1; i >= 0; i--)
        {
            var x = a[i];
            if (x < bottom)
            {
                // swap item with the one below it
                var item = lbRunTasks.Items[x];
                lbRunTasks.Items.Remove(item);
                lbRunTasks.Items.Insert(x + 1, item);
            }
            else
            {
                bottom = x - 1;
            }
        }
    }

    /// <summary>
    /// Flips the frequency panel between shown and hidden on each click.
    /// </summary>
    protected void FrequencyTitleClick(object sender, EventArgs e)
    {
        if (panFrequency.Visible)
        {
            panFrequency.Visible = false;
        }
        else
        {
            panFrequency.Visible = true;
        }
    }

    /// <summary>
    /// Only one of the two monthly options is editable at a time; if neither radio is checked the
    /// controls keep their current state.
    /// </summary>
    protected void UpdateMonthlyPart()
    {
        if (chkMonthlyDate.Checked)
        {
            txtMonthDay.Enabled = true;
            ddlMonthWeek.Enabled = false;
            ddlMonthDay.Enabled = false;
        }
        else if (chkMonthlyDow.Checked)
        {
            txtMonthDay.Enabled = false;
            ddlMonthWeek.Enabled = true;
            ddlMonthDay.Enabled = true;
        }
    }

    /// <summary>
    /// Enables or disables every repetition input together, following the repeat checkbox.
    /// </summary>
    protected void UpdateRepeatPart()
    {
        if (chkRepeatScheduledTask.Checked)
        {
            txtRepeatInterval.Enabled = true;
            txtHourDuration.Enabled = true;
            txtMinuteDuration.Enabled = true;
            ddlRepeatIntervalUnit.Enabled = true;
        }
        else
        {
            txtRepeatInterval.Enabled = false;
            txtHourDuration.Enabled = false;
            txtMinuteDuration.Enabled = false;
            ddlRepeatIntervalUnit.Enabled = false;
        }
    }

    /// <summary>
    /// Each branch sets every frequency row, so switching between values never leaves a row from
    /// the previous choice on screen. Closing calStartDateTime and calEndDate here hides any picker
    /// left open, and the end-date box follows chkEndDate. A value matching no branch changes
    /// nothing.
    /// </summary>
    protected void UpdateFrequencyPart()
    {
        if (ddlFrequency.SelectedValue == "10")
        {
            NowRow.Visible = true;
            StartDateRow.Visible = false;
            EndDateRow.Visible = false;
            DailyRow.Visible = false;
            WeeklyRow.Visible = false;
            MonthlyRow1.Visible = false;
            MonthlyRow2.Visible = false;
        }
        else if (ddlFrequency.SelectedValue == "0")
        {
            NowRow.Visible = false;
            StartDateRow.Visible = true;
            calStartDateTime.Visible = false;
            EndDateRow.Visible = false;
            DailyRow.Visible = false;
            WeeklyRow.Visible = false;
            MonthlyRow1.Visible = false;
            MonthlyRow2.Visible = false;
        }
        else if (ddlFrequency.SelectedValue == "1")
        {
            NowRow.Visible = false;
            StartDateRow.Visible = true;
            calStartDateTime.Visible = false;
            EndDateRow.Visible = true;
            txtEndDate.Enabled = chkEndDate.Checked;
            calEndDate.Visible = false;
            DailyRow.Visible = true;
            WeeklyRow.Visible = false;
            MonthlyRow1.Visible = false;
            MonthlyRow2.Visible = false;
        }
        else if (ddlFrequency.SelectedValue == "2")
        {
            NowRow.Visible = false;
            StartDateRow.Visible = true;
            calStartDateTime.Visible = false;
            EndDateRow.Visible = true;
            txtEndDate.Enabled = chkEndDate.Checked;
            calEndDate.Visible = false;
            DailyRow.Visible = false;
            WeeklyRow.Visible = true;
            MonthlyRow1.Visible = false;
            MonthlyRow2.Visible = false;
        }
        else if (ddlFrequency.SelectedValue == "3")
        {
            NowRow.Visible = false;
            StartDateRow.Visible = true;
            calStartDateTime.Visible = false;
            EndDateRow.Visible = true;
            txtEndDate.Enabled = chkEndDate.Checked;
            calEndDate.Visible = false;
            DailyRow.Visible = false;
            WeeklyRow.Visible = false;
            MonthlyRow1.Visible = true;
            MonthlyRow2.Visible = true;
            UpdateMonthlyPart();
        }
    }

    /// <summary>
    /// Enables or disables the retry interval and count together, following the retry checkbox.
    /// </summary>
    protected void UpdateRetryOnErrorPart()
    {
        if (chkRetryOnError.Checked)
        {
            ddlRetryOnErrorInterval.Enabled = true;
            txtRetryOnErrorCount.Enabled = true;
        }
        else
        {
            ddlRetryOnErrorInterval.Enabled = false;
            txtRetryOnErrorCount.Enabled = false;
        }
    }

    protected void ddlFrequency_SelectedIndexChanged(Object sender, EventArgs e)
    {
        UpdateFrequencyPart();
    }

    /// <summary>
    /// Turning the end date on refills an emptied box with today's date, so the end-date validators
    /// and SaveSchedule's Convert.ToDateTime have text to parse.
    /// </summary>
    protected void chkEndDate_CheckedChanged(Object sender, EventArgs e)
    {
        txtEndDate.Enabled = chkEndDate.Checked;
        if (txtEndDate.Text == string.Empty)
        {
            txtEndDate.Text = DWParam.Date2Display(DateTime.Today, DVParamDataType.ShortDate);
        }
    }

    /// <summary>
    /// Opens the time picker on the typed start value, or on now when the text is one of DWParam's
    /// special display values or cannot be parsed in the current culture. The text box and its
    /// button are hidden while the picker is open and are restored by the OK and Cancel handlers.
    /// </summary>
    protected void LoadCalendarStartDateTime(Object sender, EventArgs e)
    {
        calStartDateTime.Visible = true;

        DateTime d;
		if (DWParam.IsDisplaySpecial(txtStartDateTime.Text))
		{
			d = DateTime.Now;
		}
		else
		{
			if (!DateTime.TryParse(txtStartDateTime.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
			{
				d = DateTime.Now;
			}
		}

        calStartDateTime.Initialize(d, DVParamDataType.Date_hhmm);

        txtStartDateTime.Enabled = false;
        txtStartDateTime.Visible = false;
        LoadCalendarStart.Visible = false;
    }

	/// <summary>
	/// Acts only when the event comes from this page's start picker; it writes the chosen value
	/// back in the same display format Page_Load uses, then swaps the picker for the text box.
	/// </summary>
	public void StartDateTime_OkEvent(object sender, TimePickerEventArgs e)
	{
		if (calStartDateTime == sender)
		{
            txtStartDateTime.Text = DWParam.Date2Display(e.D, DVParamDataType.Date_hhmm);
            calStartDateTime.Visible = false;
            txtStartDateTime.Visible = true;
            txtStartDateTime.Enabled = true;
            LoadCalendarStart.Visible = true;
		}
	}
	
	/// <summary>
	/// Closes the picker without changing the start text.
	/// </summary>
	public void StartDateTime_CancelEvent(object sender, TimePickerEventArgs e)
	{
		if (calStartDateTime == sender)
		{
			calStartDateTime.Visible = false;
			txtStartDateTime.Visible = true;
			txtStartDateTime.Enabled = true;
			LoadCalendarStart.Visible = true;
		}
	}
	
    /// <summary>
    /// Swaps the end-date box and its button for the calendar until a date is picked.
    /// </summary>
    protected void LoadCalendarEndDate(Object sender, EventArgs e)
    {
        calEndDate.Visible = true;
        txtEndDate.Visible = false;
        txtEndDate.Enabled = false;
        LoadCalendarEnd.Visible = false;
    }

    /// <summary>
    /// Picking a date also ticks chkEndDate, so choosing from the calendar turns the end date on
    /// without a separate click.
    /// </summary>
    protected void calEndDate_SelectionChanged(Object sender, EventArgs e)
    {
        txtEndDate.Text = calEndDate.SelectedDate.ToString("d");
        calEndDate.Visible = false;
        txtEndDate.Visible = true;
        txtEndDate.Enabled = true;
        chkEndDate.Checked = true;
        LoadCalendarEnd.Visible = true;
    }

    /// <summary>
    /// On switching to the day-of-week option, an empty or out-of-range day-of-month is reset to
    /// the range validator's minimum. SaveSchedule converts txtMonthDay whatever option is chosen,
    /// and FinishClick validates every validator, so an invalid leftover here would block saving.
    /// </summary>
    protected void Monthly_CheckedChanged(Object sender, EventArgs e)
    {
        UpdateMonthlyPart();

        if (!chkMonthlyDate.Checked)
        {
            this.MonthDayRequiredValidator.Validate();
            this.MonthDayRangeValidator.Validate();
            if (!this.MonthDayRequiredValidator.IsValid || !this.MonthDayRangeValidator.IsValid)
            {
                this.txtMonthDay.Text = this.MonthDayRangeValidator.MinimumValue;
                this.MonthDayRequiredValidator.Validate();
                this.MonthDayRangeValidator.Validate();
            }
        }
    }

    /// <summary>
    /// Flips the repetition panel between shown and hidden on each click.
    /// </summary>
    protected void RepetitionTitleClick(object sender, EventArgs e)
    {
        if (panRepetition.Visible)
        {
            panRepetition.Visible = false;
        }
        else
        {
            panRepetition.Visible = true;
        }
    }

    /// <summary>
    /// When repetition is turned off, any interval or duration field that fails its validators is
    /// reset to that validator's minimum, so disabled fields cannot fail FinishClick's validation.
    /// The group is validated again so the messages reflect the new values.
    /// </summary>
    protected void RepeatScheduledTask_CheckedChanged(Object sender, EventArgs e)
    {
        UpdateRepeatPart();

        if (!chkRepeatScheduledTask.Checked)
        {
            Page.Validate("RepeatValidationGroup");
            if (!this.RepeatIntervalRequiredValidator.IsValid || !this.RepeatIntervalRangeValidator.IsValid)
            {
                this.txtRepeatInterval.Text = this.RepeatIntervalRangeValidator.MinimumValue;
            }
            if (!HourDurationRequiredFieldValidator.IsValid || !HourDurationRangeValidator.IsValid)
            {
                this.txtHourDuration.Text = this.HourDurationRangeValidator.MinimumValue;
            }
            if (!MinuteDurationRequiredFieldValidator.IsValid || !MinuteDurationRangeValidator.IsValid)
            {
                this.txtMinuteDuration.Text = this.MinuteDurationRangeValidator.MinimumValue;
            }
            Page.Validate("RepeatValidationGroup");
        }
    }

    /// <summary>
    /// Same pattern as the repetition handler: an invalid retry count is replaced with 3 once retry
    /// is turned off, then revalidated.
    /// </summary>
    protected void RetryOnError_CheckedChanged(Object sender, EventArgs e)
    {
        UpdateRetryOnErrorPart();

        if (!chkRetryOnError.Checked)
        {
            Page.Validate("RetryOnErrorValidationGroup");
            if (!this.RetryOnErrorRequiredValidator.IsValid || !this.RetryOnErrorRangeValidator.IsValid)
            {
                this.txtRetryOnErrorCount.Text = "3";
            }
            Page.Validate("RetryOnErrorValidationGroup");
        }
    }

    /// <summary>
    /// An empty run-as box is filled with the manager's default user before validation, so a blank
    /// entry means the default account rather than a failed check.
    /// </summary>
    protected void FinishClick(object sender, EventArgs e)
    {
        DVTaskManager tm = DWTasks.TaskManager;

        if (tm.DefaultAccountInformation != null && txtRunAs.Text == string.Empty)
        {
            txtRunAs.Text = tm.DefaultAccountInformation.User;
        }

        Page.Validate();
        if (Page.IsValid)
        {
            SaveSchedule();
        }
    }

    /// <summary>
    /// Starts from a new item when the page was opened without a name, or from the stored schedule
    /// when it was; a stored schedule missing by now raises an exception.
    /// </summary>
    protected void SaveSchedule()
    {
        DVTaskManager tm = DWTasks.TaskManager;

        DVScheduleItem si = null;
        if (ScheduleName == null)
        {
            si = new DVScheduleItem();
        }
        else
        {
            si = tm.GetScheduleItem(ScheduleName);
        }

        if (si == null) throw new Exception("The schedule cannot be found !");

        // The name check is case-insensitive and runs only for a new schedule or a real rename:
        // renaming "Backup" to "BACKUP" skips it. A clash shows an error and returns before
        // anything is written.
        string newSchName = txtScheduleName.Text.Trim();
        if ((ScheduleName == null) ||
            ((ScheduleName != null) && (ScheduleName.ToLower() != newSchName.ToLower())))
        {
            if (DWTasks.TaskManager.ScheduleExists(newSchName))
            {
                labScheduleError.Text = Resources.Tasks.Sch_ExistScheduleNameError;
                return;
            }
        }

        si.ScheduleName = newSchName;
        si.Program = "d7RunTask.exe";
        si.Comment = txtComment.Text;
        si.Active = (chkActive.Checked) ? 1 : 0;
        si.RunWithHighestPrivileges = (chkRunHighestPrivileges.Checked) ? 1 : 0;

        DVScheduleItemFrequency freq = si.Frequency;
        // Monthly with the day-of-week radio is stored as trigger type 4, the reverse of the
        // mapping in Page_Load; every other choice stores the dropdown number itself.
        if ((ddlFrequency.Text == "3") && chkMonthlyDow.Checked)
        {
            freq.TriggerType = 4;
        }
        else
        {
            freq.TriggerType = Convert.ToInt32(ddlFrequency.Text);
        }
        // Both dates are converted for every frequency, including those whose date rows are
        // hidden, which is why Page_Load always leaves parseable text in both boxes.
        freq.DatetimeBegin = Convert.ToDateTime(txtStartDateTime.Text);
        freq.HasDateEnd = (chkEndDate.Checked) ? 1 : 0;
        freq.DateEnd = Convert.ToDateTime(txtEndDate.Text);

        // Only frequency "1" takes its interval from the daily box; every other frequency takes it
        // from the weekly box.
        switch (ddlFrequency.Text)
        {
            case "1":
                freq.Interval = Convert.ToInt32(txtRunEverynDay.Text);
                break;

            default:
                freq.Interval = Convert.ToInt32(txtRunEverynWeek.Text);
                break;
        }

        // The weekly day bits match those read in Page_Load; ticking Monday and Friday stores 34.
        // Any frequency other than "2" stores 0 unless monthly by day of week, which stores the
        // ddlMonthDay value instead.
        int days = 0;
        if (ddlFrequency.Text == "2")
        {
            if (chkMonday.Checked) days = days + 2;
            if (chkTuesday.Checked) days = days + 4;
            if (chkWednesday.Checked) days = days + 8;
            if (chkThursday.Checked) days = days + 16;
            if (chkFriday.Checked) days = days + 32;
            if (chkSaturday.Checked) days = days + 64;
            if (chkSunday.Checked) days = days + 1;
        }
        if ((ddlFrequency.Text == "3") && chkMonthlyDow.Checked) freq.Days = Convert.ToInt32(ddlMonthDay.Text);
        else freq.Days = Convert.ToInt32(days);
        // Day of month and week number are copied from their controls for every frequency, so
        // these controls must always hold integer text.
        freq.DayOfMonth = Convert.ToInt32(txtMonthDay.Text);
        freq.nWhichWeek = Convert.ToInt32(ddlMonthWeek.Text);

        // Months are stored only for frequency "3", with the same bits as Page_Load: January plus
        // December stores 2049; other frequencies store 0.
        int months = 0;
        if (ddlFrequency.Text == "3")
        {
            if (chkJanuary.Checked) months = months + 1;
            if (chkFebruary.Checked) months = months + 2;
            if (chkMarch.Checked) months = months + 4;
            if (chkApril.Checked) months = months + 8;
            if (chkMay.Checked) months = months + 16;
            if (chkJune.Checked) months = months + 32;
            if (chkJuly.Checked) months = months + 64;
            if (chkAugust.Checked) months = months + 128;
            if (chkSeptember.Checked) months = months + 256;
            if (chkOctober.Checked) months = months + 512;
            if (chkNovember.Checked) months = months + 1024;
            if (chkDecember.Checked) months = months + 2048;
        }
        freq.Months = months;

        // With repetition off both values stay 0, which Page_Load later reads as repetition off.
        // With it on, 2 in unit "1" becomes 120 minutes, and a duration of 2 hours 15 minutes
        // becomes 135.
        int repeatInterval = 0;
        int repeatDuration = 0;
        if (chkRepeatScheduledTask.Checked)
        {
            repeatInterval = Convert.ToInt32(txtRepeatInterval.Text);
            if (ddlRepeatIntervalUnit.Text == "1")
            {
                repeatInterval *= 60;
            }

            repeatDuration = (Convert.ToInt32(txtHourDuration.Text) * 60) + Convert.ToInt32(txtMinuteDuration.Text);
        }
        freq.MinuteInterval = repeatInterval;
        freq.MinuteDuration = repeatDuration;

        // Copied from the checkbox whatever the frequency, though the checkbox is shown only for
        // frequency "10".
        freq.DeleteWhenDone = (chkDeleteWhenDone.Checked) ? 1 : 0;

        // A retry object is attached only when retry is ticked; otherwise the item's retry
        // settings are set to null.
        if (chkRetryOnError.Checked == true)
        {
            DVScheduleItemRetryOnError retryOnErr = new DVScheduleItemRetryOnError();
            retryOnErr.Interval = Convert.ToInt32(ddlRetryOnErrorInterval.SelectedValue);
            retryOnErr.Count = Convert.ToInt32(txtRetryOnErrorCount.Text);
            si.RetryOnError = retryOnErr;
        }
        else
        {
            si.RetryOnError = null;
        }

        // Save the running tasks
        si.jobs.Clear();
        foreach (ListItem tsk in lbRunTasks.Items)
        {
            si.jobs.Add(tsk.Text);
        }

        // Account details are stored only when run-as differs, case-insensitively, from the
        // manager's default user, or when there is no default and run-as is not SYSTEM. With
        // default "admin" and run-as "SYSTEM", an account with empty user and password is stored;
        // run-as equal to the default stores null.
        if ((tm.DefaultAccountInformation != null && tm.DefaultAccountInformation.User.ToUpper() != txtRunAs.Text.ToUpper()) ||
            (tm.DefaultAccountInformation == null && txtRunAs.Text.ToUpper() != "SYSTEM"))
        {
            var newAccInfo = new DVScheduleItemAccountInfo();

            if (txtRunAs.Text.ToUpper() != "SYSTEM")
            {
                newAccInfo.User = txtRunAs.Text;
                newAccInfo.Pwd = txtPassword.Text;
            }
            else
            {
                newAccInfo.User = string.Empty;
                newAccInfo.Pwd = string.Empty;
            }

            si.AccountInformation = newAccInfo;
        }
        else
        {
            si.AccountInformation = null;
        }

        try
        {
            // The original name, or null for a new schedule, is passed so the manager can find the
            // entry being replaced when the name has changed. Any exception from saving is shown
            // in labScheduleError and the form stays open.
            tm.SaveSchedule(si, ScheduleName);

            Response.Redirect("~/Tasks/Schedules.aspx", true);
        }
        catch (Exception ex)
        {
            labScheduleError.Text = String.Format(Resources.Tasks.ErrorSavingSchedule, ex.Message);
        }
    }

    /// <summary>
    /// Accepts a start that parses in the current culture and lies between the two bounds, both
    /// included; the bounds themselves are parsed with DateTime.Parse.
    /// </summary>
    protected void CheckDateTimeBegin(object source, ServerValidateEventArgs args)
    {
        DateTime minDate = DateTime.Parse("1000/12/28");
        DateTime maxDate = DateTime.Parse("9999/12/28");
        DateTime d;
        if (!DateTime.TryParse(args.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
        {
            args.IsValid = false;
        }
        else
        {
            if ((d > maxDate) || (d < minDate))
            {
                args.IsValid = false;
            }
            else
            {
                args.IsValid = true;
            }
        }
    }

    /// <summary>
    /// Runs the same parse and range test as CheckDateTimeBegin on the end date, then compares it
    /// with the start only when the end date is enabled and the start parses.
    /// </summary>
    protected void CheckDateEnd(object source, ServerValidateEventArgs args)
    {
        DateTime minDate = DateTime.Parse("1000/12/28");
        DateTime maxDate = DateTime.Parse("9999/12/28");
        DateTime d;
        if (!DateTime.TryParse(args.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
        {
            args.IsValid = false;
        }
        else
        {
            if ((d > maxDate) || (d < minDate))
            {
                args.IsValid = false;
            }
            else
            {
                args.IsValid = true;
            }
        }

        DateTime beginDate;

        // The end date has no time part and parses to midnight, so a start at 10:00 on the same
        // day is later than the end and fails this check.
        if (args.IsValid)
        {
            if (chkEndDate.Checked)
            {
                if (DateTime.TryParse(txtStartDateTime.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out beginDate))
                {
                    if (beginDate > d)
                    {
                        labDateEndError.Text = Resources.Tasks.Sch_BeginDateGreaterEndDateError;
                        args.IsValid = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// At least one weekday must be ticked.
    /// </summary>
    protected void CheckDaySelected(object source, ServerValidateEventArgs args)
    {
        args.IsValid = (chkMonday.Checked || chkTuesday.Checked || chkWednesday.Checked || chkThursday.Checked || chkFriday.Checked || chkSaturday.Checked || chkSunday.Checked);
    }

    /// <summary>
    /// At least one month must be ticked.
    /// </summary>
    protected void CheckMonthSelected(object source, ServerValidateEventArgs args)
    {
        args.IsValid = (chkJanuary.Checked || chkFebruary.Checked || chkMarch.Checked || chkApril.Checked || chkMay.Checked || chkJune.Checked || chkJuly.Checked || chkAugust.Checked || chkSeptember.Checked || chkOctober.Checked || chkNovember.Checked || chkDecember.Checked);
    }

    /// <summary>
    /// A schedule must run at least one task; an empty run list fails validation.
    /// </summary>
    protected void CheckRunTasks(Object sender, ServerValidateEventArgs e)
    {
        if (lbRunTasks.Items.Count > 0)
        {
            e.IsValid = true;
        }
        else
        {
            e.IsValid = false;
        }
    }
}
