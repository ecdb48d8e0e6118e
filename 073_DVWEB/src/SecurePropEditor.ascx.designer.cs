public partial class SecurePropEditor
{
  protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
}
