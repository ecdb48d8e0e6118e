// Stand-in for Ookii.Dialogs' CredentialDialog (not served; the real one wraps Windows CredUI and the
// Windows credential manager): a Windows Forms dialog asking a user name and password, with the
// called members only. Credentials confirmed with "save" checked are kept per target in a file of
// the user's application-data folder (ZalviRo/credentials.dat), protected with DPAPI (current
// user); RetrieveCredential reads them back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Ookii.Dialogs
{
    public class CredentialDialog
    {
        private bool _save;

        public string WindowTitle { get; set; }
        public string MainInstruction { get; set; }
        public string Content { get; set; }
        public string Target { get; set; }
        public string ForcedUserName { get; set; }
        public bool ShowSaveCheckBox { get; set; }
        public bool ShowUIForSavedCredentials { get; set; }
        /// <summary>Windows' newer credential dialog; the same dialog here.</summary>
        public bool AllowLatestSystemDialog { get; set; }
        private System.Security.SecureString _password;

        public string UserName { get; private set; }

        /// <summary>A new string on each read (kept as a SecureString, as the library does), so wiping one read leaves the others.</summary>
        public string Password
        {
            get
            {
                if (_password == null) return null;
                var bstr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(_password);
                try { return System.Runtime.InteropServices.Marshal.PtrToStringBSTR(bstr); }
                finally { System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bstr); }
            }
            private set { _password = value == null ? null : new NetworkCredential(string.Empty, value).SecurePassword; }
        }

        /// <summary>
        /// Shows the dialog, prefilled from the saved credential of Target; with a saved one and
        /// ShowUIForSavedCredentials false, gives it without asking.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner = null)
        {
            var saved = Target == null ? null : RetrieveCredential(Target);
            if (saved != null && !ShowUIForSavedCredentials && (ForcedUserName == null || ForcedUserName == saved.UserName))
            {
                UserName = saved.UserName;
                Password = saved.Password;
                return DialogResult.OK;
            }
            using (var form = new Form { Text = WindowTitle ?? "Credentials", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(380, 190), MinimizeBox = false, MaximizeBox = false })
            {
                var instruction = new Label { Text = MainInstruction, Left = 10, Top = 10, Width = 360, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
                var content = new Label { Text = Content, Left = 10, Top = 32, Width = 360 };
                var user = new TextBox { Left = 100, Top = 60, Width = 270, Text = ForcedUserName ?? saved?.UserName ?? string.Empty, ReadOnly = ForcedUserName != null };
                var password = new TextBox { Left = 100, Top = 90, Width = 270, UseSystemPasswordChar = true, Text = saved != null && (ForcedUserName == null || ForcedUserName == saved.UserName) ? saved.Password : string.Empty };
                var save = new CheckBox { Text = "Remember my credentials", Left = 100, Top = 118, Width = 270, Visible = ShowSaveCheckBox, Checked = saved != null };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 210, Top = 152 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 295, Top = 152 };
                form.Controls.AddRange(new Control[] { instruction, content, new Label { Text = "User name:", Left = 10, Top = 63, Width = 85 }, user,
                    new Label { Text = "Password:", Left = 10, Top = 93, Width = 85 }, password, save, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                var result = form.ShowDialog(owner);
                if (result == DialogResult.OK)
                {
                    UserName = user.Text;
                    Password = password.Text;
                    _save = ShowSaveCheckBox && save.Checked;
                }
                return result;
            }
        }

        /// <summary>After the caller checked them: saves the credentials when asked to, or forgets the saved ones when they were not valid.</summary>
        public void ConfirmCredentials(bool confirm)
        {
            if (Target == null) return;
            var store = Load();
            if (confirm && _save)
                store[Target] = new[] { UserName, Password };
            else if (!confirm)
                store.Remove(Target);
            else
                return;
            Save(store);
        }

        /// <summary>The saved credential of the target, or null.</summary>
        public static NetworkCredential RetrieveCredential(string target)
        {
            string[] saved;
            return Load().TryGetValue(target, out saved) ? new NetworkCredential(saved[0], saved[1]) : null;
        }

        private static string StorePath =>
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ZalviRo", "credentials.dat");

        private static Dictionary<string, string[]> Load()
        {
            if (!File.Exists(StorePath)) return new Dictionary<string, string[]>();
            var json = Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(StorePath), null, DataProtectionScope.CurrentUser));
            return JsonConvert.DeserializeObject<Dictionary<string, string[]>>(json);
        }

        private static void Save(Dictionary<string, string[]> store)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllBytes(StorePath, ProtectedData.Protect(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(store)), null, DataProtectionScope.CurrentUser));
        }
    }
}
