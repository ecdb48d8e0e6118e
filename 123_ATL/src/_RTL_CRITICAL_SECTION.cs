/*
 * Reserves an opaque 40-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
    private Int64 data;
}
