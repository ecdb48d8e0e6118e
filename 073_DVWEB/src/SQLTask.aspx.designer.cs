public partial class DVWEB_Tasks_SQLTask
{
	protected NavBarControl ctrlNavBar;
	protected global::System.Web.UI.UpdatePanel upanGeneral;
	protected global::System.Web.UI.WebControls.Label labGeneralTitle;
	protected global::System.Web.UI.WebControls.Label labTaskName;
	protected global::System.Web.UI.WebControls.TextBox txtTaskName;
	protected global::System.Web.UI.WebControls.Label labComment;
	protected global::System.Web.UI.WebControls.TextBox txtComment;
	protected global::System.Web.UI.WebControls.Label labDataSource;
	protected global::System.Web.UI.WebControls.TextBox txtDataSource;
	protected global::System.Web.UI.WebControls.Label labUserID;
	protected global::System.Web.UI.WebControls.TextBox txtUserID;
	protected global::System.Web.UI.WebControls.Label labPassword;
	protected global::System.Web.UI.WebControls.TextBox txtPassword;
	protected global::ZalviRo.Web.UI.Controls.HighlightLabel labWarningPassword;
	protected global::System.Web.UI.WebControls.Label labSQL;
	protected global::System.Web.UI.WebControls.TextBox txtSQL;
	protected global::System.Web.UI.UpdatePanel upanFail;
	protected global::System.Web.UI.WebControls.Table TabFail;
	protected global::System.Web.UI.WebControls.Label labFailTitle;
	protected global::System.Web.UI.WebControls.CheckBox chkCriticalTask;
	protected global::System.Web.UI.WebControls.CheckBox chkSendMailWhenFail;
	protected global::System.Web.UI.WebControls.Table TabMail;
	protected global::System.Web.UI.WebControls.TextBox txtMailFrom;
	protected global::System.Web.UI.WebControls.TextBox txtMailTo;
	protected global::System.Web.UI.WebControls.TextBox txtMailSubject;
	protected global::System.Web.UI.WebControls.TextBox txtMailBody;
	protected global::System.Web.UI.WebControls.CheckBox chkSendErrorEventViewer;
	protected global::System.Web.UI.UpdatePanel upanSave;
	protected global::ZalviRo.Web.UI.Controls.HighlightLabel labTaskError;
	protected global::System.Web.UI.WebControls.Button butFinish;
	protected global::System.Web.UI.HtmlControls.HtmlInputButton butCancel;
}
