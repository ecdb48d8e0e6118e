/*
 * Date/time picker user control with two UIs. Browsers it treats as modern get native date and
 * time inputs. Internet Explorer and Firefox get a calendar, hour, minute and second pickers, and
 * an optional AM/PM list. The current value lives in _D and is persisted in view state under a key
 * built from the control ID. Initialize seeds that value, and Page_Load restores it on later
 * requests. OK raises OkEvent with the value read back from the visible UI, Cancel raises
 * CancelEvent with the stored value, and read errors are shown in a label and skip the next
 * pre-render picker setup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using DVBLL;

public delegate void TimePickerEventHandler(object sender, TimePickerEventArgs e);

public partial class TimePickerControl : System.Web.UI.UserControl
{
    /// <summary>
    /// Fallback value used until view state holds one for this control.
    /// </summary>
    private DateTime _D = DateTime.Now;

    public event TimePickerEventHandler OkEvent;
    public event TimePickerEventHandler CancelEvent;

    /// <summary>
    /// The key includes the control ID so several pickers on one page keep separate values; reading
    /// before anything is stored unboxes null and throws, hence the null check in Page_Load.
    /// </summary>
    private DateTime D { get { return (DateTime)ViewState["_D_" + ID]; } set { ViewState["_D_" + ID] = value; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (ViewState["_D_" + ID] != null)
            _D = D;
    }

    /// <summary>
    /// Only Internet Explorer and Firefox are treated as non-modern and get the classic controls.
    /// </summary>
    protected bool IsModernBrowser(HttpBrowserCapabilities browser)
    {
        return !browser.IsBrowser("InternetExplorer") &&
               !browser.IsBrowser("IE") &&
               !browser.IsBrowser("Firefox");
    }

    public void Initialize(DateTime d, DVParamDataType t)
    {
        if (IsModernBrowser(Request.Browser))
        {
            panModernControls.Visible = true;
            panClassicControls.Visible = false;

            // Time type hides the date part, Date type hides the time part, and any other type
            // shows both.
            inpDate.Visible = t != DVParamDataType.Time;
            inpTime.Visible = t != DVParamDataType.Date;

            // Quoted separators keep '-' and ':' literal in every culture; these are the same
            // formats GetDateTime parses back.
            inpDate.Value = d.ToString("yyyy'-'MM'-'dd");
            inpTime.Value = d.ToString("HH':'mm");
        }
        else
        {
            panModernControls.Visible = false;
            panClassicControls.Visible = true;

            calDate.Visible = t != DVParamDataType.Time;

            calDate.SelectedDate = d.Date;
            calDate.VisibleDate = d.Date;

            // The first button's visibility is the single switch copied to every classic time
            // widget.
            butFirst.Visible = t != DVParamDataType.Date;
            txtHourPicker.Visible = butFirst.Visible;
            Label1.Visible = butFirst.Visible;
            txtMinPicker.Visible = butFirst.Visible;
            Label2.Visible = butFirst.Visible;
            txtSecPicker.Visible = butFirst.Visible;
            ddlAMPM.Visible = butFirst.Visible;
            butLast.Visible = butFirst.Visible;
        }

        // Updates both the in-memory value and the view-state copy, so the value survives
        // postbacks.
        _D = D = d;
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // After a failed read the flag skips the picker setup once and is reset, so the following
        // request configures normally.
        if (ViewState["TimePickerError"] != null && ((bool)ViewState["TimePickerError"]) == true)
        {
            ViewState["TimePickerError"] = false;
            return;
        }

        if (IsModernBrowser(Request.Browser) == false)
        {
            HourPickerExtender.txtList1 = ClientID + ClientIDSeparator + "txtHourPicker";
            // A CurList1 of -1 takes the hour from _D; any other position, such as one set by
            // First or Last, is kept.
            HourPickerExtender.CurList1 = HourPickerExtender.CurList1 == -1 ? _D.Hour : HourPickerExtender.CurList1;
            // Cultures without an AM designator get a 24-entry list "00" to "23". Otherwise the
            // hour list starts at "12" with two AM/PM entries, and NbList1 becomes 12 × 2 = 24
            // positions.
            if (DateTimeFormatInfo.CurrentInfo.AMDesignator == string.Empty)
            {
                HourPickerExtender.NbList1 = 24;
                HourPickerExtender.List1 = LoadList(HourPickerExtender.NbList1);

                ddlAMPM.Visible = false;
            }
            else
            {
                HourPickerExtender.NbList1 = 12;
                HourPickerExtender.List1 = new string[12] { "12", "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11" };

                HourPickerExtender.ddlList2 = ClientID + ClientIDSeparator + "ddlAMPM";
                HourPickerExtender.NbList2 = 2;
                HourPickerExtender.NbList1 *= HourPickerExtender.NbList2;
                // Index 0 for hours below 12, otherwise 1; e.g. position 15 selects index 1.
                if (HourPickerExtender.CurList1 < 12)
                {
                    ddlAMPM.SelectedIndex = 0;
                }
                else
                {
                    ddlAMPM.SelectedIndex = 1;
                }
            }

            MinPickerExtender.txtList1 = ClientID + ClientIDSeparator + "txtMinPicker";
            MinPickerExtender.CurList1 = MinPickerExtender.CurList1 == -1 ? _D.Minute : MinPickerExtender.CurList1;
            MinPickerExtender.NbList1 = 60;
            MinPickerExtender.List1 = LoadList(MinPickerExtender.NbList1);

            SecPickerExtender.txtList1 = ClientID + ClientIDSeparator + "txtSecPicker";
            SecPickerExtender.CurList1 = SecPickerExtender.CurList1 == -1 ? _D.Second : SecPickerExtender.CurList1;
            SecPickerExtender.NbList1 = 60;
            SecPickerExtender.List1 = LoadList(SecPickerExtender.NbList1);
        }
    }

    /// <summary>
    /// Zero-padded labels from 0 to n-1, e.g. LoadList(3) gives "00", "01", "02".
    /// </summary>
    private string[] LoadList(int n)
    {
        string[] l = new string[n];

        for (int i = 0; i < n; i++)
        {
            l[i] = i.ToString("D2");
        }

        return l;
    }

    protected void OK_Click(object sender, EventArgs e)
    {
        labTimePickerError.Visible = false;

        DateTime dt;
        try
        {
            dt = GetDateTime();
        }
        catch (Exception ex)
        {
            ViewState["TimePickerError"] = true;
            labTimePickerError.Visible = true;
            labTimePickerError.Text = ex.Message;
            return;
        }

        TimePickerEventArgs args = new TimePickerEventArgs(dt);
        OkEvent(this, args);
    }

    protected void Cancel_Click(object sender, EventArgs e)
    {
        // Cancel reports the value stored before editing, not what is currently in the inputs.
        TimePickerEventArgs convArgs = new TimePickerEventArgs(_D);
        CancelEvent(this, convArgs);
    }

    protected void First_Click(object sender, EventArgs e)
    {
        HourPickerExtender.CurList1 = 0;
        MinPickerExtender.CurList1 = 0;
        SecPickerExtender.CurList1 = 0;
    }

    protected void Last_Click(object sender, EventArgs e)
    {
        // Positions for 23:59:59; First_Click sets 00:00:00.
        HourPickerExtender.CurList1 = 23;
        MinPickerExtender.CurList1 = 59;
        SecPickerExtender.CurList1 = 59;
    }

    private int GetValue(TextBox txtList1, DropDownList ddlList2)
    {
        try
        {
            if (ddlList2 == null || ddlList2.Visible == false)
            {
                return int.Parse(txtList1.Text);
            }

            // Converts 12-hour input: "12" counts as 0, then 12 is added per AM/PM index, so "12"
            // with index 0 gives 0 and "03" with index 1 gives 15. Unparsable text yields 0.
            return (int.Parse(txtList1.Text) == 12 ? 0 : int.Parse(txtList1.Text)) + 12 * ddlAMPM.SelectedIndex;
        }
        catch
        {
            return 0;
        }
    }

    protected void calDate_SelectionChanged(object sender, EventArgs e)
    {
        DateTime dt;
        try
        {
            dt = GetDateTime();
        }
        catch (Exception ex)
        {
            ViewState["TimePickerError"] = true;
            labTimePickerError.Visible = true;
            labTimePickerError.Text = ex.Message;
            return;
        }

        // Stores the recomposed value so the calendar choice survives later requests.
        _D = D = dt;
    }

    protected void calDate_VisibleMonthChanged(object sender, MonthChangedEventArgs e)
    {
        DateTime dt;
        try
        {
            dt = GetDateTime();
        }
        catch (Exception ex)
        {
            ViewState["TimePickerError"] = true;
            labTimePickerError.Visible = true;
            labTimePickerError.Text = ex.Message;
            return;
        }

        _D = D = dt;
    }

    private DateTime GetDateTime()
    {
        if (IsModernBrowser(Request.Browser) == false)
        {
            // Uses the calendar's selected day, or the stored day when none is selected, combined
            // with the picker time.
            DateTime dt = (calDate.SelectedDate != DateTime.MinValue) ? calDate.SelectedDate : _D;
            return new DateTime(dt.Year, dt.Month, dt.Day, GetValue(txtHourPicker, ddlAMPM), GetValue(txtMinPicker, null), GetValue(txtSecPicker, null));
        }
        else
        {
            // An empty date input returns the stored value. Otherwise the text is parsed as
            // "yyyy-MM-dd HH:mm" in the invariant culture, so seconds become 0 and an unparsable
            // combination falls back to _D.
            if (string.IsNullOrEmpty(inpDate.Value) == false)
            {
                string str = string.Format("{0} {1}", inpDate.Value, inpTime.Value);

                try
                {
                    return DateTime.ParseExact(str, "yyyy'-'MM'-'dd HH':'mm", CultureInfo.InvariantCulture);
                }

                catch
                {
                    return _D;
                }
            }
            else
            {
                return _D;
            }
        }
    }
}
