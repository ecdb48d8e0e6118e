/*
 * Reserves an opaque 8-byte native C++ layout filled exactly by one Int64 field.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct CObject
{
    private Int64 data;
}
