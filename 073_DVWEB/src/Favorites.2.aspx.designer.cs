public partial class DVWEB_Favorites
{
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder PageStyleHolder;
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style2;
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected NavBarControl ctrlNavBar;
    protected global::System.Web.UI.WebControls.Panel panFavoriteList;
    protected global::System.Web.UI.WebControls.Repeater rptFavorites;
}
