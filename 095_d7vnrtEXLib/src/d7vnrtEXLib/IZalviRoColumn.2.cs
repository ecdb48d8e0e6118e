/*
 * COM-imported interface giving a result column's data type, length, decimal places and heading
 * through read-only properties.
 */
namespace d7vnrtEXLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("85ECED17-CC5E-448B-B9D0-788E0F745316"), TypeIdentifier, ComImport, CompilerGenerated]
    public interface IZalviRoColumn
    {
        [DispId(2)]
        tagZalviRoDataType Type { [DispId(2)] get; }
        [DispId(3)]
        int Length { [DispId(3)] get; }
        [DispId(4)]
        short Decimal { [DispId(4)] get; }
        [DispId(5)]
        string Heading { [DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
