/*
 * Static wrappers over NativeMethods Win32 calls for reading window text, bounds, visibility,
 * parent and owning process, and for focusing and raising windows. Overloads that take a long turn
 * it into an IntPtr and forward to the same native call.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using ZalviRo.Core.Strings;

namespace ZalviRo.Core.Forms
{
    public class Utilities
    {
        public static IntPtr GetActiveWindow()
        {
            return NativeMethods.GetActiveWindow();
        }

        public static string GetNativeWindowText(IntPtr hwnd)
        {
            // A 32000-character buffer caps the result, so a longer title comes back truncated.
            StringBuilder sb = new StringBuilder(32000);
            NativeMethods.GetWindowText(hwnd, sb, 32000);
            return sb.ToString();
        }


        
        //Pass in window handle.... from winforms, WPF, etc....
        public static string GetWindowText(IntPtr hwnd)
        {
            return GetNativeWindowText(hwnd);
        }

        public static string GetWindowText(long hwnd)
        {
            return GetNativeWindowText(new IntPtr(hwnd));
        }

        public static System.Drawing.Rectangle GetWindowRectangle(IntPtr hWnd)
        {
            NativeMethods.RECT lpRect;
            if (NativeMethods.GetWindowRect(hWnd, out lpRect))
            {
                // Turns RECT edges into a width and height. Left 100 and Right 400 give a width of
                // 300.
                return new System.Drawing.Rectangle(lpRect.Left, lpRect.Top, lpRect.Right - lpRect.Left, lpRect.Bottom - lpRect.Top);
            }
            
            int lastError = Marshal.GetLastWin32Error();
            // On failure, the Win32 last error is added to the exception message. SetLastError on
            // the import is what makes that value available.
            throw new Exception("GetWindowRect() failed (last error=" + lastError.ToString() + ")");
        }

        public static void AttemptToBringWindowToTop(IntPtr hwnd)
        {
            // A hidden window is shown first, because a hidden window cannot be brought to the
            // foreground.
            if (!NativeMethods.IsWindowVisible(hwnd))
            {
                NativeMethods.ShowWindow(hwnd, 5);
            }

            // Making the window topmost and then not topmost raises it above other windows without
            // leaving it pinned on top. The zero position and size go with the flag value 3.
            NativeMethods.SetWindowPos(hwnd, NativeMethods.HWND_TOPMOST, 0, 0, 0,
                0, 3);

            NativeMethods.SetWindowPos(hwnd, NativeMethods.HWND_NOTOPMOST, 0, 0, 0,
                0, 3);

            // Foreground activation follows the z-order change, and focus is then moved into the
            // window.
            NativeMethods.SetForegroundWindow(hwnd);

            NativeMethods.SetFocus(hwnd);

        }

        public static bool IsWindow(IntPtr hWnd)
        {
            return NativeMethods.IsWindow(hWnd);
        }

        public static bool IsWindow(long hWnd)
        {
            return NativeMethods.IsWindow(new IntPtr(hWnd));
        }
        public static void SetFocus(IntPtr hWnd)
        {
            NativeMethods.SetFocus(hWnd);
        }
        public static void SetFocus(long hWnd)
        {
            NativeMethods.SetFocus(new IntPtr(hWnd));
        }

        public static IntPtr GetParent(IntPtr hWnd)
        {
            return NativeMethods.GetParent(hWnd);
        }

        public static UInt32 GetWindowThreadProcessId(IntPtr hWnd, out UInt32 processId)
        {
            return NativeMethods.GetWindowThreadProcessId(hWnd, out processId);
        }

        public static UInt32 GetWindowProcessId(IntPtr hWnd )
        {
            UInt32 processId = 0;
            // The thread id returned by the native call is discarded. processId stays 0 if the
            // call does not fill it.
            GetWindowThreadProcessId(hWnd, out processId);
            return processId;
        }

        public static bool IsWindowVisible(IntPtr hWnd) {
            return NativeMethods.IsWindowVisible(hWnd);
        }

    }
}
