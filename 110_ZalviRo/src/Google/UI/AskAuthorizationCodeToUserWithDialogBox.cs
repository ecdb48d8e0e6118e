using System.Security;
using System.Windows.Forms;
using ZalviRo.Core.Strings;
using ZalviRo.Google.BigQuery.InfraStructure;

namespace ZalviRo.Google.UI
{
    /// <summary>
    /// Asks the user, in a dialog box, for the authorization code that the sign-in page showed.
    /// Cancel gives null.
    /// </summary>
    public class AskAuthorizationCodeToUserWithDialogBox : IAskAuthorizationCodeToUser
    {
        public SecureString GetAuthorization()
        {
            using (var form = new Form { Text = "Google authorization", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, Width = 460, Height = 150, MinimizeBox = false, MaximizeBox = false })
            {
                var label = new Label { Text = "Paste the authorization code given by Google:", Left = 10, Top = 10, Width = 420 };
                var code = new TextBox { Left = 10, Top = 35, Width = 420 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 270, Top = 70 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 355, Top = 70 };
                form.Controls.AddRange(new Control[] { label, code, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK || string.IsNullOrWhiteSpace(code.Text))
                    return null;
                return code.Text.Trim().ToSecureString();
            }
        }
    }
}
