public partial class DVWEB_Menus_MenuCalendarSharedFolder
{
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder StylePlaceHolder1;
    protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style1;
    protected System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected NavBarControl ctrlNavBar;
    protected System.Web.UI.HtmlControls.HtmlGenericControl zalviroCalendarFolder;
    protected System.Web.UI.WebControls.ObjectDataSource dsCalendarItems;
    protected ZalviRo.Web.UI.Controls.GridView gridCalendarItems;
}
