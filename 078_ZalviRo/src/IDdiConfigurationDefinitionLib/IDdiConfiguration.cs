/*
 * Declares the COM interface, reached through IUnknown, that opens an editor for a named
 * configuration. The caller passes the configuration name, a parent window handle and an extra
 * variant, and the runtime supplies the method body.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IDdiConfigurationDefinitionLib
{
    [ComImport,
    Guid("105C93C4-49C4-42DB-8D47-D9BB568F2BD0"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDdiConfiguration
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object EditConfiguration([In, MarshalAs(UnmanagedType.BStr)] string ConfigurationName, [In, Out] System.IntPtr hwnd, [In, MarshalAs(UnmanagedType.Struct)] object extra);
    }
}
