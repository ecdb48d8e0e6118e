namespace DVWEB.Menus
{
    public partial class ShowPBIReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.TextBox IsMobileDevice;

        protected global::System.Web.UI.WebControls.TextBox TryForceMobile;

        protected global::System.Web.UI.WebControls.TextBox TryForceDesktop;

        protected global::System.Web.UI.WebControls.TextBox AccessToken;

        protected global::System.Web.UI.WebControls.TextBox EmbedUrl;

        protected global::System.Web.UI.WebControls.TextBox ReportId;

        protected global::System.Web.UI.WebControls.TextBox ReportWasUploaded;

        protected global::System.Web.UI.WebControls.TextBox ErrorMessageToDisplayInPage;
    }
}
