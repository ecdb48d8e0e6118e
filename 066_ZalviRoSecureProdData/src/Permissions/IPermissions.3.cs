/*
 * Combines the base, task and shared-folder permission interfaces into one COM-visible interface.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions
{
    [ComVisible(true)]
    public interface IPermissions : IPermissionsImpl, ITasksPermissions, ISharedFoldersPermissions
    {}
}
