/*
 * Reserves an opaque 16-byte native C++ layout in the RENVEREX namespace; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace RENVEREX
{
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
    internal struct CCStringAGetReleaseBuffer
    {
        private Int64 data;
    }
}
