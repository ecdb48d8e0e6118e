public partial class DVWEB_Error
{
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
    protected global::System.Web.UI.WebControls.Label labUrlTitle;
    protected global::System.Web.UI.WebControls.Label labUrl;
    protected global::System.Web.UI.WebControls.Label labSourceTitle;
    protected global::System.Web.UI.WebControls.Label labSource;
    protected global::System.Web.UI.WebControls.Label labMessageTitle;
    protected global::System.Web.UI.WebControls.Label labMessage;
    protected global::System.Web.UI.WebControls.Label labStackTraceTitle;
    protected global::System.Web.UI.WebControls.Label labStackTrace;
    protected global::System.Web.UI.WebControls.HyperLink linkBackToHome;
}
