namespace DVWEB
{
    public partial class ChangePwdControl
    {
        protected global::System.Web.UI.UpdatePanel upanChangePwd;
        protected global::ZalviRo.Web.UI.Controls.ModernButton butChangePwd;
        protected global::System.Web.UI.WebControls.Panel panNewPassword;
        protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
        protected global::System.Web.UI.WebControls.Label labOldPwd;
        protected global::System.Web.UI.WebControls.TextBox txtOldPwd;
        protected global::System.Web.UI.WebControls.Label labNewPwd;
        protected global::System.Web.UI.WebControls.TextBox txtNewPwd;
        protected global::System.Web.UI.WebControls.Label labConfimNewPwd;
        protected global::System.Web.UI.WebControls.TextBox txtConfirmNewPwd;
        protected global::System.Web.UI.WebControls.ImageButton butOK;
        protected global::System.Web.UI.WebControls.ImageButton butCancel;
    }
}
