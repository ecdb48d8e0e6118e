namespace BelmeZa
{
  public partial class whoami
  {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
  }
}
