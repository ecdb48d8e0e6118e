/*
 * Defines flags that choose how interned strings are handled when wiping, and a P/Invoke to
 * SysStringLen for reading a BSTR's length.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.Core.Strings
{
    [Flags]
    public enum WipeBehavior
    {
        Zero = 0,

        /// <summary>
        /// IgnoreInterned equals Zero. HasFlag(IgnoreInterned) is therefore true for every value,
        /// so compare with == instead.
        /// </summary>
        IgnoreInterned = WipeBehavior.Zero,

        ThrowIfInterned = 1 << 0,

        AllowInterned = 1 << 1,
    }


    public static class NativeMethods
    {
        /// <summary>
        /// SysStringLen reads the BSTR's length prefix and returns the number of characters, not
        /// counting the terminator.
        /// </summary>
        [DllImport("oleaut32.dll", SetLastError = true, CharSet = CharSet.Unicode,
                    EntryPoint = "SysStringLen",
                    ExactSpelling = true,
                    CallingConvention = CallingConvention.StdCall)]
        public static extern uint SysStringLen(IntPtr pbstr);
    }
}
