/*
 * COM interface describing one field by a name and a short type code; both properties can be read
 * and set through dispatch IDs 1 and 2, with the name passed as a BSTR.
 */
namespace DDIXCOLLLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("762F14EE-D0DB-11D4-8983-0000B45E9E36"), ComImport]
    public interface IDdiOneFieldDescription
    {
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
        [DispId(2)]
        short Type { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [param: In] set; }
    }
}
