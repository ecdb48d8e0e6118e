/*
 * Exposes the C runtime memcmp, which returns zero when the first count bytes of both arrays
 * match.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.Core.Bytes
{
    public static class NativeMethods
    {
        [DllImport("msvcrt.dll", EntryPoint = "memcmp", CallingConvention = CallingConvention.Cdecl)]
        public static extern int memcmp(byte[] b1, byte[] b2, long count);
    }
}
