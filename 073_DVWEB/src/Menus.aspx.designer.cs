public partial class DVWEB_Menus_Menus
{
	protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

	protected global::NavBarControl ctrlNavBar;

	protected global::System.Web.UI.WebControls.ObjectDataSource dsMenuItems;

	protected global::System.Web.UI.UpdatePanel upanMenu;

	protected global::System.Web.UI.WebControls.Button btnMenusPageSize;

	protected global::System.Web.UI.WebControls.HiddenField hidMenusPageSize;

	protected global::ZalviRo.Web.UI.Controls.GridView gridMenuItems;
}
