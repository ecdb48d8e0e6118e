/*
 * Reserves an opaque 4-byte native C++ layout filled exactly by one Int32 field.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct HINSTANCE__
{
    private Int32 data;
}
