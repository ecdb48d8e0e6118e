public partial class SecureGroupEditor
{
  protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
  protected global::System.Web.UI.WebControls.Literal Literal1;
  protected global::System.Web.UI.WebControls.Literal Literal2;
  protected global::System.Web.UI.WebControls.Literal Literal3;
  protected global::System.Web.UI.WebControls.Literal Literal4;
  protected global::System.Web.UI.WebControls.Literal Literal5;
  protected global::System.Web.UI.WebControls.Literal Literal6;
}
