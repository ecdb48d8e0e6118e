/*
 * Thirteen opaque 8-byte value types, each wrapping one private long under sequential layout with
 * an explicit Size of 8, so each has the size of a native 64-bit value. They expose no members, so
 * other code only holds them or pointers to them, as the JNI wrappers do with NativeRecord2,
 * NativeRecord5 and NativeRecord7.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Size = 8 equals the size of the single long field, so no padding is added; changing the field
/// type would break that pairing.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRecord1
{
    /// <summary>
    /// Private and never assigned here; its contents only matter to code that reaches the record
    /// through a pointer.
    /// </summary>
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct NativeRecord2
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRecord3
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRecord4
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct NativeRecord5
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct NativeRecord6
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct NativeRecord7
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRecord8
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRecord9
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct NativeRecord10
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct NativeRecord11
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRecord12
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRecord13
{
    private long m_value;
}
