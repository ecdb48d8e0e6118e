namespace DVWEB.Parameters
{
  public partial class HomePages
  {
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder PageStyleHolder;
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style1;
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style2;
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected global::NavBarControl ctrlNavBar;
    protected global::System.Web.UI.WebControls.DropDownList ddlTargetList;
    protected global::System.Web.UI.WebControls.Repeater rptFavorites;
  }
}
