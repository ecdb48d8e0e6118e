/*
 * Provides a date-time field that shows either a text box with a button or a TimePickerControl in
 * their place. _TP, kept in view state, steps through the states: 0 shows the text box, the button
 * sets 1, OnPreRender turns 1 into 2 while opening the picker, and the picker's OK or Cancel event
 * sets it back to 0. D holds the parsed value, or null when the text is not a valid date-time, and
 * OnPreRender writes D back to the text box or shows the date error.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;

public class FullTimePickerControl : System.Web.UI.UserControl
{
    protected System.Web.UI.WebControls.TextBox txtDateTime;
    protected TimePickerControl tpDateTime;
    protected System.Web.UI.WebControls.ImageButton butLoadTimePicker;
    protected System.Web.UI.WebControls.Label labError;

    #region Properties

    /// <summary>
    /// Stored under a key that includes the control ID. A non-DateTime or absent entry reads as
    /// null.
    /// </summary>
    public DateTime? D
    {
        get { return ViewState["_D_" + ID] as DateTime?; }
        set { ViewState["_D_" + ID] = value; }
    }

    private int _TP
    {
        get
        {
            if (ViewState["_TP_" + ID] != null)
            {
                return (int)ViewState["_TP_" + ID];
            }
            else
            {
                return 0; // invisible
            }
        }
        set { ViewState["_TP_" + ID] = value; }
    }

    #endregion

    #region Protected methods

    protected void Page_Load(Object sender, EventArgs e)
    {
    }

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        tpDateTime.OkEvent += TimePicker_OkEvent;
        tpDateTime.CancelEvent += TimePicker_CancelEvent;
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (_TP == 0)
        {
            // txt
            txtDateTime.Visible = true;
            butLoadTimePicker.Visible = true;
            tpDateTime.Visible = false;
        }
        else if (_TP == 1)
        {
            // LoadTimePicker
            _TP = 2; // visible
            txtDateTime.Visible = false;
            butLoadTimePicker.Visible = false;

            tpDateTime.Visible = true;
            tpDateTime.Initialize(D ?? DateTime.Now, DVParamDataType.DateTime);
        }
        if (D.HasValue)
        {
            // "G" is the general date and long time pattern of the current culture.
            txtDateTime.Text = string.Format("{0:G}", D);
            labError.Visible = false;
            labError.Text = string.Empty;
        }
        else
        {
            labError.Visible = true;
            labError.Text = System.Web.HttpUtility.HtmlEncode(Resources.Resources.DateErrorMessage);
        }
    }

    #endregion

    #region txt

    public void Value_TextChanged(object sender, EventArgs e)
    {
        // Invalid or empty text sets D to null, which makes the next render show the date error
        // message.
        if (DWParam.IsDisplayValid(txtDateTime.Text, DVParamDataType.DateTime))
        {
            D = DateTime.Parse(txtDateTime.Text);
        }
        else
        {
            D = null;
        }
    }

    #endregion

    #region LoadTimePicker();

    protected void LoadTimePicker_Click(object sender, EventArgs e)
    {
        _TP = 1; // LoadTimePicker
    }

    #endregion

    #region TimePicker

    public void TimePicker_OkEvent(object eSender, TimePickerEventArgs e)
    {
        _TP = 0; // invisible
        // OK also replaces D with the picked value. Cancel leaves D as it was.
        D = e.D;
    }

    public void TimePicker_CancelEvent(object eSender, TimePickerEventArgs e)
    {
        _TP = 0; // invisible
    }

    #endregion

}
