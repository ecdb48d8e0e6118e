/*
 * Declares the embedded COM interop view of a cookie object that stores and reads strings by key
 * through dispatch IDs 5 and 6. Because the interface is imported, member order and DispIds must
 * match the server.
 */
using System;
using System.Runtime.InteropServices;

namespace D7COOKIXLib
{
    [ComImport]
    [Guid("67BCFB40-DA90-11D1-BF8E-400000000113")]
    [TypeIdentifier]
    public interface ID7Cookie
    {
        [DispId(5)]
        void SetStringAt(
            [In]
            [MarshalAs(UnmanagedType.BStr)]
            string Key,
            [In]
            [MarshalAs(UnmanagedType.BStr)]
            string String);

        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetStringAt(
            [In]
            [MarshalAs(UnmanagedType.BStr)]
            string Key);
    }
}
