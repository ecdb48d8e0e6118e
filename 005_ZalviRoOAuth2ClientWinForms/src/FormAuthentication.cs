/*
 * A window that hosts a WebView2 browser, loads AuthorizeUrl and reports its state to the creating
 * thread through two ManualResetEvents. Load prepares a WebView2 environment with a per-user data
 * folder, adds the control and navigates. Any failure there is stored in UiThreadException, the
 * error event is set and the form is closed. Shown and NavigationCompleted set the ready event.
 * Closing sets FormWasClosed and notifies the events callback. The event properties must be
 * assigned before the form is shown, because Load and Shown read them.
 */
using ZalviRo.Core.Forms;
using ZalviRo.OAuth2.Client.Common;
using global::Microsoft.Web.WebView2.Core;
using global::Microsoft.Web.WebView2.WinForms;
using System;
using System.IO;
using System.Windows.Forms;

namespace ZalviRo.OAuth2.Client.WinForms
{
    public partial class FormAuthentication : Form
    {
        private ICnDOAuthClientWinFormsEvents _events = null;
        private WebView2 _webView = null;

        /// <summary>
        /// Set by the creator before Show; signalled from Shown and again after each navigation.
        /// </summary>
        public System.Threading.ManualResetEvent FormAuthorizeReady { get; set; } = null;

        public System.Threading.ManualResetEvent UiThreadExceptionOccurred { get; set; } = null;

        public Exception UiThreadException { get; private set; } = null;

        /// <summary>
        /// Read by CloseAuthorizeWindow to avoid closing a form twice.
        /// </summary>
        public bool FormWasClosed { get; set; } = false;

        public string AuthorizeUrl { get; set; } = null;

        /// <summary>
        /// Takes no events callback; an InitializeComponent failure is stored in UiThreadException
        /// instead of being thrown.
        /// </summary>
        public FormAuthentication()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                UiThreadException = ex;

                if (UiThreadExceptionOccurred != null)
                    UiThreadExceptionOccurred.Set();
            }
        }

        /// <summary>
        /// Exceptions from InitializeComponent propagate to the caller, which reports them through
        /// its own catch.
        /// </summary>
        public FormAuthentication(ICnDOAuthClientWinFormsEvents events)
        {
            InitializeComponent();

            this._events = events;
        }

        /// <summary>
        /// The handler returns at the first await, so Shown can fire before the browser is ready;
        /// later exceptions are caught by the try below.
        /// </summary>
        private async void FormAuthorize_Load(object sender, EventArgs e)
        {
            try
            {
                // Get or create directory for profile data
                string userDataFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "ZalviRo.OAuth2.Client.WinForms");

                if (!Directory.Exists(userDataFolder))
                    Directory.CreateDirectory(userDataFolder);

                // A null browser folder makes WebView2 use the installed runtime; the user data
                // folder holds the browser profile.
                var webView2Env = await CoreWebView2Environment.CreateAsync(null, userDataFolder);

                _webView = new WebView2() { Dock = DockStyle.Fill };
                Controls.Add(_webView);

                // CoreWebView2 is null until this completes, so Navigate must come after it.
                await _webView.EnsureCoreWebView2Async(webView2Env);
                // Subscribing before Navigate ensures the first completion is not missed.
                _webView.NavigationCompleted += _webView_NavigationCompleted;
                _webView.CoreWebView2.Navigate(AuthorizeUrl);
            }
            catch (Exception ex)
            {
                UiThreadException = ex;

                if (UiThreadExceptionOccurred != null)
                    UiThreadExceptionOccurred.Set();

                // Closing ends Application.Run on this thread.
                Close();
            }
        }

        /// <summary>
        /// Fires for failed navigations too, because e.IsSuccess is not checked.
        /// </summary>
        private void _webView_NavigationCompleted(object sender, global::Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            if (FormAuthorizeReady != null)
                FormAuthorizeReady.Set();
        }

        private void FormAuthentication_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Set before notifying, so the flag is already true when the callback runs.
            FormWasClosed = true;

            if (_events != null)
                _events.OnAuthorizationWindowClosed();
        }

        /// <summary>
        /// Any exception here is swallowed, and the remaining steps are skipped.
        /// </summary>
        private void FormAuthentication_Shown(object sender, EventArgs e)
        {
            try
            {
                FormAuthorizeReady.Set();

                CenterToParent();

                Utilities.AttemptToBringWindowToTop(this.Handle);
            }
            catch (Exception) { }
        }

        private void FormAuthentication_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }
    }
}
