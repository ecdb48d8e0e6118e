/*
 * Reserves an opaque 48-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 48), NativeCppClass]
internal struct CRuntimeClass
{
    private Int64 data;
}
