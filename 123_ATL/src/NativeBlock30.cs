/*
 * Reserves an opaque 30-byte native C++ buffer marked UnsafeValueType; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 30), UnsafeValueType, NativeCppClass]
internal struct NativeBlock30
{
    private Int64 data;
}
