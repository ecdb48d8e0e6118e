/*
 * Reserves an opaque 128-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 128), NativeCppClass]
internal struct CDynLinkLibrary
{
    private Int64 data;
}
