using System;
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.Misc
{
    /// <summary>
    /// Asks the user for one value in a small modal dialog. The typed text stays in valeur.
    /// </summary>
    public class InputBox
    {
        public string valeur;

        /// <summary>
        /// Shows the dialog with the given prompt; returns the typed text, or null when cancelled.
        /// </summary>
        public object ShowDlg(string prompt)
        {
            using (var form = new Form() { Text = prompt, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, Width = 320, Height = 120, MinimizeBox = false, MaximizeBox = false })
            {
                var text = new TextBox() { Left = 10, Top = 10, Width = 285, Text = valeur ?? string.Empty };
                var ok = new Button() { Text = "OK", Left = 140, Top = 45, DialogResult = DialogResult.OK };
                var cancel = new Button() { Text = "Cancel", Left = 220, Top = 45, DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { text, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK)
                    return null;
                valeur = text.Text;
                return valeur;
            }
        }
    }
}
