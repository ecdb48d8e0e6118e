public partial class OutputFormatControl
{
  protected global::System.Web.UI.WebControls.Panel panOutputFormat;
  protected global::System.Web.UI.WebControls.Label labOutputFormat;
  protected global::System.Web.UI.WebControls.RadioButtonList radFormat;
  protected global::System.Web.UI.WebControls.DropDownList ddlOthersFormat;
  protected global::System.Web.UI.WebControls.Panel panRoambiOptions;
  protected global::System.Web.UI.WebControls.Label labRoambiAllViews;
  protected global::System.Web.UI.WebControls.CheckBox chkRoambiAllViews;
  protected global::System.Web.UI.WebControls.Label labRoambiSheet;
  protected global::System.Web.UI.WebControls.TextBox txtRoambiSheet;
  protected global::System.Web.UI.WebControls.Label labRoambiCell;
  protected global::System.Web.UI.WebControls.TextBox txtRoambiCell;
  protected global::System.Web.UI.WebControls.Panel panPTDOptions;
  protected global::System.Web.UI.WebControls.HiddenField hidPTDPresentation;
}
