/*
 * Date and time picker user control that picks one of two UIs on each request. Browsers not
 * identified as Internet Explorer or Firefox get HTML date and time inputs; the others get a
 * calendar plus hour, minute and second boxes driven by picker extenders. Initialize stores the
 * value in ViewState under a key built from the control ID, and Page_Load copies it back into _D.
 * OnPreRender configures the extenders for the classic UI. OK raises OkEvent with the value read
 * by GetDateTime, Cancel raises CancelEvent with the stored value, and read errors are shown in
 * the error label.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalviRo.Data;
using DVBLL;
using System.Globalization;

public partial class TimePickerControl : System.Web.UI.UserControl
{
    #region Class global variables

    /// <summary>
    /// Working copy of the value. It starts as the current time and is replaced in Page_Load once
    /// Initialize has stored a value in ViewState.
    /// </summary>
    private DateTime _D = DateTime.Now;
       
    private DateTime D
    {
        // The key includes ID so several pickers on one page keep separate values. Reading before
        // anything is stored throws, because a null entry cannot be unboxed to DateTime.
        get { return (DateTime)ViewState["_D_" + ID]; }
        set { ViewState["_D_" + ID] = value; }
    } //DateTime

    public event TimePickerEventHandler OkEvent;
    public event TimePickerEventHandler CancelEvent;

    #endregion Class global variables

    #region Page events handlers

    protected void Page_Load(object sender, EventArgs e) 
    {
        if (ViewState["_D_" + ID] != null)
            this._D = this.D;
    } //Page_Load

    #endregion Page events handlers

    #region Public interface

    public void Initialize(DateTime d, DVParamDataType t) 
    {
        if (IsModernBrowser(this.Request.Browser))
        {
            this.panModernControls.Visible = true;
            this.panClassicControls.Visible = false;

            // Type Time hides the date input and type Date hides the time input; any other type
            // shows both.
            this.inpDate.Visible = (t != DVParamDataType.Time);
            this.inpTime.Visible = (t != DVParamDataType.Date);

            // These patterns match what GetDateTime parses back, e.g. 14:30 for the time; seconds
            // are dropped in this UI.
            this.inpDate.Value = d.ToString("yyyy'-'MM'-'dd");
            this.inpTime.Value = d.ToString("HH':'mm");
        }
        else
        {
            this.panModernControls.Visible = false;
            this.panClassicControls.Visible = true;

            this.calDate.Visible = (t != DVParamDataType.Time);

            this.calDate.SelectedDate = d.Date;
            this.calDate.VisibleDate = d.Date;

            // butFirst's visibility drives every time field, so all classic time controls appear
            // together, and only when the type is not Date.
            this.butFirst.Visible = (t != DVParamDataType.Date);
            this.txtHourPicker.Visible = this.butFirst.Visible;
            this.Label1.Visible = this.butFirst.Visible;
            this.txtMinPicker.Visible = this.butFirst.Visible;
            this.Label2.Visible = this.butFirst.Visible;
            this.txtSecPicker.Visible = this.butFirst.Visible;
            this.ddlAMPM.Visible = this.butFirst.Visible;
            this.butLast.Visible = this.butFirst.Visible;
        }

        // Both the field and ViewState are set so the value survives postbacks.
        this._D = this.D = d;
    } //Initialize
    
    #endregion Public interface

    #region Overridden methods

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // After a read error, extender setup is skipped for this render only and the flag is
        // reset.
        if (ViewState["TimePickerError"] != null && (bool)ViewState["TimePickerError"])
        {
            //Dateiteger erroneous
            ViewState["TimePickerError"] = false;

            return;
        }

        // Classic UI only. Each extender gets its text box client ID, a start position and its
        // list of values. The start is the stored value's hour, minute or second when CurList1 is
        // -1, otherwise the position it already has.
        if (this.IsModernBrowser(this.Request.Browser) == false)
        {
            //initialize control state (class)
            this.HourPickerExtender.txtList1 = ClientID + ClientIDSeparator + "txtHourPicker";
            //check if new datetime
            this.HourPickerExtender.CurList1 = HourPickerExtender.CurList1 == -1 ? _D.Hour : HourPickerExtender.CurList1;
            //24H or 12H defined by OS (not culture; in old control it is bind to culture)
            if (DateTimeFormatInfo.CurrentInfo.AMDesignator == string.Empty)
            {
                //24 Hours
                this.HourPickerExtender.NbList1 = 24;
                // An empty AM designator in the current format info is treated as 24-hour: 24
                // labels from 00 to 23 and no AM/PM list.
                this.HourPickerExtender.List1 = LoadList(HourPickerExtender.NbList1);

                this.ddlAMPM.Visible = false;
            }
            else
            {
                //12 Hours = AM + PM
                this.HourPickerExtender.NbList1 = 12;
                // The 12-hour list starts at 12, so index 0 stands for twelve o'clock.
                this.HourPickerExtender.List1 = new string[] { "12", "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11" };

                this.HourPickerExtender.ddlList2 = ClientID + ClientIDSeparator + "ddlAMPM";
                this.HourPickerExtender.NbList2 = 2;

                // NbList1 becomes 12 × 2 = 24, while CurList1 stays an hour from 0 to 23.
                this.HourPickerExtender.NbList1 *= this.HourPickerExtender.NbList2;
                //cahnge dropdow list based on control current datetime
                if (HourPickerExtender.CurList1 < 12)
                {
                    // Hours below 12 select AM (index 0), others PM (index 1); e.g. hour 15
                    // selects PM.
                    ddlAMPM.SelectedIndex = 0;
                }
                else
                {
                    ddlAMPM.SelectedIndex = 1;
                }
            }

            //initialize control state
            this.MinPickerExtender.txtList1 = ClientID + ClientIDSeparator + "txtMinPicker";
            //check if new datetime
            this.MinPickerExtender.CurList1 = MinPickerExtender.CurList1 == -1 ? _D.Minute : MinPickerExtender.CurList1;
            this.MinPickerExtender.NbList1 = 60;
            this.MinPickerExtender.List1 = LoadList(MinPickerExtender.NbList1);

            //initialize control state
            this.SecPickerExtender.txtList1 = ClientID + ClientIDSeparator + "txtSecPicker";
            //check if new datetime
            this.SecPickerExtender.CurList1 = SecPickerExtender.CurList1 == -1 ? _D.Second : SecPickerExtender.CurList1;
            this.SecPickerExtender.NbList1 = 60;
            this.SecPickerExtender.List1 = LoadList(SecPickerExtender.NbList1);
        }
    }

    /// <summary>
    /// Builds zero-padded labels from 00 to n-1; e.g. n = 60 gives 00 to 59.
    /// </summary>
    private string[] LoadList(int n) 
    {
        string[] result = new string[n];

        for (int i = 0; i < n; i++) 
        {
            result[i] = i.ToString("D2");
        }

        return result;
    } //LoadList

    #endregion Overridden methods

    #region UI events handlers

    protected void OK_Click(object sender, EventArgs e) 
    {
        labTimePickerError.Visible = false;

        DateTime d;

        try
        {
            // A read error shows its message, sets the flag OnPreRender checks, and raises no
            // event.
            d = GetDateTime();
        }
        catch (Exception ex)
        {
            ViewState["TimePickerError"] = true;
            labTimePickerError.Visible = true;
            labTimePickerError.Text = ex.Message;

            return;
        }

        TimePickerEventArgs x = new TimePickerEventArgs(d);
        
        this.OkEvent(this, x);
    } //OK_Click

    protected void Cancel_Click(object sender, EventArgs e) 
    {
        // Cancel reports _D, the last value stored by Initialize or a calendar change, not what is
        // currently typed.
        TimePickerEventArgs x = new TimePickerEventArgs(_D);

        this.CancelEvent(this, x);
    } //Cancel_Click    

    /// <summary>
    /// First and Last move the extender positions straight to 00:00:00 and 23:59:59.
    /// </summary>
    protected void First_Click(object sender, EventArgs e) 
    {
        //reset all fields to start
        this.HourPickerExtender.CurList1 = 0;
        this.MinPickerExtender.CurList1 = 0;
        this.SecPickerExtender.CurList1 = 0;
    }

    protected void Last_Click(object sender, EventArgs e) 
    {
        //reset all fields to end
        this.HourPickerExtender.CurList1 = 23;
        this.MinPickerExtender.CurList1 = 59;
        this.SecPickerExtender.CurList1 = 59;
    } //Last_Click

    #endregion UI events handlers

    #region Local methods

    protected bool IsModernBrowser(HttpBrowserCapabilities browser)
    {
        // Any browser not identified as Internet Explorer or Firefox counts as modern and gets the
        // HTML input UI.
        return !browser.IsBrowser("InternetExplorer") && !browser.IsBrowser("IE") && !browser.IsBrowser("Firefox");
    } //IsModernBrowser

    /// <summary>
    /// Returns the number typed in txtList1. With a visible AM/PM list, 12 maps to 0 and the
    /// selected half adds 12: 3 PM gives 3 + 12 = 15, 12 PM gives 12, 12 AM gives 0. Any parse
    /// failure yields 0.
    /// </summary>
    private int GetValue(TextBox txtList1, DropDownList ddlList2)
    {
        try
        {
            if (ddlList2 == null || !ddlList2.Visible)
            {
                return int.Parse(txtList1.Text);
            }
            else
            {
                return (int.Parse(txtList1.Text) == 12 ? 0 : int.Parse(txtList1.Text)) + 12 * this.ddlAMPM.SelectedIndex;
            }

        }
        catch
        {
            return 0;
        }
    } //GetValue

    /// <summary>
    /// A calendar change stores the selected date combined with the typed time, so the time is not
    /// lost when only the date changes.
    /// </summary>
    protected void calDate_SelectionChanged(object sender, EventArgs e)
    {
        DateTime d;

        try
        {
            d = GetDateTime();
        }
        catch (Exception ex)
        {
            ViewState["TimePickerError"] = true;
            labTimePickerError.Visible = true;
            labTimePickerError.Text = ex.Message;

            return;
        }

        this._D = this.D = d;
    } //calDate_SelectionChanged

    /// <summary>
    /// Changing the visible month also re-reads and stores the value, so typed time fields survive
    /// month paging.
    /// </summary>
    protected void calDate_VisibleMonthChanged(object sender, MonthChangedEventArgs e)
    {
        DateTime d;

        try
        {
            d = GetDateTime();
        }
        catch (Exception ex)
        {
            ViewState["TimePickerError"] = true;
            labTimePickerError.Visible = true;
            labTimePickerError.Text = ex.Message;

            return;
        }

        this._D = this.D = d;
    } //calDate_VisibleMonthChanged

    private DateTime GetDateTime()
    {
        if (this.IsModernBrowser(this.Request.Browser) == false)
        {
            DateTime d;

            // The calendar date is used, or the stored date when none is selected (MinValue), with
            // the parsed hour, minute and second. The constructor throws for out-of-range parts,
            // e.g. minute 75, and callers show that as an error.
            d = this.calDate.SelectedDate != DateTime.MinValue ? this.calDate.SelectedDate : this._D;
            return new DateTime(d.Year, d.Month, d.Day, GetValue(txtHourPicker, ddlAMPM), GetValue(txtMinPicker, null), GetValue(txtSecPicker, null));
        }
        else
        {
            DateTime result;

            // An empty date input returns the stored value. An empty or malformed time fails the
            // exact parse and also falls back to the stored value, so this branch never throws.
            if (!string.IsNullOrEmpty(inpDate.Value))
            {
                string s = string.Format("{0} {1}", inpDate.Value, inpTime.Value);
                try
                {
                    result = DateTime.ParseExact(s, "yyyy'-'MM'-'dd HH':'mm", CultureInfo.InvariantCulture);
                }
                catch
                {
                    result = _D;
                }
            }
            else
            {
                return this._D;
            }
            return result;
        }
    } //GetDateTime
    
    #endregion Local methods   

} //TimePickerControl
