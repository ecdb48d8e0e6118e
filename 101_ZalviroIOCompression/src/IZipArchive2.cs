using System;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace Zalviro.IO.Compression
{
    /// <summary>
    /// Version 2 of the interface supports creating and unzipping of directories with a bool that also 
    /// does not allow the overwriting of existing files.  This interface was required for the charger
    /// batch processing library
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("67647D3F-EC68-42D5-A64F-441896302F8A")]
    public interface IZipArchive2 : IZipArchive
    {
        /// <param name="archivePath">The path of the Zip archive to create, specified as a relative or absolute path.
        /// The path cannot be URI or UNC</param>
        /// <param name="directoryPath">The path to the directory on the file system to be archived both 
        /// absolute and relatvie (\) paths are supposed
        /// The path cannot be URI or UNC</param>
        /// <param name="deleteExistingArchivePath">If the archivePath exists should it be deleted. This is mostly used 
        /// for zipping directories from the command line (e.g. -charger); by default this parameter is true.  Only if
        /// it is false then existing archives will not be deleted.</param>
        void CreateFromDirectory(string archivePath, string directoryPath, bool deleteExistingArchivePath);
    }
}
