/*
 * Reserves an opaque 31-byte native C++ buffer marked UnsafeValueType; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 31), UnsafeValueType, NativeCppClass]
internal struct NativeBlock31
{
    private Int64 data;
}
