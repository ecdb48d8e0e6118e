using System;
using System.Security;
using System.Windows.Forms;
using ZalviRo.Core.Strings;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.InfraStructure;

namespace ZalviRo.Google.UI
{
    /// <summary>
    /// Shows the sign-in page in an embedded browser window instead of the default web browser.
    /// Google's out-of-band page puts "Success code=..." in its title: the code is taken from
    /// there and the window closes. When the window is closed without it, the user is asked for
    /// the code. Refresh tokens are kept in memory, as AuthorizationHelper does.
    /// </summary>
    public class AuthorizationCodeProviderWithIE : AuthorizationHelper
    {
        public AuthorizationCodeProviderWithIE() : base(null) { }

        public override SecureString GetAuthorization(Uri url, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser)
        {
            if (DisableGetAuthorizationImplementation)
                throw new Exception("A User Authorization was required, but IAuthorizationCodeProvider.GetAuthorization() is disabled");

            string code = null;
            using (var form = new Form { Text = "Google sign-in", Width = 800, Height = 640, StartPosition = FormStartPosition.CenterScreen })
            using (var browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true })
            {
                browser.DocumentTitleChanged += (s, e) =>
                {
                    const string success = "Success code=";
                    string title = browser.DocumentTitle ?? string.Empty;
                    if (title.StartsWith(success))
                    {
                        code = title.Substring(success.Length);
                        form.Close();
                    }
                };
                form.Controls.Add(browser);
                browser.Navigate(url);
                form.ShowDialog();
            }
            if (code != null)
                return code.ToSecureString();
            return iAskAuthorizationCodeToUser == null ? null : iAskAuthorizationCodeToUser.GetAuthorization();
        }
    }
}
