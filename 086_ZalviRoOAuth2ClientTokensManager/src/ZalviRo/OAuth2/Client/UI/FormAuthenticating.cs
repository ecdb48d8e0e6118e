using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ZalviRo.OAuth2.Client.UI
{
    /// <summary>
    /// Small window shown while the user signs in with the system browser. Closing it sets
    /// ClosedEvent, which TokenManager takes as the user cancelling, unless the authorization
    /// response has already arrived (GotOAuth2AuthorizationResponse).
    /// </summary>
    public class FormAuthenticating : Form
    {
        public ManualResetEvent ClosedEvent { get; } = new ManualResetEvent(false);
        public bool GotOAuth2AuthorizationResponse { get; set; }

        public FormAuthenticating()
        {
            Text = "Authenticating";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ClientSize = new Size(360, 90);
            var label = new Label
            {
                Text = "Please sign in with your browser.\r\nClose this window to cancel.",
                Location = new Point(12, 12),
                Size = new Size(336, 36),
            };
            var cancel = new Button { Text = "Cancel", Location = new Point(273, 55), DialogResult = DialogResult.Cancel };
            cancel.Click += (sender, e) => Close();
            Controls.Add(label);
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            ClosedEvent.Set();
        }
    }
}
