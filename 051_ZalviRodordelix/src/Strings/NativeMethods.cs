/*
 * P/Invoke declaration of SysStringLen from oleaut32, which returns the character length of a BSTR
 * from its pointer.
 */
using System;
using System.Runtime.InteropServices;


namespace ZalviRo.dordelix.Strings
{
    public static class NativeMethods
    {
        [DllImport("oleaut32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "SysStringLen", ExactSpelling = true)]
        public static extern uint SysStringLen(IntPtr pbstr);

    }
}
