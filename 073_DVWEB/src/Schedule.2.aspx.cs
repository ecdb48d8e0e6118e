/*
 * Lets a user create a schedule, or edit a saved one, that runs an ordered list of tasks, and sets
 * its frequency, repetition and run-as account. On the first request Page_Load fills both task
 * lists from the task manager and, when DWState.DVScheduleName names a saved schedule, decodes its
 * trigger type, day and month bit masks, repeat minutes and account into the controls. Postbacks
 * drive the panel toggles, the list moves, the date pickers and the handlers that show or enable
 * parts of the form; UpdateFrequencyPart, UpdateMonthlyPart and UpdateRepeatPart keep that state
 * in step with the current choices. FinishClick validates the form, then SaveSchedule encodes the
 * controls back into the schedule item and saves it through the task manager. DVScheduleName is
 * the shared state that decides between a new schedule (null) and an edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Globalization;
using DVBLL;

public partial class DVWEB_Tasks_Schedule : Page
{
    #region Basic

    /// <summary>
    /// Runs before anything else on the page, so a request without the scheduled-tasks licence
    /// flag, or from a user who can't create schedules, ends here with a 403 and no handler below
    /// runs. The theme is set here because ASP.NET accepts Page.Theme only up to PreInit.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Check licence
        if (!DVWEB.Global.IsLicenceScheduledTasks || !DVWEB.DWState.DVUser.CanCreateSchedule)
        {
            throw (new HttpException(403, Resources.Resources.PageForbidden));
        }
        this.Page.Theme = DVWEB.DWCookie.Theme;
    }

    /// <summary>
    /// Sets the request culture before the base call. It matters here because the pickers,
    /// validators and SaveSchedule parse and format dates with the current culture.
    /// </summary>
    protected override void InitializeCulture()
    {
        DVWEB.DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    /// <summary>
    /// Builds the last breadcrumb, which points at the current URL. Its text is the schedule name
    /// when editing, or the new-schedule title when DVScheduleName is null.
    /// </summary>
    private DVWEB.DWMenuItems.MenuLink GetCurrentPageLink()
    {
        DVWEB.DWMenuItems.MenuLink ret;

        ret = new DVWEB.DWMenuItems.MenuLink();
        ret.URL = Request.Url.AbsoluteUri;
        ret.Text = DVWEB.DWState.DVScheduleName == null ?
            Resources.Tasks.NewSchedulePageTitle :
            DVWEB.DWState.DVScheduleName;
        ret.target = "_self";

        return ret;
    }

    #endregion

    //=================================================================================
    //   PAGE EVENTS HANDLERS
    //=================================================================================
    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // Controls keep their values through view state, so all the loading below runs only on the
        // first request. A new session on a postback means the old one expired, so the user is
        // sent to the timeout page and the response ends there.
        if (IsPostBack)
        {
            // ckeck if session object are reloaded after timeout
            if (Session.IsNewSession)
            {
                Response.Redirect(DVWEB.Global.SessionTimeoutPage, true);
            }
            return;
        }

        // Mandatory State
        DVWEB.DWState.NavMenuState = DVWEB.DVNavMenuState.Planify;

        // Reset context if no state param is passed in the URL
        if (DVQS.GetDWState(Page.Request.QueryString) == null)
        {
            // With no state parameter, context left over from other pages is cleared.
            // DVScheduleName is then set again from the query string, so a schedule name in the
            // URL still opens that schedule.
            DVWEB.DWState.DVTaskName = null;
            DVWEB.DWState.DVScheduleName = null;
            DVWEB.DWState.DVLastTreeTaskItem = null;
        }

        // Get session states from parameters
        DVWEB.DWState.DVScheduleName = DVQS.GetScheduleName(Request.QueryString);

        // Page Title
        Page.Title = String.Format(Resources.Tasks.NewSchedulePageTitle, "");
        // Navigation bar
        List<DVWEB.DWMenuItems.MenuLink> menu =  new List<DVWEB.DWMenuItems.MenuLink>();
        // Breadcrumb order is home, current section, schedules list, then this page. The
        // projection below is what the nav bar binds to, and its last text also becomes the page
        // title.
        menu.Add(DVWEB.DWState.GetHomeRootLink());
        menu.Add(DVWEB.DWState.GetCurrentNavMenuSectionLink());
        menu.Add(DVWEB.DWState.GetShedulesLink());
        menu.Add(GetCurrentPageLink());
        var source = menu.Select(
            lnk => new { Text = lnk.Text, URL = lnk.URL, target = lnk.target }
        );
        // datasource for navbar
        ctrlNavBar.DataSource = source;
        ctrlNavBar.DataBind();

        // Build Title : [ <sitename> - <nav path> ]
        Page.Title = DVWEB.DWDisplay.BuildPageTitle(source.Last().Text);

        // The same task manager supplies every task and saved schedule here, and FinishClick and
        // SaveSchedule use it again.
        DVTaskManager tskManager = DVWEB.DWTasks.TaskManager;

        // fill box with not scheduled jobs
        foreach (DVTaskItem job in tskManager.TaskItems)
        {
            // Every known task starts in the available list. Tasks already in the edited schedule
            // are moved out of it further down.
            lbAllTasks.Items.Add(job.TaskName);
        }

        // Both list containers get a height that scales with NbTasksToDisplay; for example, 10
        // gives "13.48em".
        string strDisplayHeight = ((double)(DVWEB.Global.NbTasksToDisplay) * 1.348).ToString() + "em";
        divAllTasks.Attributes.CssStyle.Add("height", strDisplayHeight);
        divRunTasks.Attributes.CssStyle.Add("height", strDisplayHeight);
        // Rows follows the item count with a minimum of 1, so the empty run list of a new schedule
        // shows one row. The arrow handlers later change Rows by one per moved item.
        lbRunTasks.Rows = 1;
        lbAllTasks.Rows = Math.Max(lbAllTasks.Items.Count, 1);

        // Defaults for a new schedule are a start of now and an end date of today; an edited
        // schedule overwrites them below.
        txtStartDateTime.Text = DVWEB.DWParam.Date2Display(DateTime.Now, DVParamDataType.Datetime);
        txtEndDate.Text = DVWEB.DWParam.Date2Display(DateTime.Today, DVParamDataType.Date);

        // default account for schedule
        txtRunAs.Text = "SYSTEM";
        // Run-as defaults to SYSTEM unless the task manager has a default account with a non-empty
        // user name.
        if (tskManager.DefaultAccountInformation != null && tskManager.DefaultAccountInformation.User.Length > 0)
        {
            txtRunAs.Text = tskManager.DefaultAccountInformation.User;
        }

        // Scheduled
        if (DVWEB.DWState.DVScheduleName != null)
        {
            txtScheduleName.Text = DVWEB.DWState.DVScheduleName;

            // Get schedule from WCF task manager
            DVScheduleItem schedItem = tskManager.GetScheduleItem(DVWEB.DWState.DVScheduleName);
            // A schedule name in state that matches no saved schedule ends the request with a 404.
            if (schedItem == null)
            {
                throw (new HttpException(404, "The schedule cannot be found !"));
            }

            // Fill Run tasks list box.
            foreach (DVTaskItem job in schedItem.TaskItems)
            {
                // The run list takes the schedule's task order, and each of its tasks is removed
                // by name from the available list, so a task shows in only one of the two lists.
                lbRunTasks.Items.Add(job.TaskName);
                lbAllTasks.Items.Remove(job.TaskName);
            }
            lbRunTasks.Rows = Math.Max(lbRunTasks.Items.Count, 1);
            lbAllTasks.Rows = Math.Max(lbAllTasks.Items.Count, 1);

            // Fill other textboxes.
            txtComment.Text = schedItem.Comment;

            // Active and RunWithHighestPrivileges are stored as integers: 1 ticks the box and any
            // other value clears it.
            if (schedItem.Active == 1)
            {
                chkActive.Checked = true;
            }
            else
            {
                chkActive.Checked = false;
            }

            if (schedItem.RunWithHighestPrivileges == 1)
            {
                chkRunHighestPrivileges.Checked = true;
            }
            else
            {
                chkRunHighestPrivileges.Checked = false;
            }

            // Trigger new interface.
            DVScheduleItemFrequency intf = schedItem.Frequency;

            // The drop-down has no entry for trigger type 4 (monthly by weekday). It is shown as
            // Monthly "3" with the weekday checkbox, while type 3 ticks the by-date checkbox. For
            // example, type 4 selects "3" and checks chkMonthlyDow; SaveSchedule maps "3" plus
            // chkMonthlyDow back to 4.
            int iTriggerType = intf.TriggerType;
            if (iTriggerType != 4) // MonthlyDay
            {
                ddlFrequency.SelectedValue = intf.TriggerType.ToString();
                if (iTriggerType == 3) // Monthly
                {
                    chkMonthlyDate.Checked = true;
                    chkMonthlyDow.Checked = false;
                }
            }
            else
            {
                ddlFrequency.SelectedValue = "3"; // Monthly
                chkMonthlyDow.Checked = true;
                chkMonthlyDate.Checked = false;
            }

            // Now: delete when done.
            if (iTriggerType == 10)
            {
                // DeleteWhenDone is loaded only for the Now type (10); for other types the
                // checkbox keeps its markup default.
                if (intf.DeleteWhenDone == 1)
                {
                    chkDeleteWhenDone.Checked = true;
                }
                else
                {
                    chkDeleteWhenDone.Checked = false;
                }
            }

            // Set beginning datetime.
            if (iTriggerType != 10)
            {
                // For Now, the start stays at the current time set above; every other type shows
                // its stored start, formatted with the current culture.
                txtStartDateTime.Text = intf.DatetimeBegin.ToString();
            }
            // The end date is loaded only for recurring types and only when HasDateEnd is 1.
            // Otherwise the box stays unticked with today's date in the text.
            if (iTriggerType != 10 && iTriggerType != 0 && intf.HasDateEnd == 1) // Not Now, not Once
            {
                chkEndDate.Checked = true;
                txtEndDate.Text = intf.DateEnd.ToString("d");
            }

            // If daily.
            if (iTriggerType == 1)
            {
                // The one Interval field counts days for daily schedules and weeks for weekly
                // ones.
                txtRunEverynDay.Text = intf.Interval.ToString();
            }
            else if (iTriggerType == 2) // If weekly.
            {
                txtRunEverynWeek.Text = intf.Interval.ToString();

                // Few bits manipulation...
                int iDays = intf.Days;

                // Days is a bit mask with Sunday as 1 and Monday 2, doubling up to Saturday 64.
                // For example, 42 (32+8+2) ticks Friday, Wednesday and Monday.
                chkMonday.Checked = ((iDays & 2) > 0); // (0x02 == 2)
                chkTuesday.Checked = ((iDays & 4) > 0); // (0x04 == 4)
                chkWednesday.Checked = ((iDays & 8) > 0); // (0x08 == 8)
                chkThursday.Checked = ((iDays & 16) > 0); // (0x10 == 16)
                chkFriday.Checked = ((iDays & 32) > 0); // (0x20 == 32)
                chkSaturday.Checked = ((iDays & 64) > 0); // (0x40 == 64)
                chkSunday.Checked = ((iDays & 1) > 0); // (0x01 == 1)

            }
            else if (ddlFrequency.SelectedValue == "3") // If monthly
            {
                // The test uses the drop-down value, so both type 3 and type 4 reach this branch.
                // In weekday mode, Days holds the weekday drop-down value and nWhichWeek the week
                // value. Each must match an item in its drop-down, because setting SelectedValue
                // to an unknown value throws.
                if (chkMonthlyDate.Checked) // Using date.
                {
                    txtMonthDay.Text = intf.DayOfMonth.ToString();
                }
                else // Using day display.
                {
                    ddlMonthDay.SelectedValue = intf.Days.ToString();
                    ddlMonthWeek.SelectedValue = intf.nWhichWeek.ToString();
                }

                // Few bits manipulation...
                int iMonths = intf.Months;

                // The month for bit 2^(n-1) is month n, from January (1) to December (2048). For
                // example, 2049 (1+2048) ticks January and December.
                chkJanuary.Checked = ((iMonths & 1) > 0); // (0x0001 == 1)
                chkFebruary.Checked = (iMonths & 2) > 0; // (0x0002 == 2)
                chkMarch.Checked = (iMonths & 4) > 0; // ..
                chkApril.Checked = (iMonths & 8) > 0;
                chkMay.Checked = (iMonths & 16) > 0;
                chkJune.Checked = (iMonths & 32) > 0;
                chkJuly.Checked = (iMonths & 64) > 0;
                chkAugust.Checked = (iMonths & 128) > 0;
                chkSeptember.Checked = (iMonths & 256) > 0;
                chkOctober.Checked = (iMonths & 512) > 0;
                chkNovember.Checked = (iMonths & 1024) > 0;
                chkDecember.Checked = (iMonths & 2048) > 0;

            }

            // Repetitions...
            if (intf.MinuteDuration == 0) // no repeat
            {
                // A MinuteDuration of 0 means no repetition, and MinuteInterval is then not loaded
                // at all.
                chkRepeatScheduledTask.Checked = false;
            }
            else
            {
                chkRepeatScheduledTask.Checked = true;
                int interval = intf.MinuteInterval;
                // Intervals that are whole hours are shown in hours: 120 shows "2" with unit "1",
                // while 90 shows "90" with unit "0" (minutes).
                if (interval % 60 == 0) // in hours
                {
                    txtRepeatInterval.Text = Convert.ToString(interval / 60);
                    ddlRepeatIntervalUnit.SelectedValue = "1";
                }
                else // in minutes
                {
                    txtRepeatInterval.Text = Convert.ToString(interval);
                    ddlRepeatIntervalUnit.SelectedValue = "0";
                }
                int duration = intf.MinuteDuration;
                // The duration is split into hours and minutes; for example, 150 minutes shows as
                // 2 hours and 30 minutes.
                txtMinuteDuration.Text = Convert.ToString(duration % 60);
                txtHourDuration.Text = Convert.ToString((duration - (duration % 60)) / 60);
            }

            // Account
            DVScheduleItemAccountInfo ac = schedItem.AccountInformation;
            // With no stored account, the run-as default from above stays. An empty stored user is
            // shown as SYSTEM, and the password warning is shown only for named accounts.
            if (ac != null)
            {
                if (ac.User == String.Empty)
                {
                    txtRunAs.Text = "SYSTEM";
                }
                else
                {
                    txtRunAs.Text = ac.User;
                }

                // enable or diasble password warning label
                labWarningPassword.Visible = (txtRunAs.Text != "SYSTEM");
            }
        }

        // Update UI
        UpdateFrequencyPart();
        // Shows the frequency rows and enables the repeat fields to match the loaded values; on
        // postbacks the change handlers call these instead.
        UpdateRepeatPart();
    }

    /// <summary>
    /// Registers each update panel's UniqueID as an allowed event target, so postbacks raised for
    /// those panels pass event validation. ASP.NET accepts this registration only during Render.
    /// </summary>
    protected override void Render(HtmlTextWriter writer)
    {
        this.Page.ClientScript.RegisterForEventValidation(upanGeneral.UniqueID, this.ToString());
        this.Page.ClientScript.RegisterForEventValidation(upanFrequency.UniqueID, this.ToString());
        this.Page.ClientScript.RegisterForEventValidation(upanRepetition.UniqueID, this.ToString());
        base.Render(writer);
    }

    #endregion

    //=================================================================================
    //   UI EVENT HANDLERS
    //=================================================================================
    #region UI

    protected void GeneralTitleClick(object sender, EventArgs e)
    {
        // Each click flips the general panel between shown and hidden.
        if (panGeneral.Visible)
        {
            panGeneral.Visible = false;
        }
        else
        {
            panGeneral.Visible = true;
        }
    }

    // Left Arrow clicked
    protected void LeftClick(object sender, EventArgs e)
    {
        // Moves every selected run-list task back to the available list. SelectedValue gives the
        // first selected item, and removing it makes SelectedIndex point at the next selected one
        // until none remain. Rows grows and shrinks by one per move but never drops below 1.
        bool bMove = (lbRunTasks.SelectedIndex > -1);
        while (lbRunTasks.SelectedIndex > -1)
        {
            lbAllTasks.Items.Add(lbRunTasks.SelectedValue);
            lbRunTasks.Items.Remove(lbRunTasks.SelectedValue);
            if (lbAllTasks.Items.Count > 1)
            {
                lbAllTasks.Rows += 1;
            }
            if (lbRunTasks.Rows > 1)
            {
                lbRunTasks.Rows -= 1;
            }
        }

        // Sort list if elements were moved.
        if (bMove)
        {
            // Rebuilds the available list sorted by text, so returned tasks go back into
            // alphabetical place instead of sitting at the end; this runs only if something moved.
            List<ListItem> items = new List<ListItem>(lbAllTasks.Items.Cast<ListItem>());
            items = items.OrderBy(x => x.Text).ToList();
            lbAllTasks.Items.Clear();
            lbAllTasks.Items.AddRange(items.ToArray());
        }
    }

    // Right Arrow clicked
    protected void RightClick(object sender, EventArgs e)
    {
        // Selected available tasks are inserted before the selected run-list item, and iPos moves
        // on so that several moved tasks keep their order. For example, with [A,B,C] and B
        // selected, moving X and Y gives [A,X,Y,B,C]; with nothing selected in the run list they
        // are appended.
        int iPos = lbRunTasks.SelectedIndex;
        while (lbAllTasks.SelectedIndex > -1)
        {
            // check if there was a selection item in the right listbox
            if (iPos >= 0)
            {
                lbRunTasks.Items.Insert(iPos++, lbAllTasks.SelectedValue);
            }
            else
            {
                lbRunTasks.Items.Add(lbAllTasks.SelectedValue);
            }

            lbAllTasks.Items.Remove(lbAllTasks.SelectedValue);
            if (lbAllTasks.Rows > 1)
            {
                lbAllTasks.Rows -= 1;
            }
            if (lbRunTasks.Items.Count > 1)
            {
                lbRunTasks.Rows += 1;
            }
        }

        // Clears the run-list selection, then re-runs the run-list validator so its error clears
        // as soon as the list holds a task.
        lbRunTasks.SelectedIndex = -1;

        lbRunTasksValidator.Validate();
    }

    // Up Arrow clicked
    protected void UpClick(object sender, EventArgs e)
    {
        // Moves each selected item up one place, working through GetSelectedIndices in ascending
        // order. top is the first index that may still move, so a selected block already at the
        // top stays in place. For example, selected [0,1,3]: 0 sets top to 1, 1 sets top to 2, and
        // 3 moves to 2.
        int[] items = lbRunTasks.GetSelectedIndices();

        int top = 0;
        for (int i = 0; i < items.GetLength(0); i++)
        {
            int iPos = items[i];
            if (iPos > top)
            {
                ListItem item = lbRunTasks.Items[iPos];
                lbRunTasks.Items.Remove(item);
                lbRunTasks.Items.Insert(iPos - 1, item);
            }
            else
            {
                top = iPos + 1;
            }
        }
    }

    // Down Arrow clicked
    protected void DownClick(object sender, EventArgs e)
    {
        // The reverse of UpClick, working from the last selected index down. For example, with 5
        // items and [1,3,4] selected: 4 sets bottom to 3, 3 sets bottom to 2, and 1 moves to 2.
        int[] items = lbRunTasks.GetSelectedIndices();

        int bottom = lbRunTasks.Items.Count - 1;
        for (int i = items.GetLength(0) - 1; i >= 0; i--)
        {
            int iPos = items[i];
            if (iPos < bottom)
            {
                ListItem item = lbRunTasks.Items[iPos];
                lbRunTasks.Items.Remove(item);
                lbRunTasks.Items.Insert(iPos + 1, item);
            }
            else
            {
                bottom = iPos - 1;
            }
        }
    }

    #endregion

    //=================================================================================
    //   FREQUENCY EVENT HANDLERS
    //=================================================================================
    #region Frequency

    protected void FrequencyTitleClick(object sender, EventArgs e)
    {
        // Each click flips the frequency panel between shown and hidden.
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
    /// Enables either the day-of-month box or the week and weekday drop-downs, as the checkboxes
    /// choose. If neither box is checked, the controls keep their current state.
    /// </summary>
    protected void UpdateMonthlyPart()
    {
        if (chkMonthlyDate.Checked) // day
        {
            txtMonthDay.Enabled = true;
            ddlMonthWeek.Enabled = false;
            ddlMonthDay.Enabled = false;
        }
        else if (chkMonthlyDow.Checked) // week
        {
            txtMonthDay.Enabled = false;
            ddlMonthWeek.Enabled = true;
            ddlMonthDay.Enabled = true;
        }
    }

    /// <summary>
    /// The four repeat inputs are enabled exactly when repetition is ticked.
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
    /// Shows only the rows for the selected trigger: "10" Now, "0" Once, "1" daily, "2" weekly, "3"
    /// monthly; any other value changes nothing. Every branch except Now also closes the calendar
    /// pickers. In the recurring branches, the end date can be edited only while chkEndDate is
    /// ticked.
    /// </summary>
    protected void UpdateFrequencyPart()
    {
        if (ddlFrequency.SelectedValue == "10") // Now
        {
            NowRow.Visible = true;
            StartDateRow.Visible = false;
            EndDateRow.Visible = false;
            DailyRow.Visible = false;
            WeeklyRow.Visible = false;
            MonthlyRow1.Visible = false;
            MonthlyRow2.Visible = false;
        }
        else if (ddlFrequency.SelectedValue == "0") // Once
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
        else if (ddlFrequency.SelectedValue == "1") // Daily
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
        else if (ddlFrequency.SelectedValue == "2") // Weekly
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
        else if (ddlFrequency.SelectedValue == "3") // Monthly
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

            // The monthly rows hold both monthly modes, so their enabled state is refreshed from
            // the checkboxes.
            UpdateMonthlyPart();
        }
    }

    /// <summary>
    /// Reapplies row visibility for the new frequency.
    /// </summary>
    protected void ddlFrequency_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateFrequencyPart();
    }

    /// <summary>
    /// The end-date box follows its checkbox. An empty box is filled with today, so the end-date
    /// validator and the conversion in SaveSchedule always have a date to parse.
    /// </summary>
    protected void chkEndDate_CheckedChanged(object sender, EventArgs e)
    {
        txtEndDate.Enabled = chkEndDate.Checked;
        if (txtEndDate.Text == String.Empty)
        {
            txtEndDate.Text = DVWEB.DWParam.Date2Display(DateTime.Today, DVParamDataType.Date);
        }
    }

    #endregion

    //=================================================================================
    //   DATETIME ENVENT HANDLERS
    //=================================================================================
    #region Datetime

    // (Dates)
    protected void LoadCalendarStartDateTime(object sender, EventArgs e)
    {
        // Opens the start picker on the date in the text box. A value IsDisplaySpecial accepts, or
        // text that doesn't parse in the current culture, falls back to now. The text box and open
        // button stay hidden until OK or Cancel restores them.
        calStartDateTime.Visible = true;
        DateTime D;
        if (DVWEB.DWParam.IsDisplaySpecial(txtStartDateTime.Text ))
        {
            D = DateTime.Now;
        }
        else if (!DateTime.TryParse(txtStartDateTime.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out D))
        {
            D = DateTime.Now;
        }
        calStartDateTime.Initialize(D, DVParamDataType.Datetime);
        txtStartDateTime.Enabled = false;
        txtStartDateTime.Visible = false;
        LoadCalendarStart.Visible = false;
    }

    public void StartDateTime_OkEvent(object sender, TimePickerEventArgs e)
    {
        // Acts only when the start picker raised the event. The chosen value is written back in
        // the date-time display format.
        if (object.ReferenceEquals(this.calStartDateTime, sender))
        {
            this.txtStartDateTime.Text = DVWEB.DWParam.Date2Display(e.D, DVParamDataType.Datetime);
            calStartDateTime.Visible = false;
            txtStartDateTime.Visible = true;
            txtStartDateTime.Enabled = true;
            LoadCalendarStart.Visible = true;
        }
    }

    public void StartDateTime_CancelEvent(object sender, TimePickerEventArgs e)
    {
        // Restores the text box and open button without changing the start value.
        if (object.ReferenceEquals(this.calStartDateTime, sender))
        {
            calStartDateTime.Visible = false;
            txtStartDateTime.Visible = true;
            txtStartDateTime.Enabled = true;
            LoadCalendarStart.Visible = true;
        }
    }

    /// <summary>
    /// Shows the end-date calendar in place of the text box; unlike the start picker, it is not set
    /// from the current text.
    /// </summary>
    protected void LoadCalendarEndDate(object sender, EventArgs e)
    {
        calEndDate.Visible = true;
        txtEndDate.Visible = false;
        txtEndDate.Enabled = false;

        LoadCalendarEnd.Visible = false;
    }

    protected void calEndDate_SelectionChanged(object sender, EventArgs e)
    {
        // The picked date is written as a short date in the current culture. Picking a date also
        // ticks chkEndDate, so the date is kept as an end date.
        txtEndDate.Text = calEndDate.SelectedDate.ToString("d");
        calEndDate.Visible = false;
        txtEndDate.Visible = true;
        txtEndDate.Enabled = true;
        chkEndDate.Checked = true;

        LoadCalendarEnd.Visible = true;
    }

    #endregion

    //=================================================================================
    //   MONTHLY ENVENT HANDLERS
    //=================================================================================
    #region Monthly

    protected void Monthly_CheckedChanged(object sender, EventArgs e)
    {
        // Day-of-month mode turns the day box off. If that box is blank or out of range, it is
        // reset to the range minimum and revalidated. SaveSchedule converts txtMonthDay in every
        // mode, and a hidden invalid value would otherwise still fail the page.
        UpdateMonthlyPart();
        if (!chkMonthlyDate.Checked)
        {
            MonthDayRequiredValidator.Validate();
            MonthDayRangeValidator.Validate();
            if (!MonthDayRequiredValidator.IsValid || !MonthDayRangeValidator.IsValid)
            {
                txtMonthDay.Text = MonthDayRangeValidator.MinimumValue;
                MonthDayRequiredValidator.Validate();
                MonthDayRangeValidator.Validate();
            }
        }
    }

    #endregion

    //=================================================================================
    //   REPETITION EVENT HANDLERS
    //=================================================================================
    #region Repetition

    protected void RepetitionTitleClick(object sender, EventArgs e)
    {
        // Each click flips the repetition panel between shown and hidden.
        if (panRepetition.Visible)
        {
            panRepetition.Visible = false;
        }
        else
        {
            panRepetition.Visible = true;
        }
    }

    protected void RepeatScheduledTask_CheckedChanged(object sender, EventArgs e)
    {
        UpdateRepeatPart();
        if (!chkRepeatScheduledTask.Checked)
        {
            // When repetition is turned off, any repeat field that fails its required or range
            // check is set to its range minimum. The group is then validated again, so fields the
            // user can no longer edit don't keep the page invalid. SaveSchedule reads these fields
            // only when repetition is ticked.
            Page.Validate("RepeatValidationGroup");
            if (!RepeatIntervalRequiredValidator.IsValid || !RepeatIntervalRangeValidator.IsValid)
            {
                txtRepeatInterval.Text = RepeatIntervalRangeValidator.MinimumValue;
            }
            if (!HourDurationRequiredFieldValidator.IsValid || !HourDurationRangeValidator.IsValid)
            {
                txtHourDuration.Text = HourDurationRangeValidator.MinimumValue;
            }
            if (!MinuteDurationRequiredFieldValidator.IsValid || !MinuteDurationRangeValidator.IsValid)
            {
                txtMinuteDuration.Text = MinuteDurationRangeValidator.MinimumValue;
            }
            Page.Validate("RepeatValidationGroup");
        }
    }

    #endregion

    //=================================================================================
    //   FINISH BUTTON EVENT HANDLER
    //=================================================================================
    #region Finish

    protected void FinishClick(object sender, EventArgs e)
    {
        // A blank run-as is replaced with the default account's user before validation runs, so
        // the validators and SaveSchedule see that name.
        DVTaskManager tskManager = DVWEB.DWTasks.TaskManager;

        // runas parameter filled with empty string and a default account is set up.
        if (tskManager.DefaultAccountInformation != null && txtRunAs.Text == String.Empty)
        {
            txtRunAs.Text = tskManager.DefaultAccountInformation.User;
        }

        // Validate all fields.
        Page.Validate();

        // Save if validation succeeded
        if (Page.IsValid)
        {
            // Saves only when every validator passes, including the server checks in the
            // Validation region.
            SaveSchedule();
        }
    }

    /// <summary>
    /// Edits the saved schedule when DVScheduleName is set, or starts a new item. A name that no
    /// longer resolves throws a plain Exception here, not the 404 used in Page_Load.
    /// </summary>
    protected void SaveSchedule()
    {
        DVTaskManager tskManager = DVWEB.DWTasks.TaskManager;

        // Get old schedule from WCF task manager or create a new one
        DVScheduleItem schedItem = null;
        if (DVWEB.DWState.DVScheduleName == null)
        {
            schedItem = new DVScheduleItem();
        }
        else
        {
            schedItem = tskManager.GetScheduleItem(DVWEB.DWState.DVScheduleName);
        }

        if (schedItem == null)
        {
            throw new Exception("The schedule cannot be found !");
        }

        // Schedule name
        string strName = txtScheduleName.Text.Trim();

        // if new name OR name is changed -> check if the new name (RENAME) is not already used...
        if ((DVWEB.DWState.DVScheduleName == null) || ((DVWEB.DWState.DVScheduleName != null) && (DVWEB.DWState.DVScheduleName.ToLower() != strName.ToLower())))
        {
            // The new name is checked only when it differs from the old one, ignoring case, so
            // renaming "Nightly" to "nightly" skips the check. A name already in use sets the
            // error label and returns without saving.
            if (DVWEB.DWTasks.TaskManager.ScheduleExists(strName))
            {
                labScheduleError.Text = Resources.Tasks.Sch_ExistScheduleNameError;
                return;
            }
            else
            {
                // rename...
                schedItem.ScheduleName = strName;
            }
        }
        else
        {
            schedItem.ScheduleName = strName;
        }

        // Every schedule saved from this page runs the same fixed program.
        schedItem.Program = "d7RunTask.exe";
        schedItem.Comment = txtComment.Text;

        // Active
        if (chkActive.Checked)
        {
            schedItem.Active = 1;
        }
        else
        {
            schedItem.Active = 0;
        }

        schedItem.RunWithHighestPrivileges = (chkRunHighestPrivileges.Checked) ? 1 : 0;

        DVScheduleItemFrequency intf = schedItem.Frequency;

        // Frequency
        if (ddlFrequency.Text == "3" && chkMonthlyDow.Checked)
        {
            // The reverse of the load mapping: Monthly with the weekday checkbox is stored as type
            // 4, and every other choice as the drop-down value.
            intf.TriggerType = 4;
        }
        else
        {
            intf.TriggerType = Convert.ToInt32(ddlFrequency.Text);
        }
        // Beginning datetime
        intf.DatetimeBegin = Convert.ToDateTime(txtStartDateTime.Text);

        // Date End
        intf.HasDateEnd = (chkEndDate.Checked) ? 1 : 0;
        // DateEnd is converted even when HasDateEnd is 0, so the end-date box must hold a
        // parseable date in every mode; it starts as today's date.
        intf.DateEnd = Convert.ToDateTime(txtEndDate.Text);

        // Every interval
        if (ddlFrequency.Text == "1") // daily
        {
            // Daily takes its interval from the day box, and every other type from the week box,
            // so the week box must hold a number even when it is hidden.
            intf.Interval = Convert.ToInt32(txtRunEverynDay.Text);
        }
        else
        {
            intf.Interval = Convert.ToInt32(txtRunEverynWeek.Text);
        }

        // Days for weekly&monthly...
        uint iDays = 0;
        // Builds the weekly day mask; for example, Monday plus Friday gives 2+32 = 34. For other
        // types iDays stays 0.
        if (ddlFrequency.Text == "2") // weekly 
        {
            // Few bits manipulation...
            if (chkMonday.Checked)
            {
                iDays += (0x02); // == 2
            }
            if (chkTuesday.Checked)
            {
                iDays += (0x04); // == 4
            }
            if (chkWednesday.Checked)
            {
                iDays += (0x08); // == 8
            }
            if (chkThursday.Checked)
            {
                iDays += (0x10); // == 16
            }
            if (chkFriday.Checked)
            {
                iDays += (0x20);  // == 32
            }
            if (chkSaturday.Checked)
            {
                iDays += (0x40); // == 64
            }
            if (chkSunday.Checked)
            {
                iDays += (0x01); // == 1
            }
        }
        // Weekday-monthly mode stores the weekday drop-down value in Days, which Page_Load reads
        // back into the same drop-down.
        if (ddlFrequency.Text == "3" && chkMonthlyDow.Checked) // weekly day mode
        {
            intf.Days = Convert.ToInt32(ddlMonthDay.Text);
        }
        else
        {
            intf.Days = Convert.ToInt32(iDays);
        }

        // Monthly.
        intf.DayOfMonth = Convert.ToInt32(txtMonthDay.Text);
        // DayOfMonth and nWhichWeek are stored for every type, from whatever the controls hold.
        intf.nWhichWeek = Convert.ToInt32(ddlMonthWeek.Text);

        // Builds the month mask; for example, March plus June gives 4+32 = 36. For other types
        // iMonths stays 0.
        uint iMonths = 0;
        // Few bits manipulation...
        if (ddlFrequency.Text == "3") // month
        {
            if (chkJanuary.Checked)
            {
                iMonths += 0x0001; // == 1
            }
            if (chkFebruary.Checked)
            {
                iMonths += 0x0002; // == 2
            }
            if (chkMarch.Checked)
            {
                iMonths += 0x0004; // == 4
            }
            if (chkApril.Checked)
            {
                iMonths += 0x0008; // == 8
            }
            if (chkMay.Checked)
            {
                iMonths += 0x0010; // == 16
            }
            if (chkJune.Checked)
            {
                iMonths += 0x0020; // == 32
            }
            if (chkJuly.Checked)
            {
                iMonths += 0x0040; // == 64
            }
            if (chkAugust.Checked)
            {
                iMonths += 0x0080; // == 128
            }
            if (chkSeptember.Checked)
            {
                iMonths += 0x0100; // == 256
            }
            if (chkOctober.Checked)
            {
                iMonths += 0x0200;// == 512
            }
            if (chkNovember.Checked)
            {
                iMonths += 0x0400; // == 1024
            }
            if (chkDecember.Checked)
            {
                iMonths += 0x0800; // == 2048
            }
        }
        intf.Months = Convert.ToInt32(iMonths);

        // Repetitions...
        int iRepeatInterval = 0;
        int iDuration = 0;
        // Both values are stored in minutes. For example, 2 in unit "1" becomes 120, and a 1 hour
        // 30 minute duration becomes 90. When repetition is off, both stay 0, which Page_Load
        // reads as no repetition.
        if (chkRepeatScheduledTask.Checked)
        {
            iRepeatInterval = Convert.ToInt32(txtRepeatInterval.Text);
            if (ddlRepeatIntervalUnit.Text == "1") // hours
            {
                iRepeatInterval *= 60;
            }
            iDuration = (Convert.ToInt32(txtHourDuration.Text) * 60) + Convert.ToInt32(txtMinuteDuration.Text);
        }
        intf.MinuteInterval = iRepeatInterval;
        intf.MinuteDuration = iDuration;

        // Delete when done...
        intf.DeleteWhenDone = (chkDeleteWhenDone.Checked) ? 1 : 0;

        // Task box to schedule
        schedItem.jobs.Clear();
        // Jobs are rebuilt from the run list in its displayed order, so the order set with the
        // arrows is the order saved.
        foreach (ListItem li in lbRunTasks.Items)
        {
            schedItem.jobs.Add(li.Text);
        }

        // Account information.
        if ((tskManager.DefaultAccountInformation != null && tskManager.DefaultAccountInformation.User.ToUpper() != txtRunAs.Text.ToUpper()) ||
            (tskManager.DefaultAccountInformation == null && txtRunAs.Text.ToUpper() != "SYSTEM"))
        {
            // Non-default account: have to set it!
            DVScheduleItemAccountInfo ac = new DVScheduleItemAccountInfo();
            // Reached only when run-as differs, ignoring case, from the default account's user, or
            // when there is no default account and run-as is not SYSTEM. SYSTEM is stored as an
            // empty user and password, which Page_Load shows as SYSTEM again. For example, default
            // "svc" with run-as "system" stores an empty user.
            if (txtRunAs.Text.ToUpper() != "SYSTEM")
            {
                ac.User = txtRunAs.Text;
                ac.Pwd = txtPassword.Text;
            }
            else
            {
                ac.User = String.Empty;
                ac.Pwd = String.Empty;
            }
            schedItem.AccountInformation = ac;
        }
        else // Setting default to null case...
        {
            // A null account is stored when run-as matches the default account's user, or when
            // there is no default and run-as is SYSTEM.
            schedItem.AccountInformation = null;
        }

        // Save schedule on WCF task manager
        try
        {
            // The previous name is passed with the item (null for a new schedule). An exception
            // from saving is shown in the error label and leaves the user on the page.
            tskManager.SaveSchedule(schedItem, DVWEB.DWState.DVScheduleName);

            Response.Redirect("~/Tasks/Schedules.aspx", true);
        }
        catch (Exception ex)
        {
            labScheduleError.Text = String.Format(Resources.Tasks.ErrorSavingSchedule, ex.Message);
        }

    }

    #endregion

    //=================================================================================
    //   CUSTOM VALIDATION HANDLERS
    //=================================================================================
    #region Validation

    protected void CheckDateTimeBegin(object source, ServerValidateEventArgs args)
    {
        // Accepts text that parses in the current culture and falls between 28 Dec 1000 and 28 Dec
        // 9999.
        DateTime DateTimeBegin = DateTime.Parse("1000/12/28");
        DateTime DateTimeEnd = DateTime.Parse("9999/12/28");

        DateTime NewDate;
        args.IsValid = ((DateTime.TryParse(args.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out NewDate)) &&
                        (NewDate <= DateTimeEnd) &&
                        (NewDate >= DateTimeBegin));
    }

    protected void CheckDateEnd(object source, ServerValidateEventArgs args)
    {
        // Uses the same parse and bounds as CheckDateTimeBegin, followed by a check against the
        // start.
        DateTime DateTimeBegin = DateTime.Parse("1000/12/28");
        DateTime DateTimeEnd = DateTime.Parse("9999/12/28");

        DateTime NewEndDate;
        args.IsValid = ((DateTime.TryParse(args.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out NewEndDate)) &&
            (NewEndDate <= DateTimeEnd) &&
            (NewEndDate >= DateTimeBegin));
        // Other validation: compare with the start date.
        DateTime NewBeginTime;
        // The end must not come before the start, and this is checked only while chkEndDate is
        // ticked and the start parses. A date-only end parses as midnight, so a start of today at
        // 14:00 with an end of today fails, and the end has to be a later day.
        if (args.IsValid && chkEndDate.Checked && DateTime.TryParse(txtStartDateTime.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out NewBeginTime))
        {
            if (NewBeginTime > NewEndDate)
            {
                labDateEndError.Text = Resources.Tasks.Sch_BeginDateGreaterEndDateError;
                args.IsValid = false;
            }
        }
    }

    /// <summary>
    /// Passes when at least one weekday is ticked.
    /// </summary>
    protected void CheckDaySelected(object source, ServerValidateEventArgs args)
    {
        args.IsValid = (chkMonday.Checked ||
                        chkTuesday.Checked ||
                        chkWednesday.Checked ||
                        chkThursday.Checked ||
                        chkFriday.Checked ||
                        chkSaturday.Checked ||
                        chkSunday.Checked);
    }

    /// <summary>
    /// Passes when at least one month is ticked.
    /// </summary>
    protected void CheckMonthSelected(object source, ServerValidateEventArgs args)
    {
        args.IsValid = (chkJanuary.Checked ||
                        chkFebruary.Checked ||
                        chkMarch.Checked ||
                        chkApril.Checked ||
                        chkMay.Checked ||
                        chkJune.Checked ||
                        chkJuly.Checked ||
                        chkAugust.Checked ||
                        chkSeptember.Checked ||
                        chkOctober.Checked ||
                        chkNovember.Checked ||
                        chkDecember.Checked);
    }

    /// <summary>
    /// A schedule needs at least one task in the run list; RightClick re-runs this check after
    /// tasks are added.
    /// </summary>
    protected void CheckRunTasks(object sender, ServerValidateEventArgs e)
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

    #endregion
}
