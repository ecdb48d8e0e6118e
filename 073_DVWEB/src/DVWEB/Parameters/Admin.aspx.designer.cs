namespace DVWEB.Parameters
{
  public partial class Admin
  {
    protected global::NavBarControl ctrlNavBar;
    protected global::System.Web.UI.UpdatePanel upanDWUsers;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labLicenseInfo;
    protected global::ZalviRo.Web.UI.Controls.GridView gridDWUsers;
    protected global::System.Web.UI.WebControls.ObjectDataSource dsDWUsers;
    protected global::System.Web.UI.WebControls.Label labError;
  }
}
