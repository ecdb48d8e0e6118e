/*
 * Wraps a native window handle as an IWin32Window, for example to pass the desktop window as an
 * owner.
 */
using System;
using System.Windows.Forms;

namespace ZalviRo.Core.Forms
{
    public class Win32Window : IWin32Window
    {
        private IntPtr _hwnd;

        public Win32Window(IntPtr handle)
        {
            _hwnd = handle;
        }

        /// <summary>
        /// Wraps the handle returned by GetDesktopWindow.
        /// </summary>
        public static Win32Window FromDesktopWindow()
        {
            return new Win32Window(NativeMethods.GetDesktopWindow());
        }
        public IntPtr Handle { get { return _hwnd; } }
    }
}
