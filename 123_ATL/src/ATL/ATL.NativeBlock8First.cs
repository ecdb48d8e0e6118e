/*
 * Reserves an opaque 8-byte native C++ layout in the ATL namespace, filled exactly by one Int64.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    internal struct NativeBlock8First
    {
        private Int64 data;
    }
}
