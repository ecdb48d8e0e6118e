public partial class PivotTable
{
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder PageStyleHolder;
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style2;
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style3;
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style4;
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style7;
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style1;
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style5;
    protected ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style6;
    protected NavBarControl ctrlNavBar;
    protected System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
}
