/*
 * COM interface with two calls, dispatch IDs 1 and 2, each taking a process ID and a flags value
 * and returning an int.
 */
using System;

namespace DorveRix
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    [ComImport, Guid("8DE8B8A4-A130-46E3-8F07-075497AFDC14"), TypeIdentifier]
    public interface IZalviRoSystemOperations
    {
        [DispId(1)]
        int GetGuiResourcesFromProcessId([In] int processId, [In] int uiFlags);
        [DispId(2)]
        int GetGuiResourcesFromProcessIdAsProcessUser([In] int processId, [In] int uiFlags);
    }
}
