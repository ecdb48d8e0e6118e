/*
 * Reserves an opaque 36-byte native C++ value marked UnsafeValueType, beginning with one Int32.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 36), NativeCppClass, UnsafeValueType]
internal struct _s__RTTIBaseClassDescriptor
{
    private Int32 data;
}
