/*
 * Reserves an opaque 376-byte native C++ layout; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 376), NativeCppClass]
internal struct CWinApp
{
    private Int64 data;
}
