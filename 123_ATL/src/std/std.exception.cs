/*
 * Reserves an opaque 24-byte native C++ layout in namespace std; only the first Int64 is declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
    internal struct exception
    {
        private Int64 data;
    }
}
