/*
 * Reserves an opaque 16-byte native C++ layout; only its size and first Int64 are declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
internal struct AFX_MAINTAIN_STATE2
{
    private Int64 data;
}
