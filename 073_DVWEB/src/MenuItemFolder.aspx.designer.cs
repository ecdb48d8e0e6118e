public partial class DVWEB_Menus_MenuItemFolder
{
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected NavBarControl ctrlNavBar;
    protected global::System.Web.UI.UpdatePanel upanMenu;
    protected global::System.Web.UI.WebControls.ObjectDataSource dsMenuItems;
    protected global::System.Web.UI.WebControls.Button btnGridViewPageSize;
    protected global::System.Web.UI.WebControls.HiddenField hidGridViewPageSize;
    protected global::System.Web.UI.WebControls.GridView gridMenuItems;
}
