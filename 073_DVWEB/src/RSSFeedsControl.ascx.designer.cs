public partial class RSSFeedsControl
{
  protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
  protected global::System.Web.UI.WebControls.Button butMinimize;
  protected global::System.Web.UI.WebControls.Repeater rptRSSFeeds;
}
