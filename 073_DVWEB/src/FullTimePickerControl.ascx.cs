/*
 * Edits one nullable date-time, either by typing into a text box or through a time picker, and
 * keeps the value in ViewState as D. A ViewState state number _TP drives pre-render: 0 shows the
 * text box, and 1 opens and initializes the picker and moves on to 2. The picker's OK or Cancel
 * events set the state back to 0. At the end of each pre-render the text box is refilled from D,
 * or an error label appears when D is null.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DVWEB;
using DVBLL;
using DVBLL.Common;
using ZalviRo.DataFormat.Converters;
using System.Web;
using System.Resources;

public partial class FullTimePickerControl : System.Web.UI.UserControl
{
    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            return;
    }

	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);
		// Handlers are attached in OnInit, so they are in place before the picker raises its
		// events during postback processing.
		this.tpDateTime.OkEvent += new TimePickerEventHandler(this.TimePicker_OkEvent);
		this.tpDateTime.CancelEvent += new TimePickerEventHandler(this.TimePicker_CancelEvent);
	}

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // State 2 has no case, so the picker is neither re-initialized nor changed in visibility
        // while it is open.
        switch (_TP)
        {
            case 0: // Display Date
                this.txtDateTime.Visible = true;
                this.butLoadTimePicker.Visible = true;
                this.tpDateTime.Visible = false;
                break;

            case 1: // Load tpDateTime
                _TP = 2;
                this.txtDateTime.Visible = false;
                this.butLoadTimePicker.Visible = false;
                this.tpDateTime.Visible = true;
                // When no date is set yet, the picker opens on the current time.
                this.tpDateTime.Initialize(this.D ?? DateTime.Now, DVParamDataType.DateTimeExac);
                break;
        }

        if (this.D.HasValue)
        {
            // "G" gives the general short date and long time in the current culture.
            this.txtDateTime.Text = String.Format("{0:G}", this.D);
            this.labError.Visible = false;
            this.labError.Text = string.Empty;
        }
        else
        {
            this.labError.Visible = true;
            this.labError.Text = HttpUtility.HtmlEncode(Resources.Resources.DateErrorMessage);
        }
    }
    #endregion // Page Events

    #region Properties
    public DateTime? D
    {
        get
        {
            return this.ViewState["_D_" + this.ID] as DateTime?;
        }
        set
        {
            this.ViewState["_D_" + this.ID] = value;
        }
    }

    private int _TP
    { // = 0 : display D; = 1 : load tpDateTime; = 2 : display tpDateTime
        get
        {
            if (this.ViewState["_TP_" + this.ID] != null)
                return (int)this.ViewState["_TP_" + this.ID];
            return 0;
        }
        set
        {
            this.ViewState["_TP_" + this.ID] = value;
        }
    }
    #endregion // Properties

    #region Event Handlers

    #region TimePicker DateTime
    public void Value_TextChanged(object sender, System.EventArgs e)
    {
        // Only text the parameter rules accept is parsed. Anything else clears D, which makes the
        // next pre-render show the date error.
        if (DWParam.IsDisplayValid(this.txtDateTime.Text, DVParamDataType.DateTimeExac))
            this.D = DateTime.Parse(this.txtDateTime.Text);
        else
            this.D = null;
    }

    protected void LoadTimePicker_Click(object sender, EventArgs e)
    {
        _TP = 1;
    }

    /// <summary>
    /// OK stores the picker's date and returns to the text-box view; Cancel returns without
    /// changing D.
    /// </summary>
    public void TimePicker_OkEvent(object sender, TimePickerEventArgs e)
    {
        _TP = 0;
        this.D = e.D;
    }

    public void TimePicker_CancelEvent(object sender, TimePickerEventArgs e)
    {
        _TP = 0;
    }
    #endregion // TimePicker DateTime

    #endregion // Event Handlers
}
