/*
 * Native interop helpers: a disposable wrapper that calls Marshal.Release on an interface pointer
 * when disposed, a conversion from a null-terminated char pointer to a string, and a one-argument
 * WipeString that passes false to its other overload.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.CSharp;
using System;

namespace ZalviRo.MfcInterop
{
    partial class Helper
    {
        /// <summary>
        /// Stores the address of an IntPtr slot, not the pointer itself; Release reads that slot
        /// only at Dispose, so the slot must stay valid and set until then.
        /// </summary>
        public class AutoReleaseIntPtr : IDisposable
        {
            private unsafe IntPtr* intPtr;

            public unsafe AutoReleaseIntPtr(IntPtr* intPtrParam)
            {
                intPtr = intPtrParam;
            }

            private unsafe void ReleasePointer()
            {
                int c = Marshal.Release(*intPtr);

                GC.KeepAlive(this);
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleasePointer();
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
                GC.KeepAlive(this);
            }
        }



        /// <summary>
        /// Copies characters up to the first null terminator; a null pointer gives an empty string.
        /// </summary>
        public static unsafe string SystemStringFromLPCTSTR(char* s)
        {
            string mss = new string(s);
            return mss;
        }

        public static void WipeString(string s)
        {
            WipeString(s, false);
        }
    }
}
