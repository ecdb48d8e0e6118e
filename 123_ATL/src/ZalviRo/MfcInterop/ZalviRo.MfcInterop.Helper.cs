/*
 * Bridges native strings and COM references into managed code. SystemStringFromLPCTSTR copies a
 * native character sequence into a new managed string, WipeString forwards to a two-argument
 * overload, and AutoReleaseIntPtr ties a Marshal.Release call on a stored interface pointer to
 * Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Security;

namespace ZalviRo.MfcInterop
{
    internal partial class Helper
    {
        /// <summary>
        /// The pointer must reference UTF-16 characters ending in a null character; the characters
        /// are copied, so the native buffer may be freed afterwards.
        /// </summary>
        public static unsafe string SystemStringFromLPCTSTR(char* s)
        {
            var managedString = new string(s);
            return managedString;
        }

        /// <summary>
        /// Passes false as the second argument of the two-argument overload.
        /// </summary>
        public static void WipeString(string s)
        {
            WipeString(s, false);
        }

        public Helper()
        {
        }

        /// <summary>
        /// Remembers where an IntPtr lives, not its value, so Dispose releases whatever that slot
        /// holds at dispose time; there is no finalizer, so skipping Dispose leaves the reference
        /// unreleased.
        /// </summary>
        public class AutoReleaseIntPtr : IDisposable
        {
            private unsafe IntPtr* intPtr;

            public unsafe AutoReleaseIntPtr(IntPtr* intPtrParam)
            {
            	intPtr = intPtrParam;
            }

            private unsafe void __no_seh_scalar_destructor()
            {
                var result = Marshal.Release(*intPtr);
                GC.KeepAlive(this);
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
            {
                if (A_0)
                {
                    // Only the explicit Dispose path releases; Dispose(false) does nothing.
                    this.__no_seh_scalar_destructor();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                GC.KeepAlive(this);
            }
        }
    }
}
