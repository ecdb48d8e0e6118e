public partial class DVWEB_Tasks_GenericTask
{
    protected global::NavBarControl ctrlNavBar;

    protected global::System.Web.UI.WebControls.TextBox txtTaskName;

    protected global::System.Web.UI.WebControls.TextBox txtComment;

    protected global::System.Web.UI.WebControls.TextBox txtRunCommand;

    protected global::System.Web.UI.WebControls.CheckBox chkCriticalTask;

    protected global::System.Web.UI.WebControls.CheckBox chkSendMailWhenFail;

    protected global::System.Web.UI.WebControls.Table TabMail;

    protected global::System.Web.UI.WebControls.TextBox txtMailFrom;

    protected global::System.Web.UI.WebControls.TextBox txtMailTo;

    protected global::System.Web.UI.WebControls.TextBox txtMailSubject;

    protected global::System.Web.UI.WebControls.TextBox txtMailBody;

    protected global::System.Web.UI.WebControls.CheckBox chkSendErrorEventViewer;

    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labTaskError;
}
