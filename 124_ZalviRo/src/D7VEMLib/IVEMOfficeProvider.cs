/*
 * Declares the embedded COM interface that yields IVEMOffice; VemOffice calls GetVEMOffice with
 * flags 1 and a null extra VARIANT.
 */
using System;
using System.Runtime.InteropServices;

namespace D7VEMLib
{
    [Guid("F64E6A97-A4BD-4117-8FEA-97E6F2C07305")]
    [ComImport]
    [TypeIdentifier]
    public interface IVEMOfficeProvider
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1)]
        IVEMOffice GetVEMOffice([In] int flags, [In][MarshalAs(UnmanagedType.Struct)] object extra);
    }
}
