using System;
using System.Runtime.InteropServices;

namespace ZalviRo.dordelix.Strings
{
    // ReSharper disable once InconsistentNaming
    public static class NativeMethods
    {
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ms221572%28v=vs.85%29.aspx
        [DllImport("OleAut32.dll", CharSet = CharSet.Unicode, ExactSpelling=true, SetLastError =true)]
        public static extern uint SysStringLen(IntPtr pbstr);

    }
}
