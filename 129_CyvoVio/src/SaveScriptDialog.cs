using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CyvoVio
{
    /// <summary>Shows the script built by a dialog (m_strScript, filled before ShowDialog) and saves it to a file.</summary>
    public class SaveScriptDialog : Form
    {
        public string m_strScript;

        private TextBox edScript;
        private Button btnSave;
        private Button Cancel_Button;
        private SaveFileDialog SaveFileDialog1;

        public SaveScriptDialog()
        {
            Load += SaveScriptDialog_Load;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            edScript = new TextBox();
            btnSave = new Button();
            Cancel_Button = new Button();
            SaveFileDialog1 = new SaveFileDialog();
            SuspendLayout();
            edScript.Multiline = true;
            edScript.ScrollBars = ScrollBars.Both;
            edScript.WordWrap = false;
            edScript.Location = new Point(10, 12);
            edScript.Size = new Size(460, 300);
            btnSave.Location = new Point(322, 322);
            btnSave.Size = new Size(72, 23);
            btnSave.Text = "Save...";
            btnSave.Click += btnSave_Click;
            Cancel_Button.DialogResult = DialogResult.Cancel;
            Cancel_Button.Location = new Point(398, 322);
            Cancel_Button.Size = new Size(72, 23);
            Cancel_Button.Text = "Close";
            SaveFileDialog1.Filter = "Script Files|*.vbs|All Files|*.*";
            ClientSize = new Size(480, 356);
            Controls.Add(edScript);
            Controls.Add(btnSave);
            Controls.Add(Cancel_Button);
            CancelButton = Cancel_Button;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Script";
            ResumeLayout(false);
            PerformLayout();
        }

        private void SaveScriptDialog_Load(object sender, EventArgs e)
        {
            edScript.Text = m_strScript;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (SaveFileDialog1.ShowDialog(this) != DialogResult.OK)
                return;
            m_strScript = edScript.Text;
            File.WriteAllText(SaveFileDialog1.FileName, m_strScript);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
