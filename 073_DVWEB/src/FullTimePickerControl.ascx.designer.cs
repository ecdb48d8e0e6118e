public partial class FullTimePickerControl
{
    protected global::System.Web.UI.WebControls.TextBox txtDateTime;

    protected global::TimePickerControl tpDateTime;

    protected global::System.Web.UI.WebControls.ImageButton butLoadTimePicker;

    protected global::System.Web.UI.WebControls.Label labError;
}
