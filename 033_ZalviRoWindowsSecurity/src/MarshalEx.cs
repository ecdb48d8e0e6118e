using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Windows.Security
{
    /// <summary>
    /// Native memory helpers for the SID buffers: LocalFree for buffers the system allocated and
    /// for those allocated here with Marshal.AllocHGlobal; the COM task allocator for others.
    /// </summary>
    internal static class MarshalEx
    {
        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr NativeLocalFree(IntPtr hMem);

        public static void LocalFree(IntPtr hMem)
        {
            NativeLocalFree(hMem);
        }

        public static IntPtr AllocCoTaskMem(int cb)
        {
            return Marshal.AllocCoTaskMem(cb);
        }

        public static void FreeCoTaskMem(ref IntPtr ptr)
        {
            if (IntPtr.Zero != ptr)
            {
                Marshal.FreeCoTaskMem(ptr);
                ptr = IntPtr.Zero;
            }
        }
    }

    public class SecurityIdentifierInvalidException : Exception
    {
        public SecurityIdentifierInvalidException() : base("The SID is not valid.") { }
    }
}
