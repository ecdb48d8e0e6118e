/*
 * Reserves an opaque 35-byte native C++ buffer marked UnsafeValueType; only the first Int64 is
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 35), NativeCppClass, UnsafeValueType]
internal struct NativeBlock35
{
    private Int64 data;
}
