/*
 * Dual COM interface with one call, dispatch ID 4, taking a configuration name and a VARIANT and
 * returning cache info as a BSTR; both metrics classes pass an alias and null.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace D7DCCXLib
{
    [ComImport, Guid("29C6B061-43E5-41C7-8052-488E6705AFE8"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
    public interface ID7ConnectionCacheServer3
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(4)]
        string GetCacheInfo([In, MarshalAs(UnmanagedType.BStr)] string ConfigurationName, [In, MarshalAs(UnmanagedType.Struct)] object extra);
    }
}
