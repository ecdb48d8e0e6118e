/*
 * Shows an OAuth2 authorization page in a FormAuthentication window that runs on its own STA
 * thread with its own message loop, and is exposed to COM. ShowAuthorizeWindow starts that thread
 * and blocks the caller until the form sets one of two ManualResetEvents: ready, or error. The
 * form instance is kept in _formAuthorize, which is shared by the UI thread and
 * CloseAuthorizeWindow. CloseAuthorizeWindow marshals Close and Dispose onto the UI thread, and
 * does nothing if there is no form or the form is already closed.
 */
using ZalviRo.Core.Forms;
using ZalviRo.OAuth2.Client.Common;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ZalviRo.OAuth2.Client.WinForms
{
    [ComVisible(true)]
    [Guid("91AD6267-CECC-42D2-810F-AB564AEB48A3")]
    public class CnDOAuthClientWinForms : ICnDOAuthClientWinForms
    {
        /// <summary>
        /// Written on the UI thread and read by the calling thread; it is null until the form is
        /// constructed and again after CloseAuthorizeWindow.
        /// </summary>
        private FormAuthentication _formAuthorize = null;

        public void ShowAuthorizeWindow(string authorizeUrl, ICnDOAuthClientWinFormsEvents events, IntPtr hwnd)
        {
            // Captured by the thread lambda, so an exception thrown on the UI thread can be
            // rethrown on the caller's thread.
            Exception uiThreadException = null;

            using (ManualResetEvent formAuthorizeReady = new ManualResetEvent(false))
            {
                using (ManualResetEvent uiThreadExceptionOccurred = new ManualResetEvent(false))
                {
                    var uiThread = new Thread(() =>
                    {
                        try
                        {
                            if (System.Threading.Thread.CurrentThread.GetApartmentState() != ApartmentState.STA) // already STA: set before Start (Mono refuses it on a started thread)
                                System.Threading.Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
                            System.Windows.Forms.Application.EnableVisualStyles();

                            // The form receives both events and sets them itself: ready from Shown
                            // or NavigationCompleted, and error when Load fails.
                            _formAuthorize = new FormAuthentication(events)
                            {
                                FormAuthorizeReady = formAuthorizeReady,
                                UiThreadExceptionOccurred = uiThreadExceptionOccurred,
                                AuthorizeUrl = authorizeUrl
                            };

                            var owner = new Win32Window(hwnd);
                            _formAuthorize.Show(owner);

                            // Blocks this thread until the form closes, so the thread lives
                            // exactly as long as the window.
                            System.Windows.Forms.Application.Run(_formAuthorize);
                        }
                        catch (Exception ex)
                        {
                            uiThreadException = ex;
                            // Setting this releases the caller's WaitAny with index 1.
                            uiThreadExceptionOccurred.Set();
                        }
                    });

                    // Run on STA (Single Threaded Apartment) https://msdn.microsoft.com/en-us/library/system.stathreadattribute(v=vs.110).aspx
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();

                    // There is no timeout, so this waits until the form reports ready (index 0) or
                    // an error (index 1).
                    var threadRes = ManualResetEvent.WaitAny(
                        new WaitHandle[] { formAuthorizeReady, uiThreadExceptionOccurred });

                    if (1 == threadRes) // exception
                    {
                        // If the form set the error event from its Load handler, the lambda's
                        // catch never ran, so the exception is taken from the form.
                        if (uiThreadException == null && _formAuthorize != null)
                            uiThreadException = _formAuthorize.UiThreadException;

                        throw uiThreadException;
                    }
                }
            }
        }

        /// <summary>
        /// Can be called from any thread after ShowAuthorizeWindow has returned.
        /// </summary>
        public void CloseAuthorizeWindow()
        {
            if (_formAuthorize != null && !_formAuthorize.FormWasClosed)
            {
                // The form was created on the UI thread, so Close and Dispose are routed through
                // InvokeIfRequired to reach that thread.
                _formAuthorize.InvokeIfRequired(() =>
                {
                    _formAuthorize.Close();
                    _formAuthorize.Dispose();
                });
            }

            // Cleared even when the form had already closed, so a second call does nothing.
            _formAuthorize = null;
        }
    }
}
