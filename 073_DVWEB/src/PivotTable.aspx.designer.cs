public partial class PivotTable
{
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder PageStyleHolder;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style2;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style3;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style4;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style7;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style1;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style5;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style6;
    protected NavBarControl ctrlNavBar;
    protected System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
}
