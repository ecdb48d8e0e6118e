using System;
using System.IO.Compression;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;

namespace Zalviro.IO.Compression
{
    /// <FriendlyName>
    /// IZipArchive Class
    /// </FriendlyName>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IZipArchive
    {
        /// <summary>
        /// Creates a zip archive that contains the files and directories from the specified directory.
        /// </summary>
        /// <param name="archivePath"> The path of the Zip archive to create, specified as a relative or absolute path.
        /// The path cannot be URI or UNC </param>
        /// <param name="directoryPath"> The path to the directory on the file system to be archived both absolute and relatvie (\) paths are supposed
        /// The path cannot be URI or UNC</param>
        [System.Runtime.InteropServices.ComVisible(true)]
        void CreateFromDirectory(string archivePath, string directoryPath);

        /// <summary>
        /// Creates a zip archive file comprising of files from a list of specific paths
        /// </summary>
        /// <param name="archivePath">Path to the archive that is to be created</param>
        /// <param name="filePaths">Array of all file paths to the files to add to the zip archive with
        ///  supplied paths being relative or absolute</param>
        /// <param name="bJunkDir">Flag to indicate if to junk the directory path.  If FALSE, then it maintains the
        /// folder structure of the filePaths. If TRUE then it does not maintain the folder structure and adds
        /// all files on the zip root as opposed to the sub folders of the zip archive. If this is FALSE and no
        /// root directory for the input files (filePaths) is supplied then the system assumes the common directory betweent the files as the
        /// root to be excluded to build the zip archive path for the files</param>
        /// <param name="rootDir">Is an important parameter only relevant if the bJunkDir is FALSE and should be a
        /// valid relative point for the filePaths supplied.</param>
        [System.Runtime.InteropServices.ComVisible(true)]
        void CreateZipArchive(string archivePath, string[] filePaths, bool bJunkDir, string rootDir);

        /// <summary>
        /// filePaths is a single '|' separated list for callers that cannot pass a string array.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        void CreateZipArchiveFromString(string archivePath, string filePaths, bool bJunkDir, string rootDir);

        /// <summary>
        /// Extracts the whole archive and returns each entry's path under destPath; this throws if
        /// any target file exists.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        String[] UnzipArchive(string archivePath, string destPath);

        /// <summary>
        /// Returns the extracted file paths joined by '|', and rejects entries that would resolve
        /// outside destPath.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        String UnzipArchiveEx(string archivePath, string destPath, bool bOverwrite);

        /// <summary>
        /// True only when the file begins with the zip local header signature. A missing file
        /// throws instead of returning false.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        bool IsZipArchive(String archivePath);
    }
}
