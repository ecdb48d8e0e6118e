public partial class NavBarControl
{
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

    protected global::System.Web.UI.WebControls.Repeater rptEyebrow;

    protected global::System.Web.UI.WebControls.Panel panEyebrowInsert;

    protected global::System.Web.UI.WebControls.HyperLink btnPrev;

    protected global::System.Web.UI.WebControls.HyperLink btnParent;

    protected global::System.Web.UI.WebControls.HyperLink btnNext;

    protected global::System.Web.UI.HtmlControls.HtmlButton btnPrint;

    protected global::System.Web.UI.HtmlControls.HtmlButton btnFavorite;

    protected CurrentUserControl ctrlCurrentUser;
}
