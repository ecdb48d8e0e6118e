/*
 * Static interop helpers: copying a null-terminated character pointer into a managed string, and a
 * disposable wrapper that calls Marshal.Release on a stored interface pointer when disposed.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace ZalviRo.MfcInterop
{
   partial class Helper
   {
      /// <summary>
      /// Copies characters up to the first null terminator.
      /// </summary>
      public static unsafe string SystemStringFromLPCTSTR(char* s)
      {
         string sRet = new string(s);
         return sRet;
      }

      public static void WipeString(string s)
      {
         WipeString(s, false);
      }
      public unsafe class AutoReleaseIntPtr : System.IDisposable
      {
         /// <summary>
         /// Points at the IntPtr slot, which is read only at release time.
         /// </summary>
         private unsafe IntPtr* intPtr;

         public AutoReleaseIntPtr(IntPtr* intPtrParam)
         {
            intPtr = intPtrParam;
         }

         private unsafe void ReleaseUnmanagedResources()
         {
            // Marshal.Release returns the remaining reference count.
            int iSuccess = Marshal.Release(*(this.intPtr));
         }

         protected virtual void Dispose(bool disposing)
         {
            if (disposing)
            {
               ReleaseUnmanagedResources();
            }
            else
            {
               GC.SuppressFinalize(this);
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
