/*
 * Reserves an opaque 28-byte native C++ layout that begins with one Int32 field.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass]
internal struct _s__ThrowInfo
{
    private Int32 data;
}
