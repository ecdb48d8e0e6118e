/*
 * Reserves an opaque 64-byte native C++ layout in the ATL namespace; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass]
    internal struct _ATL_OBJMAP_ENTRY110
    {
        private Int64 data;
    }
}
