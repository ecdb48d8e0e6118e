using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Misc
{
	/// <summary>
	/// Asks for a Windows login (user, password, domain) to read a service description.
	/// </summary>
	public class FormLogin : Form
	{
		private TextBox textBoxUserID;
		private TextBox textBoxPassword;
		private TextBox textBoxDomain;
		private Button IDOK;
		private Button IDCANCEL;

		public FormLogin()
		{
			InitializeComponent();
		}

		public string User { get; set; }
		public string Pass { get; set; }
		public string Domain { get; set; }

		private void IDOK_Click(object sender, EventArgs e)
		{
			User = textBoxUserID.Text.Trim();
			Pass = textBoxPassword.Text;
			Domain = textBoxDomain.Text.Trim();
			DialogResult = DialogResult.OK;
			Close();
		}

		private TextBox addField(string label, int y)
		{
			Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), Size = new Size(70, 16) });
			var tb = new TextBox { Location = new Point(88, y), Size = new Size(180, 20) };
			Controls.Add(tb);
			return tb;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			textBoxUserID = addField(@"User ID", 12);
			textBoxUserID.Name = @"textBoxUserID";
			textBoxPassword = addField(@"Password", 38);
			textBoxPassword.Name = @"textBoxPassword";
			textBoxPassword.UseSystemPasswordChar = true;
			textBoxDomain = addField(@"Domain", 64);
			textBoxDomain.Name = @"textBoxDomain";
			IDOK = new Button { Name = @"IDOK", Text = @"OK", Location = new Point(112, 96), Size = new Size(75, 23) };
			IDOK.Click += IDOK_Click;
			IDCANCEL = new Button { Name = @"IDCANCEL", Text = @"Cancel", Location = new Point(193, 96), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			Controls.Add(IDOK);
			Controls.Add(IDCANCEL);
			AcceptButton = IDOK;
			CancelButton = IDCANCEL;
			ClientSize = new Size(280, 130);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = @"FormLogin";
			Text = @"Login";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
