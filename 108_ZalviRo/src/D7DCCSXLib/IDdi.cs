/*
 * Dual COM interface with one call, dispatch ID 10, sending an SQL string as a BSTR and returning
 * an int.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace D7DCCSXLib
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("35568BC1-56C7-11D1-A9A8-10005A66EF5A"), TypeIdentifier]
    public interface IDdi
    {
        [DispId(10)]
        int ExecDirect([In, MarshalAs(UnmanagedType.BStr)] string SQL);
    }
}
