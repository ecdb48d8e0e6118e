public partial class DVWEB_Home
{
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder PageStyleHolder;
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style2;
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected global::NavBarControl ctrlNavBar;
    protected global::System.Web.UI.WebControls.Panel panContent;
    protected global::System.Web.UI.WebControls.Panel panMenuList;
    protected global::System.Web.UI.WebControls.PlaceHolder liMenusSection;
    protected global::System.Web.UI.HtmlControls.HtmlAnchor A1;
    protected global::System.Web.UI.WebControls.PlaceHolder liParamsSection;
    protected global::System.Web.UI.WebControls.PlaceHolder liTasksSection;
    protected global::System.Web.UI.WebControls.PlaceHolder liCreateSection;
    protected global::System.Web.UI.WebControls.PlaceHolder liPublishSection;
    protected global::System.Web.UI.WebControls.PlaceHolder liFavoritesSection;
    protected global::System.Web.UI.WebControls.Panel panRSSList;
    protected global::RSSFeedsControl RSSFeedsControl;
    protected global::System.Web.UI.WebControls.Panel panFavoriteList;
    protected global::System.Web.UI.WebControls.Repeater rptFavorites;
    protected global::System.Web.UI.WebControls.Panel panFavoriteDisplay;
    protected global::System.Web.UI.WebControls.HyperLink lnkLogo;
}
