/*
 * COM-visible dual interface for a group's id and name; Extensions.GetGroup matches on name.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    [ComVisible(true)]
    [Guid("891B0E20-D85F-45C9-8FFF-65F18463C878")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPBIGroup
    {
        string id { get; set; }
        string name { get; set; }
    }
}
