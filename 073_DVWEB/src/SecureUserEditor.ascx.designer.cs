public partial class SecureUserEditor
{
  protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
  protected global::System.Web.UI.HtmlControls.HtmlTableRow trChkConnectUser;
  protected global::System.Web.UI.WebControls.Literal Literal1;
}
