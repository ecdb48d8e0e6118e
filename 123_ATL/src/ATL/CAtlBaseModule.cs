/*
 * Reserves an opaque 96-byte native C++ layout in the ATL namespace; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 96), NativeCppClass]
    internal struct CAtlBaseModule
    {
        private Int64 data;
    }
}
