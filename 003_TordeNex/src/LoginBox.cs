using System.Drawing;
using System.Windows.Forms;

namespace TordeNex
{
    /// <summary>
    /// Asks for the user and password that Form1 gives the project (SetLogin) to read the
    /// parameters of its queries. Cancel leaves the choice to the caller.
    /// </summary>
    public class LoginBox : Form
    {
        private readonly TextBox edUser = new TextBox { Location = new Point(90, 12), Size = new Size(200, 20) };
        private readonly TextBox edPass = new TextBox { Location = new Point(90, 40), Size = new Size(200, 20), UseSystemPasswordChar = true };

        public LoginBox()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(134, 72), Size = new Size(75, 23) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 72), Size = new Size(75, 23) };
            Controls.Add(new Label { Text = "User:", Location = new Point(10, 15), AutoSize = true });
            Controls.Add(new Label { Text = "Password:", Location = new Point(10, 43), AutoSize = true });
            Controls.AddRange(new Control[] { edUser, edPass, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(300, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Login";
        }

        public string User => edUser.Text;

        public string Pass => edPass.Text;
    }
}
