/*
 * COM-imported enumerable column collection with a count and an indexer that takes a variant. The
 * extensions pass it integer positions.
 */
namespace d7vnrtEXLib
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("51924D4E-2B9B-4CA2-9D77-B28CC5ED3D71"), TypeIdentifier, ComImport, CompilerGenerated]
    public interface IZalviRoColumns : IEnumerable
    {
        [DispId(1)]
        int Count { [DispId(1)] get; }
        [DispId(0)]
        ZalviRoColumnXO this[[In, MarshalAs(UnmanagedType.Struct)] object Variant]{ [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
