/*
 * Declares a COM interface, matched by GUID, whose single dispatch method takes a class identifier
 * string and a class-context value and returns the created object as IUnknown.
 */
namespace ZalroRel
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier("44b05408-98f8-3dcf-98b2-fb913d74418d", "ZalroRel.ICnDwow64"), Guid("DA1728A3-CCC9-4803-B8A2-BBBC425A841F")]
    public interface ICnDwow64
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object CreateInstance([In, MarshalAs(UnmanagedType.BStr)] string guid, [In] int dwClsContext);
    }
}
