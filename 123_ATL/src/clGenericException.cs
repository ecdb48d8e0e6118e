/*
 * Reserves an opaque 56-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 56), NativeCppClass]
internal struct clGenericException
{
    private Int64 data;
}
