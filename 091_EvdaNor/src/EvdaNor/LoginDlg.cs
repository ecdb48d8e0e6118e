using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EvdaNor
{
	/// <summary>
	/// Log-on of the console. The account is kept in the registry (SOFTWARE\GalbeZo\MMC, value "a")
	/// as the login encrypted with the key made of login and password; that key (m_CryptKey) also
	/// encrypts the servers' shared secrets. With no stored account (a first run, or after
	/// UserChangeLoginPasword deleted it) OK creates it. Otherwise OK checks the pair; each wrong
	/// pair costs one of m_Retry tries, and the dialog closes when none is left.
	/// </summary>
	public class LoginDlg : Form
	{
		private const string SZ_REG_GALBEZO_MMC_PATH = @"SOFTWARE\GalbeZo\MMC";
		private const string SZ_REG_CRYPT_KEY_VALUE_NAME = "a";

		public int m_Retry = 3;
		public string m_CryptKey = "";
		private string m_StoredAccount;

		private TextBox txtLogin;
		private TextBox txtPassword;
		private Label lblMessage;

		public LoginDlg()
		{
			Text = "Login";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 150);
			MinimizeBox = false;
			MaximizeBox = false;
			Controls.Add(new Label { Text = "Login:", Location = new Point(10, 15), AutoSize = true });
			txtLogin = new TextBox { Name = "txtLogin", Location = new Point(100, 12), Width = 185 };
			Controls.Add(txtLogin);
			Controls.Add(new Label { Text = "Password:", Location = new Point(10, 45), AutoSize = true });
			txtPassword = new TextBox { Name = "txtPassword", Location = new Point(100, 42), Width = 185, UseSystemPasswordChar = true };
			Controls.Add(txtPassword);
			lblMessage = new Label { Name = "lblMessage", Location = new Point(10, 75), Size = new Size(280, 30) };
			Controls.Add(lblMessage);
			Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(130, 112) };
			btnOK.Click += btnOK_Click;
			Controls.Add(btnOK);
			Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(210, 112), DialogResult = DialogResult.Cancel };
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			lblMessage.Text = "Choose the login and password of this console.";
		}

		/// <summary>
		/// Reads the stored account, so OK checks against it instead of creating one.
		/// </summary>
		public void FirstRun()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SZ_REG_GALBEZO_MMC_PATH))
			{
				m_StoredAccount = key == null ? null : key.GetValue(SZ_REG_CRYPT_KEY_VALUE_NAME) as string;
			}
			if (!string.IsNullOrEmpty(m_StoredAccount))
			{
				lblMessage.Text = "Enter your login and password.";
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Interop.CryptHelperX.CryptHelperXO crypt = new Interop.CryptHelperX.CryptHelperXOClass();
			string cryptKey = txtLogin.Text + "\n" + txtPassword.Text;
			if (string.IsNullOrEmpty(m_StoredAccount))
			{
				if (txtLogin.Text.Length == 0)
				{
					lblMessage.Text = "The login cannot be empty.";
					return;
				}
				RegistryHelper.regCreate_A_Key(Registry.LocalMachine, SZ_REG_GALBEZO_MMC_PATH);
				RegistryHelper.regCreate_Key_Value(Registry.LocalMachine, SZ_REG_GALBEZO_MMC_PATH, SZ_REG_CRYPT_KEY_VALUE_NAME, crypt.TripleDESEncrypt(txtLogin.Text, cryptKey), true);
				m_CryptKey = cryptKey;
				DialogResult = DialogResult.OK;
				return;
			}
			string account = null;
			try
			{
				account = crypt.TripleDESDecrypt(m_StoredAccount, cryptKey);
			}
			catch (Exception)
			{
			}
			if (account == txtLogin.Text)
			{
				m_CryptKey = cryptKey;
				DialogResult = DialogResult.OK;
				return;
			}
			m_Retry--;
			if (m_Retry == 0)
			{
				DialogResult = DialogResult.Cancel;
				return;
			}
			lblMessage.Text = "Wrong login or password, " + m_Retry + " tries left.";
		}
	}
}
