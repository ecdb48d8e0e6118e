/*
 * Holds a raw window handle so it can be used as an IWin32Window.
 */
using System;
using System.Windows.Forms;

namespace ZalviRo.Core.Forms
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }
        public IntPtr Handle { get { return _hwnd; } }
    }
}
