/*
 * A password-change panel for the current user. ChangePwd_Click swaps the button for the entry
 * panel. OK_Click checks that all three boxes are filled, that the new entries match, and that the
 * old password verifies. It then runs chgpwd.exe from the install folder with the user name, old
 * password and new password, each quoted by QuoteArgument. On exit code 0 it stores the new
 * password in DWCookie, restores the button and raises OkEvent; Cancel_Click restores the button
 * and raises CancelEvent.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo.Configuration.Common;
using ZalviRo.Web.UI.Controls;
using System.IO;
using DVBLL;
using DVWEB;
using ZalviRo.Core.Win32;

public class ChangePwdControl : UserControl {
	#region DATA
	protected UpdatePanel upanChangePwd;
	protected ModernButton butChangePwd;
	protected Panel panNewPassword;
	protected HighlightLabel labError;
	protected Label labOldPwd;
	protected TextBox txtOldPwd;
	protected Label labNewPwd;
	protected TextBox txtNewPwd;
	protected Label labConfimNewPwd;
	protected TextBox txtConfirmNewPwd;
	protected ImageButton butOK;
	protected ImageButton butCancel;
	#endregion
	#region METHODS
	/// <summary>
	/// Quotes one value so the Windows command-line parser reads it back as a single argument.
	/// Backslashes are counted and only doubled when they precede a quote or the closing quote.
	/// Example: a\"b becomes "a\\\"b", C:\dir\ becomes "C:\dir\\", and null becomes "".
	/// </summary>
	private static string QuoteArgument(string value) {
		StringBuilder sb = new StringBuilder("\"");
		int backslashes = 0;
		foreach ( char ch in value ?? string.Empty ) {
			if ( ch == '\\' ) {
				backslashes++;
				continue;
			}
			if ( ch == '"' ) {
				// Backslashes before a literal quote are doubled, plus one more to escape the
				// quote itself.
				sb.Append( '\\', backslashes * 2 + 1 );
			} else {
				sb.Append( '\\', backslashes );
			}
			backslashes = 0;
			sb.Append( ch );
		}
		// Trailing backslashes are doubled so the closing quote is not read as escaped.
		sb.Append( '\\', backslashes * 2 );
		sb.Append( '"' );
		return sb.ToString();
	}
	#endregion
	#region PAGE AND CONTROLS EVENTS HANDLERS
	protected void Page_Load(object sender, EventArgs e) {
		// Labels are filled only on the first request; on postbacks Label.Text is carried in view
		// state.
		if ( IsPostBack ) {
			return;
		}
		labOldPwd.Text = Resources.Resources.OldPwd;
		labNewPwd.Text = Resources.Resources.NewPwd;
		labConfimNewPwd.Text = Resources.Resources.ConfirmNewPwd;
	}
	protected override void OnPreRender(EventArgs e) {
		base.OnPreRender( e );
	}
	/// <summary>
	/// Exactly one of the two is shown: the start button or the entry panel.
	/// </summary>
	protected void ToggleEditMode(bool bActive) {
		butChangePwd.Visible = !bActive;
		panNewPassword.Visible = bActive;
	}
	protected void ChangePwd_Click(object sender, EventArgs e) {
		ToggleEditMode( true );
	}
	protected void OK_Click(object sender, EventArgs e) {
		labError.Text = string.Empty;

		// Any empty box ends the handler silently, with the error label already cleared.
		if ( ( txtOldPwd.Text.Length == 0 ) || ( txtNewPwd.Text.Length == 0 ) || ( txtConfirmNewPwd.Text.Length == 0 ) ) {
			return;
		}
		if ( txtNewPwd.Text != txtConfirmNewPwd.Text ) {
			labError.Text = Resources.Resources.NewPwdsDontMatch;
			return;
		}
		// Mismatched new entries are reported before the old password is checked.
		if ( !DVMiscTools.CheckUidPwd( DVWEB.DWState.DVUser.User, txtOldPwd.Text ) ) {
			labError.Text = Resources.Resources.InvalidPwd;
			return;
		}
		ZalviRo.Configuration.Common.ISettingsFolders settingsFolders = new SettingsFolders();

		Process process = new Process();
		process.EnableRaisingEvents = false;
		process.StartInfo.CreateNoWindow = true;
		process.StartInfo.RedirectStandardOutput = true;
		process.StartInfo.UseShellExecute = false;
		process.StartInfo.FileName = Path.Combine(settingsFolders.GetRENRINOInstallFolder(), "chgpwd.exe");
		process.StartInfo.Arguments = string.Format( "{0} {1} {2}", QuoteArgument( DVWEB.DWState.DVUser.User ), QuoteArgument( txtOldPwd.Text ), QuoteArgument( txtNewPwd.Text ) );
		process.Start();
		process.WaitForExit();

		// On a non-zero exit the tool's standard output becomes both the debug string and the
		// exception message, and the cookie and mode stay unchanged.
		if (process.ExitCode != 0)
		{
			using (StreamReader sr = process.StandardOutput)
			{
				string s = sr.ReadToEnd();
				Kernel.OutputDebugString( s );
				throw new Exception(s);
			}
		}

		DWCookie.PWD = txtNewPwd.Text;
		ToggleEditMode( false );
		// Events are raised with null event data.
		if ( OkEvent != null ) {
			OkEvent( this, null );
		}
	}
	protected void Cancel_Click(object sender, EventArgs e) {
		ToggleEditMode( false );
		if ( CancelEvent != null ) {
			CancelEvent( this, null );
		}
	}
	#endregion

	public event ChangePwdEventHandler OkEvent;
	public event ChangePwdEventHandler CancelEvent;
}
