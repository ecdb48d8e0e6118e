/*
 * Reserves an opaque 64-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass]
internal struct EHExceptionRecord
{
    private Int64 data;
}
