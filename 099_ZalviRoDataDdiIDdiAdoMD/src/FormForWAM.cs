using System;
using System.Windows.Forms;
using global::Microsoft.AnalysisServices.AdomdClient;
using ZalviRo.Core.Forms;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD
{
    /// <summary>
    /// Opens the connection from a window of the driver's own, so the sign-in prompts of the
    /// provider (Windows account manager) have a parent. The failure of Open is kept in Exception;
    /// the form closes itself and the invisible form over the host window once Open is done.
    /// </summary>
    public class FormForWAM : Form, IInvisibleFormClient
    {
        private readonly AdomdConnection conn;
        private Form invisibleForm;

        public Exception Exception { get; private set; }

        public FormForWAM(AdomdConnection conn)
        {
            this.conn = conn;
            Text = "Analysis Services";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(300, 60);
            Controls.Add(new Label { Text = "Connecting...", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
            Shown += (s, e) =>
            {
                try
                {
                    this.conn.Open();
                }
                catch (Exception ex)
                {
                    Exception = ex;
                }
                Close();
                if (invisibleForm != null)
                {
                    invisibleForm.Close();
                }
            };
        }

        public void SetInvisibleForm(Form form)
        {
            invisibleForm = form;
        }
    }
}
