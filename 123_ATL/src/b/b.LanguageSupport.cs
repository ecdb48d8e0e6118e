/*
 * Reserves an opaque 8-byte native C++ layout in namespace b, filled by one Int64.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace b
{
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    internal struct LanguageSupport
    {
        private Int64 data;
    }
}
