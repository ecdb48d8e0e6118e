/*
 * Declares a FileSystemWatcher-like surface: a switch for raising events plus change, create,
 * delete, rename and error events using the System.IO handler types.
 */
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;

namespace ZalviRo.Core.IO
{
    public interface IFileSystemWatchers
    {
        bool EnableRaisingEvents { get; set; }


        event FileSystemEventHandler Changed;
        [IODescription("FSW_Created")]
        event FileSystemEventHandler Created;
        [IODescription("FSW_Deleted")]
        event FileSystemEventHandler Deleted;
        [Browsable(false)]
        event ErrorEventHandler Error;
        [IODescription("FSW_Renamed")]
        event RenamedEventHandler Renamed;
    }
}
