/*
 * Imports SysStringLen from oleaut32, which returns the character length of a BSTR given its
 * pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Microsoft.Win32.SafeHandles;

namespace ZalviRo.Core.Strings
{
    public static class NativeMethods
    {
        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, SetLastError = true, 
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true) ]
        public static extern uint SysStringLen(IntPtr pbstr);
    }
}
