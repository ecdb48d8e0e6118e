/*
 * Reserves an opaque 264-byte native C++ layout, marked UnsafeValueType, with one leading Int64
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 264), UnsafeValueType, NativeCppClass]
internal struct AFX_MODULE_STATE
{
    private Int64 data;
}
