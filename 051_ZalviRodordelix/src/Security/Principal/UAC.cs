using System;
using System.Runtime.InteropServices;

namespace ZalviRo.dordelix.Security.Principal
{
    /// <summary>
    /// User Account Control helpers.
    /// </summary>
    public static class UAC
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct BIND_OPTS3
        {
            public int cbStruct;
            public int grfFlags;
            public int grfMode;
            public int dwTickCountDeadline;
            public int dwTrackFlags;
            public int dwClassContext;
            public int locale;
            public IntPtr pServerInfo;
            public IntPtr hwnd;
        }

        private const int CLSCTX_LOCAL_SERVER = 4;

        [DllImport("ole32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetObject(string pszName, [In] ref BIND_OPTS3 pBindOptions, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        /// <summary>
        /// Creates the COM object of the class elevated to administrator, through the elevation
        /// moniker (the user is asked to consent), and returns its interface iid.
        /// </summary>
        public static object LaunchElevatedCOMObject(Guid clsid, Guid iid, IntPtr hwnd = default(IntPtr))
        {
            BIND_OPTS3 bo = new BIND_OPTS3();
            bo.cbStruct = Marshal.SizeOf(typeof(BIND_OPTS3));
            bo.hwnd = hwnd;
            bo.dwClassContext = CLSCTX_LOCAL_SERVER;
            return CoGetObject("Elevation:Administrator!new:" + clsid.ToString("B"), ref bo, iid);
        }
    }
}
