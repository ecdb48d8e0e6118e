/*
 * Dual COM interface for XmlTools, whose PrettyPrint reparses XML text and returns it indented.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Interop
{
    [ComVisible(true)]
    [Guid("EDE61C06-EB7A-4F5C-B125-F4DC0A0876AB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXmlTools
    {
        String PrettyPrint(String xml);
    }
}
