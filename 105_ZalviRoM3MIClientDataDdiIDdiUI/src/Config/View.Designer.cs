namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config
{
    partial class View
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label label(string text, int top)
        {
            var label = new System.Windows.Forms.Label { Text = text, Left = 12, Top = top + 3, Width = 120 };
            this.Controls.Add(label);
            return label;
        }

        private void InitializeComponent()
        {
            this.textBoxHost = new System.Windows.Forms.TextBox();
            this.numericUpDownPort = new System.Windows.Forms.NumericUpDown();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.textBoxTransactionFilter = new System.Windows.Forms.TextBox();
            this.checkBoxDisableConnectionCache = new System.Windows.Forms.CheckBox();
            this.checkBoxEnableIndexingSupport = new System.Windows.Forms.CheckBox();
            this.checkBoxEnableSynonymsSupport = new System.Windows.Forms.CheckBox();
            this.IDOK = new System.Windows.Forms.Button();
            this.IDCANCEL = new System.Windows.Forms.Button();
            this.IDAPPLY = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
            this.SuspendLayout();

            label("Host", 12);
            this.textBoxHost.SetBounds(140, 12, 220, 20);
            this.textBoxHost.Name = "textBoxHost";
            this.textBoxHost.Validated += new System.EventHandler(this.textBoxHost_Validated);
            label("Port", 40);
            this.numericUpDownPort.SetBounds(140, 40, 80, 20);
            this.numericUpDownPort.Name = "numericUpDownPort";
            this.numericUpDownPort.Minimum = 0;
            this.numericUpDownPort.Maximum = 65535;
            this.numericUpDownPort.Validated += new System.EventHandler(this.numericUpDownPort_Validated);
            label("Key", 68);
            this.textBoxKey.SetBounds(140, 68, 220, 20);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Validated += new System.EventHandler(this.textBoxKey_Validated);
            label("Transaction filter", 96);
            this.textBoxTransactionFilter.SetBounds(140, 96, 220, 20);
            this.textBoxTransactionFilter.Name = "textBoxTransactionFilter";
            this.textBoxTransactionFilter.Validated += new System.EventHandler(this.textBoxTransactionFilter_Validated);
            this.checkBoxDisableConnectionCache.SetBounds(12, 128, 348, 20);
            this.checkBoxDisableConnectionCache.Name = "checkBoxDisableConnectionCache";
            this.checkBoxDisableConnectionCache.Text = "Disable connection cache";
            this.checkBoxDisableConnectionCache.CheckedChanged += new System.EventHandler(this.checkBoxDisableConnectionCache_CheckedChanged);
            this.checkBoxEnableIndexingSupport.SetBounds(12, 152, 348, 20);
            this.checkBoxEnableIndexingSupport.Name = "checkBoxEnableIndexingSupport";
            this.checkBoxEnableIndexingSupport.Text = "Enable indexing support";
            this.checkBoxEnableIndexingSupport.CheckedChanged += new System.EventHandler(this.checkBoxEnableIndexingSupport_CheckedChanged);
            this.checkBoxEnableSynonymsSupport.SetBounds(12, 176, 348, 20);
            this.checkBoxEnableSynonymsSupport.Name = "checkBoxEnableSynonymsSupport";
            this.checkBoxEnableSynonymsSupport.Text = "Enable synonyms support";
            this.checkBoxEnableSynonymsSupport.CheckedChanged += new System.EventHandler(this.checkBoxEnableSynonymsSupport_CheckedChanged);
            this.IDOK.SetBounds(120, 212, 75, 23);
            this.IDOK.Name = "IDOK";
            this.IDOK.Text = "OK";
            this.IDOK.Click += new System.EventHandler(this.IDOK_Click);
            this.IDCANCEL.SetBounds(202, 212, 75, 23);
            this.IDCANCEL.Name = "IDCANCEL";
            this.IDCANCEL.Text = "Cancel";
            this.IDCANCEL.CausesValidation = false;
            this.IDCANCEL.Click += new System.EventHandler(this.IDCANCEL_Click);
            this.IDAPPLY.SetBounds(284, 212, 75, 23);
            this.IDAPPLY.Name = "IDAPPLY";
            this.IDAPPLY.Text = "Apply";
            this.IDAPPLY.Click += new System.EventHandler(this.IDAPPLY_Click);

            this.AcceptButton = this.IDOK;
            this.CancelButton = this.IDCANCEL;
            this.ClientSize = new System.Drawing.Size(372, 247);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.textBoxHost, this.numericUpDownPort, this.textBoxKey, this.textBoxTransactionFilter,
                this.checkBoxDisableConnectionCache, this.checkBoxEnableIndexingSupport, this.checkBoxEnableSynonymsSupport,
                this.IDOK, this.IDCANCEL, this.IDAPPLY });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "View";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "M3 MI connection";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox textBoxHost;
        private System.Windows.Forms.NumericUpDown numericUpDownPort;
        private System.Windows.Forms.TextBox textBoxKey;
        private System.Windows.Forms.TextBox textBoxTransactionFilter;
        private System.Windows.Forms.CheckBox checkBoxDisableConnectionCache;
        private System.Windows.Forms.CheckBox checkBoxEnableIndexingSupport;
        private System.Windows.Forms.CheckBox checkBoxEnableSynonymsSupport;
        private System.Windows.Forms.Button IDOK;
        private System.Windows.Forms.Button IDCANCEL;
        private System.Windows.Forms.Button IDAPPLY;
    }
}
