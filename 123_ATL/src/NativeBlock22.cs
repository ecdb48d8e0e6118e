/*
 * Reserves an opaque 22-byte native C++ buffer marked UnsafeValueType; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 22), NativeCppClass, UnsafeValueType]
internal struct NativeBlock22
{
    private Int64 data;
}
