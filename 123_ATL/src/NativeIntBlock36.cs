/*
 * Reserves an opaque 36-byte native C++ layout that begins with one Int32 field.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 36), NativeCppClass]
internal struct NativeIntBlock36
{
    private Int32 data;
}
