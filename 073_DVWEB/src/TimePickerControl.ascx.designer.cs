public partial class TimePickerControl
{
    protected global::System.Web.UI.WebControls.Panel panModernControls;

    protected global::System.Web.UI.HtmlControls.HtmlInputText inpDate;

    protected global::System.Web.UI.HtmlControls.HtmlInputText inpTime;

    protected global::System.Web.UI.WebControls.Panel panClassicControls;

    protected global::System.Web.UI.WebControls.Calendar calDate;

    protected global::System.Web.UI.WebControls.Label Label1;

    protected global::System.Web.UI.WebControls.Label Label2;

    protected global::System.Web.UI.WebControls.TextBox txtHourPicker;

    protected global::System.Web.UI.WebControls.TextBox txtMinPicker;

    protected global::System.Web.UI.WebControls.TextBox txtSecPicker;

    protected global::TimePicker.CS.TimePickerExtender HourPickerExtender;

    protected global::TimePicker.CS.TimePickerExtender MinPickerExtender;

    protected global::TimePicker.CS.TimePickerExtender SecPickerExtender;

    protected global::System.Web.UI.WebControls.DropDownList ddlAMPM;

    protected global::System.Web.UI.WebControls.Button butFirst;

    protected global::System.Web.UI.WebControls.Button butLast;

    protected global::System.Web.UI.WebControls.Label labTimePickerError;
}
