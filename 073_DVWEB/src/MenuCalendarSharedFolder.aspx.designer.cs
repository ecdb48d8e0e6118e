public partial class DVWEB_Menus_MenuCalendarSharedFolder
{
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder StylePlaceHolder1;

    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style1;

    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

    protected global::NavBarControl ctrlNavBar;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl zalviroCalendarFolder;

    protected global::System.Web.UI.WebControls.ObjectDataSource dsCalendarItems;

    protected global::ZalviRo.Web.UI.Controls.GridView gridCalendarItems;
}
