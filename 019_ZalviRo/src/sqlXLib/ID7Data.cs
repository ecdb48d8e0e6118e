/*
 * Declares the COM interface, matched by its GUID, through which a registered data object cancels
 * its running query via dispatch ID 2.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace sqlXLib
{
    [ComImport]
    [Guid("432495FD-06F7-43E8-B710-982FF3D3D661")]
    public interface ID7Data
    {
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CancelQuery([In][MarshalAs(UnmanagedType.Struct)] object extra);
    }
}
