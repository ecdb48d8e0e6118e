/*
 * Reserves an opaque 16-byte native C++ value marked UnsafeValueType, beginning with one Int32.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, UnsafeValueType]
internal struct __s_GUID
{
    private Int32 data;
}
