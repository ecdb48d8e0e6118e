/*
 * COM-imported interface that reads one named metadata value as a string.
 */
namespace d7vnrtEXLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("B1162D5F-61FF-4E9A-8D64-972ADCBB2258"), TypeIdentifier, ComImport, CompilerGenerated]
    public interface IZalviRoMetaData
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Get([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }
}
