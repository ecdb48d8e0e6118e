/*
 * Reserves an opaque 32-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass]
internal struct _com_error
{
    private Int64 data;
}
