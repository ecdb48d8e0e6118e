public partial class DVWEB_Menus_Menu
{
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

    protected global::NavBarControl ctrlNavBar;

    protected global::System.Web.UI.WebControls.ObjectDataSource dsMenuItems;

    protected global::System.Web.UI.UpdatePanel upanMenu;

    protected global::System.Web.UI.WebControls.Button btnMenuPageSize;

    protected global::System.Web.UI.WebControls.HiddenField hidMenuPageSize;

    protected global::System.Web.UI.WebControls.GridView gridMenuItems;

    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labMenuError;
}
