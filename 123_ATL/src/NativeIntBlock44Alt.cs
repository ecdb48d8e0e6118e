/*
 * Reserves an opaque 44-byte native C++ layout that begins with one Int32 field.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 44), NativeCppClass]
internal struct NativeIntBlock44Alt
{
    private Int32 data;
}
