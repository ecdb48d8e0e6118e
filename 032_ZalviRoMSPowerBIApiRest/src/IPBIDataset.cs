/*
 * COM-visible dual interface exposing a dataset's id and name; Extensions.GetDataset finds a
 * dataset in an array by exact match on name.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection.Emit;
using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    [ComVisible(true)]
    [Guid("4EDCD790-4850-4454-A77F-FFECDB1DC677")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPBIDataset
    {
        string id { get; set; }
        string name { get; set; }
    }
}
