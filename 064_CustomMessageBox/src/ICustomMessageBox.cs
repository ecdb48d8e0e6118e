/*
 * Exposes two message-box calls to COM clients through a dual interface with a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace CustomMessageBox
{
    [ComVisible(true)]
    [Guid("BFF90702-B069-4EF2-8AC7-B685150F125F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICustomMessageBox
    {
        int DoMessageBox(long hwnd, string text, string caption, int type);

        /// <summary>
        /// An object handle marshals as a VARIANT for late-bound callers.
        /// </summary>
        int DoMessageBoxVBS(object hwnd, string text, string caption, int type);
    }
}
