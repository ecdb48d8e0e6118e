/*
 * Reserves an opaque 16-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
    private Int64 data;
}
