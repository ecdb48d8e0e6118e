namespace ZalviRo.OAuth2.Client.WinForms
{
    partial class FormAuthentication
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAuthentication));
            this.SuspendLayout();
            // 
            // FormAuthentication
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(642, 594);
            this.MinimizeBox = false;
            this.Name = "FormAuthentication";
            this.Text = "OAuth2 Authentication";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAuthentication_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormAuthentication_FormClosed);
            this.Load += new System.EventHandler(this.FormAuthorize_Load);
            this.Shown += new System.EventHandler(this.FormAuthentication_Shown);
            this.ResumeLayout(false);
        }
    }
}
