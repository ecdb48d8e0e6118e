/*
 * Reserves an opaque 33-byte native C++ buffer marked UnsafeValueType; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 33), UnsafeValueType, NativeCppClass]
internal struct NativeBlock33
{
    private Int64 data;
}
