/*
 * Public opaque 568-byte native block whose address the managed SAP_RFC_STATISTIC constructor
 * receives.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 568), UnsafeValueType, NativeCppClass]
public struct SAP_RFC_STATISTIC
{
    private Int64 data;
}
