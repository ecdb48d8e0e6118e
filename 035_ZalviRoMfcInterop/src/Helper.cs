/*
 * Converts null-terminated native strings to managed strings, and wraps a pointer to a COM
 * interface pointer so that disposing the wrapper releases one reference on it.
 */
using System;
using System.Runtime.InteropServices;


namespace ZalviRo.MfcInterop
{
    class Helper
    {
        public static unsafe string SystemStringFromLPCTSTR(char* s)
        {
            // Copies characters up to the first null terminator.
            var managedString = new string(s);

            return managedString;
        }

        public class AutoReleaseIntPtr : IDisposable
        {
            unsafe IntPtr* intPtr;

            public unsafe AutoReleaseIntPtr(IntPtr* intPtrParam)
            {
                intPtr = intPtrParam;
            }

            unsafe void Release()
            {
                // Reads the slot only now, so it releases whatever pointer the slot holds at
                // dispose time, not at construction.
                Marshal.Release(*intPtr);
            }
            
            protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    this.Release();
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
