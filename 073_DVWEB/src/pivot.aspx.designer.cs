using DVWEB;

public partial class PivotTable
{
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder PageStyleHolder;
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style2;
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style3;
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style4;
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style7;
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style1;
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style5;
    protected global::Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style6;
    protected NavBarControl ctrlNavBar;
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
}
