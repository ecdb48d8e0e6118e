/*
 * Reserves an opaque 40-byte native C++ value marked UnsafeValueType, beginning with one Int32.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 40), UnsafeValueType, NativeCppClass]
internal struct _IMAGE_TLS_DIRECTORY64
{
    private Int32 data;
}
