public partial class DVWEB_Logout
{
    protected global::System.Web.UI.WebControls.Label labLogout;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labInfo;
    protected global::System.Web.UI.WebControls.Literal litThankYou;
    protected global::System.Web.UI.WebControls.HyperLink HyperLink1;
}
