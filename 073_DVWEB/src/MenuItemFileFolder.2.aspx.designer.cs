public partial class DVWEB_Menus_MenuItemFileFolder
{
	protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

	protected NavBarControl ctrlNavBar;

	protected global::System.Web.UI.UpdatePanel upanMenuItems;

	protected global::System.Web.UI.WebControls.ObjectDataSource dsMenuItems;

	protected global::System.Web.UI.WebControls.Button btnGridViewPageSize;

	protected global::System.Web.UI.WebControls.HiddenField hidGridViewPageSize;

	protected global::ZalviRo.Web.UI.Controls.GridView gridMenuItems;

	protected global::System.Web.UI.WebControls.HiddenField hidUserInput;

	protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
}
