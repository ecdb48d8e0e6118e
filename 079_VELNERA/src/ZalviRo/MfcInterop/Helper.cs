using System;
using System.Runtime.InteropServices;

namespace ZalviRo.MfcInterop
{
    partial class Helper
    {
        /// <summary>
        /// This releases one COM reference held in the pointed-to slot. The slot must stay valid
        /// until disposal, and there is no finalizer, so only Dispose releases it.
        /// </summary>
        public class AutoReleaseIntPtr : IDisposable
        {
            unsafe IntPtr* intPtr;
            bool disposed = false;

            public unsafe AutoReleaseIntPtr(IntPtr* intPtrParam)
            {
                intPtr = intPtrParam;
            } // public AutoReleaseIntPtr(...

            unsafe private void ReleaseIntPtr()
            {
                // The returned reference count is ignored, and the slot keeps its value.
                int iUseless = Marshal.Release(*intPtr);

                System.GC.KeepAlive(this); // as I saw in an imterop presentation 

            } // private void ReleaseIntPtr()

            protected virtual void Dispose(bool Disposing)
            {
                // The flag ensures repeated Dispose calls release only once.
                if (Disposing && !disposed)
                {
                    ReleaseIntPtr();
                    disposed = true;
                } // if (Disposing)
            } // protected virtual void Dispose(bool Disposing)

            public void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
                System.GC.KeepAlive(this); // as I saw in an imterop presentation 
            } // public void Dispose()
        }

        /// <summary>
        /// s must point to a null-terminated UTF-16 string. The characters up to the terminator are
        /// copied.
        /// </summary>
        public static unsafe string SystemStringFromLPCTSTR(char* s)
        {
            System.String rszRet = new string(s);
            return rszRet;
        } // public static unsafe string SystemStringFromLPCTSTR(char* s)


        public static void WipeString(string s)
        { // public static void WipeString(string s)
            WipeString(s, false);
        }

        public static bool IsAggregateException(System.Exception u)
        {
            // Types derived from AggregateException also match.
            bool rbRet = (u is System.AggregateException);
            return rbRet;
        }
    }
}
