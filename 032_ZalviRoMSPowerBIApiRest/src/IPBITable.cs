/*
 * COM-visible dual interface exposing only a table's name, the item type GetTables returns.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    [ComVisible(true)]
    [Guid("B0AE043C-4F4A-4D2C-A085-0351752D9D18")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPBITable
    {
        string name { get; set; }
    }
}
