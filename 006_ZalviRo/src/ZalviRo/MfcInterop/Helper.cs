using System;
using System.Runtime.InteropServices;

namespace ZalviRo.MfcInterop
{
    /// <summary>
    /// Some helper methods are needed during the Migration of the C++ Wrapper from
    /// MFC to pure C++/CLI. Here they are.
    /// </summary>
    /// <remarks>
    /// This class is internal class only
    /// </remarks>
    partial class Helper
    {
        /// <summary>
        /// Holds a pointer to a COM interface pointer and releases that interface once when
        /// disposed.
        /// </summary>
        public class AutoReleaseIntPtr : IDisposable
        {
            unsafe IntPtr* intPtr = null;
            bool disposed = false;
            public unsafe AutoReleaseIntPtr(IntPtr* intPtrParam)
            {
                intPtr = intPtrParam;
            }
            unsafe void DisposeManagedStuff()
            {
                // Decrements the COM reference count of the pointed-to interface; the returned
                // count is not used.
                Int32 i = Marshal.Release(*intPtr);
            }
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {

                // Only the explicit Dispose path releases; without a finalizer nothing is released
                // if Dispose is never called.
                if (disposing && !disposed)
                {
                    //free all managed stuff
                    DisposeManagedStuff();
                    disposed = true;
                }
                else
                {
                }

            }
            public void Dispose()
            {
                // Ordinary code:
                Dispose(true);
                // No finalizer is declared here, so this only matters for derived types that add
                // one.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Copies characters up to the first null terminator into a new managed string; the pointer
        /// must be null-terminated.
        /// </summary>
        public static unsafe string SystemStringFromLPCTSTR(char* s)
        {
            string retStr = new string(s);
            return retStr;
        }


        /// <summary>
        /// Wipe a string content from memory.
        /// </summary>
        /// <param name="s">Content of string to be wiped from memory afterwards
        /// </param>
        public static void WipeString(string s)
        {
            // Forwards with false as the second argument to the two-argument overload.
            WipeString(s, false);
        }
    }
}
