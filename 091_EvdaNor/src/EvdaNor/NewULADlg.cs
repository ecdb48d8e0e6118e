using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvdaNor
{
	/// <summary>
	/// Asks for a new configuration server: its name, address, port and shared secret. The values
	/// are read from the m_ fields after OK; the port is left as typed.
	/// </summary>
	public class NewULADlg : Form
	{
		public string m_Name = "";
		public string m_IP = "";
		public string m_Port = "12343";
		public string m_SS = "";

		private TextBox txtName;
		private TextBox txtIP;
		private TextBox txtPort;
		private TextBox txtSS;

		public NewULADlg()
		{
			Text = "New Configuration Server";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 170);
			MinimizeBox = false;
			MaximizeBox = false;
			txtName = AddField("Name:", "txtName", 12, "");
			txtIP = AddField("IP address:", "txtIP", 42, "");
			txtPort = AddField("Port:", "txtPort", 72, m_Port);
			txtSS = AddField("Shared secret:", "txtSS", 102, "");
			txtSS.UseSystemPasswordChar = true;
			Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(130, 135) };
			btnOK.Click += btnOK_Click;
			Controls.Add(btnOK);
			Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(210, 135), DialogResult = DialogResult.Cancel };
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		private TextBox AddField(string label, string name, int top, string value)
		{
			Controls.Add(new Label { Text = label, Location = new Point(10, top + 3), AutoSize = true });
			TextBox box = new TextBox { Name = name, Location = new Point(100, top), Width = 185, Text = value };
			Controls.Add(box);
			return box;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			m_Name = txtName.Text;
			m_IP = txtIP.Text;
			m_Port = txtPort.Text;
			m_SS = txtSS.Text;
			DialogResult = DialogResult.OK;
		}
	}
}
