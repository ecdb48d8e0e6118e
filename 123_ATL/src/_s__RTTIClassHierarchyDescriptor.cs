/*
 * Reserves an opaque 20-byte native C++ layout that begins with one Int32 field, nothing else.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 20), NativeCppClass]
internal struct _s__RTTIClassHierarchyDescriptor
{
    private Int32 data;
}
