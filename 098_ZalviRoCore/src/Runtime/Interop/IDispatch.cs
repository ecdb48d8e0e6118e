using System.Runtime.InteropServices;

namespace ZalviRo.Core.Runtime.Interop
{
    /// <summary>
    /// The COM IDispatch interface, declared only so that "obj is IDispatch" asks a COM object
    /// whether it can be called late-bound.
    /// </summary>
    [ComImport]
    [Guid("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDispatch
    {
    }
}
