using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ZalviRo.Dropbox.UI
{
    /// <summary>
    /// Dropbox sign-in: opens the app's authorize page (no redirect, so Dropbox shows the code) in
    /// the system browser, asks the user to paste the code, and trades it for an access token at
    /// the token endpoint (appSettings DropboxApiUrl, default the Dropbox API host). Cancelling gives
    /// null.
    /// </summary>
    public class LoginForm : Form
    {
        private readonly TextBox _code = new TextBox { Location = new Point(12, 40), Width = 336 };

        public LoginForm()
        {
            Text = "Dropbox sign-in";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 105);
            var ok = new Button { Text = "OK", Location = new Point(192, 72), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Location = new Point(273, 72), DialogResult = DialogResult.Cancel };
            Controls.Add(new Label { Text = "Paste the code Dropbox shows after you allow the access:", Location = new Point(12, 12), Size = new Size(336, 20) });
            Controls.Add(_code);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Code => _code.Text.Trim();

        public static async Task<string> GetAccessToken(object state, IWin32Window owner, string clientId, string appSecret)
        {
            var apiUrl = ConfigurationManager.AppSettings["DropboxApiUrl"] ?? "https://api.dropboxapi.com/";
            var authorizeUrl = (ConfigurationManager.AppSettings["DropboxAuthorizeUrl"] ?? "https://www.dropbox.com/oauth2/authorize") +
                "?response_type=code&client_id=" + Uri.EscapeDataString(clientId);
            Process.Start(authorizeUrl);
            string code;
            using (var form = new LoginForm())
            {
                if (form.ShowDialog(owner) != DialogResult.OK || form.Code.Length == 0)
                    return null;
                code = form.Code;
            }
            using (var http = new HttpClient())
            {
                var response = await http.PostAsync(apiUrl + "oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "code", code },
                    { "grant_type", "authorization_code" },
                    { "client_id", clientId },
                    { "client_secret", appSecret },
                }));
                var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                if (!response.IsSuccessStatusCode)
                    throw new Exception("Dropbox sign-in failed: " + (json["error_description"] ?? json["error"]));
                return (string)json["access_token"];
            }
        }
    }
}
