// Stand-in for the WebView2 browser control (Microsoft.Web.WebView2.Core / .WinForms; it needs the
// Edge WebView2 runtime, which is Windows only): the members the sign-in window (005) calls. A plain
// control: Navigate fetches the page over HTTP, following redirects as a browser does, shows the
// address reached and the page's text, and raises NavigationCompleted. No scripts, no rendering.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        private CoreWebView2Environment(string userDataFolder) { UserDataFolder = userDataFolder; }

        public string UserDataFolder { get; private set; }

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null)
        {
            return Task.FromResult(new CoreWebView2Environment(userDataFolder));
        }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess, int httpStatusCode) { IsSuccess = isSuccess; HttpStatusCode = httpStatusCode; }
        public bool IsSuccess { get; private set; }
        public int HttpStatusCode { get; private set; }
    }

    public class CoreWebView2
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly WinForms.WebView2 _view;

        internal CoreWebView2(WinForms.WebView2 view) { _view = view; }

        public string Source { get; private set; }

        public async void Navigate(string uri)
        {
            Source = uri;
            bool ok;
            int status = 0;
            string text;
            try
            {
                using (var response = await Http.GetAsync(uri))
                {
                    Source = response.RequestMessage.RequestUri.ToString();
                    status = (int)response.StatusCode;
                    ok = response.IsSuccessStatusCode;
                    text = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                ok = false;
                text = ex.Message;
            }
            _view.Show(Source, text, new CoreWebView2NavigationCompletedEventArgs(ok, status));
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        private readonly TextBox _page = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };

        public WebView2()
        {
            Controls.Add(_page);
        }

        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null)
                CoreWebView2 = new CoreWebView2(this);
            return Task.CompletedTask;
        }

        internal void Show(string address, string text, CoreWebView2NavigationCompletedEventArgs e)
        {
            _page.Text = address + System.Environment.NewLine + System.Environment.NewLine + text;
            NavigationCompleted?.Invoke(this, e);
        }
    }
}
