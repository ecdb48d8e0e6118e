using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZalviRo.Core.Forms.Web;

namespace ZalviRo.Core.Forms
{
    /// <summary>
    /// Extension helpers for controls and forms: cross-thread invocation, walking the control tree,
    /// centering over native windows, tab order and loading HTML into a browser.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Runs the action on the control's UI thread. Invoke blocks until it finishes, so the
        /// caller sees the same ordering as a direct call.
        /// </summary>
        public static void InvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
                return;
            }
            action();
        }
        /// <summary>
        /// Gets all controls contained by the control
        /// </summary>
        /// <param name="ctrl">The control to get children of</param>
        /// <returns>Returns all control descended from passed in control.</returns>
        public static IEnumerable<Control> GetControls(this Control ctrl)
        {
            // Depth-first, pre-order: each child is yielded before its own descendants. The walk
            // is lazy, so changing the tree while enumerating affects the result.
            foreach (Control child in ctrl.Controls)
            {
                yield return child;
                foreach (Control grandChild in GetControls(child))
                    yield return grandChild;
            }
        }
        
        /// <summary>
        /// The control argument is unused; this always returns the desktop window.
        /// </summary>
        public static IWin32Window GetDesktopWindow(this Control ctrl)
        {
            return GetDesktopIWin32Window();
        }
        /// <summary>
        /// Causes the underlying control to attempt
        /// to make the window and control the foreground
        /// and do so in a way that it will succeed.
        /// </summary>
        /// <param name="ctrl"></param>
        public static void AttemptToBringWindowToTop(this Control ctrl)
        {
            Utilities.AttemptToBringWindowToTop(ctrl.Handle);
        }

        /// <summary>
        /// Returns the bounding rectangle on the monitor on which the specified form is "mostly" on. Can be useful in a multi-monitor set-up, to get the size of the monitor and then correctly center a dialog box to the current
        /// monitor.
        /// </summary>
        /// <param name="form"></param>
        /// <returns>The Bounds of the monitor where the form is</returns>
        public static System.Drawing.Rectangle GetCurrentMonitorResolution(this Form form)
        {
            return Screen.FromControl(form).Bounds;
        }

        public static IWin32Window GetDesktopWindow(this Form F)
        {
            return GetDesktopIWin32Window();
        }

        public static IWin32Window GetDesktopIWin32Window()
        {
            var dismissal = NativeMethods.GetDesktopWindow();
            return new WindowWrapper(NativeMethods.GetDesktopWindow());
        }
        /// <summary>
        /// A zero handle leaves the form untouched, including its StartPosition. Example: target at
        /// Left 100, width 800 and a form 400 wide gives Left = 100 + (800 - 400) / 2 = 300.
        /// </summary>
        public static void CenterToNativeWindow(this Form form, IntPtr nativeHwnd)
        {
            if (nativeHwnd != IntPtr.Zero)
            {
                // Manual start position keeps Show from overriding the Left and Top set below.
                form.StartPosition = FormStartPosition.Manual;
                NativeMethods.RECT r;

                NativeMethods.GetWindowRect(nativeHwnd, out r);
                form.Left = r.Left + ((r.Right - r.Left) - form.Width)/2;
                form.Top = r.Top + ((r.Bottom - r.Top) - form.Height)/2;
            }
        }

        public static void CenterToParentNativeWindow(this Form form, IntPtr hwnd)
        {
            CenterToNativeWindow(form, hwnd);
        }

        public static void CenterToParent(this Form form, Form formParent)
        {
            CenterToNativeWindow(form, formParent.Handle);
        }

        /// <summary>
        /// Tab indexes follow array order starting at offset, so controls {a, b, c} with offset 5
        /// get 5, 6 and 7. The form argument is unused.
        /// </summary>
        public static void ReorderControls(this Form form, Control[] controls, int offset)
        {
            for (var i = 0; i < controls.Length; i++)
            {
                controls[i].TabIndex = offset + i;
            }
        }

        public static void ReorderControls(this Form form, Control[] controls)
        {
            ReorderControls(form, controls, 0);
        }

        public static void SetHTML(this WebBrowser browser, string htmlContent)
        {
            // Navigation is enabled only for the duration of this call; the caller's setting is
            // restored at the end.
            var isNavigationAllowed = browser.AllowNavigation;
            browser.AllowNavigation = true;
            // Navigation sounds are disabled process-wide while the blank page and the new content
            // load, and are re-enabled afterwards.
            NativeMethods.CoInternetSetFeatureEnabled(NativeMethods.InternetFeaturelist.DISABLE_NAVIGATION_SOUNDS, NativeMethods.SetFeatureOnProcess.SET_FEATURE_ON_PROCESS, true);

            // Loads a blank page first so that Document exists before the new content is written.
            browser.Navigate("about:blank");
            if (browser.Document != null)
            {
                browser.Document.Write(string.Empty);
            }

            browser.DocumentText = htmlContent;
            NativeMethods.CoInternetSetFeatureEnabled(NativeMethods.InternetFeaturelist.DISABLE_NAVIGATION_SOUNDS, NativeMethods.SetFeatureOnProcess.SET_FEATURE_ON_PROCESS, false);
            browser.AllowNavigation = isNavigationAllowed;
        }
    }
}
