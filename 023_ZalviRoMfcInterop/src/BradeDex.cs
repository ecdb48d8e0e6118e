/*
 * Turns a null-terminated UTF-16 pointer into a managed string, and releases a COM interface
 * pointer held in a caller-owned slot when disposed. The ATL struct mirrors a 4-byte native C++
 * object whose copy and destroy calls forward to Module1.
 */
using System;
using System.Runtime.InteropServices;
namespace ZalviRo.MfcInterop
{
    internal class Helper
    {
        public static unsafe string SystemStringFromLPCTSTR(char* s)
        {
            // Copies characters up to the first null; a null pointer yields an empty string.
            string result = new string(s);
            return result;
        }
        public class AutoReleaseIntPtr : IDisposable
        {
        /// <summary>
        /// Address of the slot; it is read only at release, so whatever pointer the slot holds then
        /// gets released.
        /// </summary>
        private unsafe IntPtr * intPtr;
        public unsafe AutoReleaseIntPtr(IntPtr * intPtrParam)
        {
            intPtr = intPtrParam;
        }
        private unsafe void ReleasePointer()
        {
            int @int = Marshal.Release(*intPtr);
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool @dispose)
        {
            // With false, nothing is released.
            if (dispose)
            {
                ReleasePointer();
                return;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    }
}
namespace ATL
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using Microsoft.VisualC;
    [
            StructLayout(LayoutKind.Sequential, Size=4)
    ]
    [
        Microsoft.VisualC.MiscellaneousBits(64),
        DebugInfoInPDB,
        System.Runtime.CompilerServices.NativeCppClass
    ]
    internal unsafe struct CppStruct
    {
        [SpecialName]
        public static void CopyFrom(CppStruct* destination, CppStruct* source)
        {
            Module1.ame(destination, source);
        }
        [SpecialName]
        public static void Destroy(CppStruct* instance)
        {
            Module1.aim(instance);
        }
    }
}
