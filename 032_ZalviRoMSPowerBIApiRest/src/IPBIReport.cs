/*
 * COM-visible dual interface describing a report by id, name, URLs and dataset id, all as strings,
 * including IsOwnedByMe; Extensions.ToIPBIReportArray returns PBIReport arrays typed as this
 * interface.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    [ComVisible(true)]
    [Guid("1790C901-83DB-4436-95C6-80C32074AABF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPBIReport
    {
        string Id { get; set; }
        string Name { get; set; }
        string WebUrl { get; set; }
        string EmbedUrl { get; set; }
        string IsOwnedByMe { get; set; }
        string DatasetId { get; set; }
    }
}
