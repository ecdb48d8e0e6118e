using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using ZalviRo.RENRINO.Project;

namespace CyvoVio
{
    /// <summary>
    /// Picks a value for the parameter m_strParamName of m_oParameters: its current value, or one
    /// of the engine's value keywords. OK leaves the choice in m_strParamValue.
    /// </summary>
    public class BrowseDataParamDialog : Form
    {
        public object m_oParameters;
        public string m_strParamName;
        public string m_strParamValue;

        private Label stName;
        private ComboBox cbxValue;
        private Button OK_Button;
        private Button Cancel_Button;

        public BrowseDataParamDialog()
        {
            Load += BrowseDataParamDialog_Load;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            stName = new Label();
            cbxValue = new ComboBox();
            OK_Button = new Button();
            Cancel_Button = new Button();
            SuspendLayout();
            stName.AutoSize = true;
            stName.Location = new Point(10, 12);
            cbxValue.Location = new Point(10, 32);
            cbxValue.Size = new Size(300, 21);
            cbxValue.Items.AddRange(new object[] { ZalviRoParameters.Auto, ZalviRoParameters.Ignore, ZalviRoParameters.Null });
            OK_Button.DialogResult = DialogResult.OK;
            OK_Button.Location = new Point(162, 64);
            OK_Button.Size = new Size(72, 23);
            OK_Button.Text = "OK";
            OK_Button.Click += OK_Button_Click;
            Cancel_Button.DialogResult = DialogResult.Cancel;
            Cancel_Button.Location = new Point(238, 64);
            Cancel_Button.Size = new Size(72, 23);
            Cancel_Button.Text = "Cancel";
            ClientSize = new Size(320, 96);
            Controls.Add(stName);
            Controls.Add(cbxValue);
            Controls.Add(OK_Button);
            Controls.Add(Cancel_Button);
            AcceptButton = OK_Button;
            CancelButton = Cancel_Button;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Parameter value";
            ResumeLayout(false);
            PerformLayout();
        }

        private void BrowseDataParamDialog_Load(object sender, EventArgs e)
        {
            stName.Text = m_strParamName;
            object oParameter = NewLateBinding.LateGet(m_oParameters, null, "Item", new object[] { m_strParamName }, null, null, null);
            cbxValue.Text = Conversions.ToString(NewLateBinding.LateGet(oParameter, null, "Value", new object[] { }, null, null, null));
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            m_strParamValue = cbxValue.Text;
        }
    }
}
