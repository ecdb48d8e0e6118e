public partial class DVWEB_Menus_Menu
{
    protected System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected NavBarControl ctrlNavBar;
    protected System.Web.UI.WebControls.ObjectDataSource dsMenuItems;
    protected System.Web.UI.UpdatePanel upanMenu;
    protected System.Web.UI.WebControls.Button btnMenuPageSize;
    protected System.Web.UI.WebControls.HiddenField hidMenuPageSize;
    protected System.Web.UI.WebControls.GridView gridMenuItems;
    protected ZalviRo.Web.UI.Controls.HighlightLabel labMenuError;
}
