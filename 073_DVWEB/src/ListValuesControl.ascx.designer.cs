public partial class ListValuesControl
{
    protected global::System.Web.UI.WebControls.ListBox ListValues;

    protected global::System.Web.UI.WebControls.Button butOK;

    protected global::System.Web.UI.WebControls.Button butCancel;
}
