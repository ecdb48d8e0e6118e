/*
 * Reserves an opaque 72-byte native C++ layout in the ATL namespace; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass]
    internal struct CAtlComModule
    {
        private Int64 data;
    }
}
