 /*
  * Lets the signed-in user change their password in place: a button reveals a panel with old, new
  * and confirm fields, and OK validates them, checks the old password, then runs chgpwd.exe from
  * the install folder with the user, old and new password as quoted arguments. On success the
  * cookie password is replaced, the panel hides again and OkEvent is raised. Cancel hides the
  * panel and raises CancelEvent. Both events pass null EventArgs, so handlers must not read it.
  */
 using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.Web.Services;

using ZalviRo.Configuration.Common;
using ZalviRo.Core;



namespace DVWEB
{
    public delegate void ChangePwdEventHandler(object sender, EventArgs e);

    public partial class ChangePwdControl : System.Web.UI.UserControl
    {
        public event ChangePwdEventHandler OkEvent;
        public event ChangePwdEventHandler CancelEvent;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Labels are filled only on the first request; on postbacks they keep this text
            // through view state.
            if (IsPostBack) { return; }

            labOldPwd.Text = Resources.Resources.OldPwd;
            labNewPwd.Text = Resources.Resources.NewPwd;
            labConfimNewPwd.Text = Resources.Resources.ConfirmNewPwd;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        #region Utility Methods
        /// <summary>
        /// true shows the password panel and hides the change button, false does the reverse, so
        /// exactly one of the two is visible.
        /// </summary>
        protected void ToggleEditMode(bool bActive)
        {
            butChangePwd.Visible = !bActive;
            panNewPassword.Visible = bActive;
        }

        /// <summary>
        /// Wraps arg in double quotes so the Windows command-line parser returns it unchanged:
        /// backslashes before a quote are doubled and the quote escaped, and trailing backslashes
        /// are doubled so they don't escape the closing quote. Example: a\"b becomes "a\\\"b",
        /// c:\dir\ becomes "c:\dir\\", and null gives "".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            var sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in arg ?? string.Empty)
            {
                // Backslashes are only counted here, because how many to emit depends on the
                // character that follows them.
                if (ch == '\\') { backslashes++; continue; }
                sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(ch);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        #endregion

        #region Event Handling

        protected void ChangePwd_Click(object sender, EventArgs e)
        {            
            ToggleEditMode(true);			
        }
        protected void OK_Click(object sender, EventArgs e)
        {
            // CLEAN LABEL ID
            labError.Text = string.Empty;

            // CHECK FIELDS
            if (txtOldPwd.Text.Length == 0 || txtNewPwd.Text.Length == 0 || txtConfirmNewPwd.Text.Length == 0)
            { return; }
            // Empty fields above end the click without a message; a mismatch stops before the old
            // password is checked or any process is run.
            if (txtNewPwd.Text != txtConfirmNewPwd.Text)
            { labError.Text = Resources.Resources.NewPwdsDontMatch; return; }

            // GET PASSWORD
            if (!DVBLL.DVMiscTools.CheckUidPwd(DWState.DVUser.User, txtOldPwd.Text))
            { labError.Text = Resources.Resources.InvalidPwd; return; }

            // CHANGE PASSWORD
            ISettingsFolders cfg = new SettingsFolders();
            // With no shell and no window, standard output can be redirected and read if the tool
            // fails.
            System.Diagnostics.Process exeChgPwd = new System.Diagnostics.Process();
            exeChgPwd.EnableRaisingEvents = false;
            exeChgPwd.StartInfo.CreateNoWindow = true;
            exeChgPwd.StartInfo.RedirectStandardOutput = true;
            exeChgPwd.StartInfo.UseShellExecute = false;

            exeChgPwd.StartInfo.FileName = System.IO.Path.Combine(cfg.GetRENRINOInstallFolder(), "chgpwd.exe");
            exeChgPwd.StartInfo.Arguments = String.Format("{0} {1} {2}", QuoteArgument(DWState.DVUser.User), QuoteArgument(txtOldPwd.Text), QuoteArgument(txtNewPwd.Text));
            exeChgPwd.Start();
            exeChgPwd.WaitForExit();
            // A non-zero exit code counts as failure: the tool's output goes to the debugger
            // output and becomes the exception message, so the cookie is not updated and no event
            // fires.
            if (exeChgPwd.ExitCode != 0)
            {
                using (System.IO.StreamReader reader = exeChgPwd.StandardOutput)
                {
                    string sLogError = reader.ReadToEnd();
                    ZalviRo.Core.Win32.Kernel.OutputDebugString(sLogError);
                    throw new Exception(sLogError);
                }
            }
            // REPLACE PASSWORD WITH NEW PASSWORD
            DWCookie.PWD = txtNewPwd.Text;
            // Reached only after the tool exits with 0.
            ToggleEditMode(false);

            if (OkEvent != null) { OkEvent(this, null); }
        }
        protected void Cancel_Click(object sender, EventArgs e)
        {
            ToggleEditMode(false);
            if (CancelEvent != null) { CancelEvent(this, null); }
		}
        #endregion
    }
}
