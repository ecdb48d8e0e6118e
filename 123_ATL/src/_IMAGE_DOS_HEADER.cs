/*
 * Reserves an opaque 64-byte native C++ value marked UnsafeValueType, beginning with one Int16.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 64), UnsafeValueType, NativeCppClass]
internal struct _IMAGE_DOS_HEADER
{
    private Int16 data;
}
