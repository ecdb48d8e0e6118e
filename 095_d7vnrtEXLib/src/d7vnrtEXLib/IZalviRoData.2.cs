/*
 * COM-imported interface giving access to a query result's column collection.
 */
namespace d7vnrtEXLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("70431921-B766-4303-9CD0-DED592C3A8A9"), TypeIdentifier, CompilerGenerated, ComImport]
    public interface IZalviRoData
    {
        [DispId(1)]
        ZalviRoColumnsXO Columns{ [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
