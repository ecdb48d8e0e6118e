/*
 * Reserves an opaque 36-byte native C++ layout that begins with one Int32 field, nothing else.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 36), NativeCppClass]
internal struct _s__RTTICompleteObjectLocator2
{
    private Int32 data;
}
