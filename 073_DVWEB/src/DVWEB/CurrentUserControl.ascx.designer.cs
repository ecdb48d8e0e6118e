namespace DVWEB
{
    public partial class CurrentUserControl
    {
        protected global::System.Web.UI.HtmlControls.HtmlAnchor A1;
        protected global::System.Web.UI.WebControls.HyperLink HyperLink1;
    }
}
