using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyvoVio
{
    /// <summary>
    /// Options of the generated scripts, on two pages: the SMTP server (page 0) and the mail sent
    /// (page 1). It opens on m_CurrentPage and OK writes into the main form's m_ScriptInfos.
    /// </summary>
    public class OptionsDialog : Form
    {
        public int m_CurrentPage;

        private TabControl tabOptions;
        private CheckBox chkAutoServer, chkAutoUser;
        private TextBox edServer, edUser, edPassword, edFrom, edTo, edSubject, edText;
        private Button OK_Button;
        private Button Cancel_Button;

        public OptionsDialog()
        {
            Load += OptionsDialog_Load;
            InitializeComponent();
        }

        private static TextBox AddField(TabPage page, string label, int y)
        {
            page.Controls.Add(new Label { Text = label, Location = new Point(8, y + 3), AutoSize = true });
            var ed = new TextBox { Location = new Point(100, y), Size = new Size(250, 20) };
            page.Controls.Add(ed);
            return ed;
        }

        private void InitializeComponent()
        {
            tabOptions = new TabControl { Location = new Point(8, 8), Size = new Size(376, 220) };
            var pageSmtp = new TabPage("SMTP server");
            var pageMail = new TabPage("Mail");
            tabOptions.TabPages.Add(pageSmtp);
            tabOptions.TabPages.Add(pageMail);
            edServer = AddField(pageSmtp, "Server:", 10);
            chkAutoServer = new CheckBox { Text = "Automatic", Location = new Point(100, 34), AutoSize = true };
            edUser = AddField(pageSmtp, "User ID:", 60);
            chkAutoUser = new CheckBox { Text = "Automatic", Location = new Point(100, 84), AutoSize = true };
            edPassword = AddField(pageSmtp, "Password:", 110);
            edPassword.UseSystemPasswordChar = true;
            pageSmtp.Controls.Add(chkAutoServer);
            pageSmtp.Controls.Add(chkAutoUser);
            edFrom = AddField(pageMail, "From:", 10);
            edTo = AddField(pageMail, "To:", 36);
            edSubject = AddField(pageMail, "Subject:", 62);
            edText = AddField(pageMail, "Text:", 88);
            edText.Multiline = true;
            edText.Height = 90;
            OK_Button = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(232, 236), Size = new Size(72, 23) };
            OK_Button.Click += OK_Button_Click;
            Cancel_Button = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(312, 236), Size = new Size(72, 23) };
            ClientSize = new Size(392, 268);
            Controls.Add(tabOptions);
            Controls.Add(OK_Button);
            Controls.Add(Cancel_Button);
            AcceptButton = OK_Button;
            CancelButton = Cancel_Button;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Options";
        }

        private void OptionsDialog_Load(object sender, EventArgs e)
        {
            CScriptInfos infos = My.MyProject.Forms.Main.m_ScriptInfos;
            chkAutoServer.Checked = infos.IsAutomaticSMTPServerName();
            edServer.Text = chkAutoServer.Checked ? "" : infos.m_smptpServerName;
            chkAutoUser.Checked = infos.IsAutomaticSMTPUserID();
            edUser.Text = chkAutoUser.Checked ? "" : infos.m_smptpUserID;
            edPassword.Text = infos.m_smptpPassword;
            edFrom.Text = infos.m_strMailFrom;
            edTo.Text = infos.m_strMailTo;
            edSubject.Text = infos.m_strMailSubject;
            edText.Text = infos.m_strMailText;
            tabOptions.SelectedIndex = m_CurrentPage;
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            CScriptInfos infos = My.MyProject.Forms.Main.m_ScriptInfos;
            if (chkAutoServer.Checked)
                infos.SetAutomaticSMTPServerName();
            else
                infos.m_smptpServerName = edServer.Text;
            if (chkAutoUser.Checked)
                infos.SetAutomaticSMTPUserID();
            else
                infos.m_smptpUserID = edUser.Text;
            infos.m_smptpPassword = edPassword.Text;
            infos.m_strMailFrom = edFrom.Text;
            infos.m_strMailTo = edTo.Text;
            infos.m_strMailSubject = edSubject.Text;
            infos.m_strMailText = edText.Text;
        }
    }
}
