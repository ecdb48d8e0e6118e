namespace BelmeZa
{
	public partial class GCCollect
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
	}
}
