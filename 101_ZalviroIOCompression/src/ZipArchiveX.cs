using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;

namespace Zalviro.IO.Compression
{
    // ######################
    // ###   ZipArchiveX  ###
    // ######################

    /// <FriendlyName>
    /// ZipArchiveX Class
    /// </FriendlyName>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("99AC1031-D9A6-4F43-8479-60651C901698")]
    public class ZipArchiveX : IZipArchive, IZipArchive2
    {
        /// <summary>
        /// Creates a zip archive that contains the files and directories from the specified directory.
        /// </summary>
        /// <param name="archivePath"> The path of the Zip archive to create, specified as a relative or absolute path.
        /// The path cannot be URI or UNC </param>
        /// <param name="directoryPath"> The path to the directory on the file system to be archived both absolute and relatvie (\) paths are supposed
        /// The path cannot be URI or UNC</param>
        public void CreateFromDirectory(string archivePath,string directoryPath)
        {
            StaticCreateFromDirectory(archivePath, directoryPath, false);
        }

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
        public void CreateZipArchive(string archivePath, string[] filePaths, bool bJunkDir, string rootDir)
        {
            if (String.IsNullOrEmpty(archivePath))
                throw new ArgumentNullException("archivePath");

            if (filePaths == null)
                throw new ArgumentNullException("filePaths");

            // Any existing archive is removed first because ZipArchiveMode.Create requires writing
            // into a fresh file.
            if (File.Exists(archivePath))
                File.Delete(archivePath);

            using (ZipArchive archive = ZipFile.Open(archivePath, System.IO.Compression.ZipArchiveMode.Create))
            {
                foreach (String filePath in filePaths)
                {
                    // With no rootDir every entry goes to the archive root under its file name
                    // only, so two inputs with the same name produce duplicate entry names.
                    if (bJunkDir || String.IsNullOrEmpty(rootDir))
                        archive.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
                    else
                    {
                        // rootDir is resolved to a full path and should end with a
                        // separator; for example "C:\\data\\" and "C:\\data\\a\\b.txt" give
                        // "a\\b.txt", while "C:\\data" gives "data\\a\\b.txt".
                        String relativePath = MakeRelativePath(rootDir, filePath);
                        archive.CreateEntryFromFile(filePath, relativePath);
                    }
                }
            }
        }

        public void CreateZipArchiveFromString(string archivePath, string filePaths, bool bJunkDir, string rootDir)
        {
            if (String.IsNullOrEmpty(archivePath))
                throw new ArgumentNullException("archivePath");

            if (String.IsNullOrEmpty(filePaths))
                throw new ArgumentNullException("filePaths");

            // Paths are separated by '|'. For example "a.txt|b.txt" gives two paths, and an empty
            // segment such as "a.txt||b.txt" is passed on and fails when the file is added.
            String[] paths = filePaths.Split( '|' );

            CreateZipArchive(archivePath, paths, bJunkDir, rootDir);
        }

        public String[] UnzipArchive(string archivePath, string destPath)
        {
            if (String.IsNullOrEmpty(archivePath))
                throw new ArgumentNullException("archivePath");

            if (String.IsNullOrEmpty(destPath))
                throw new ArgumentNullException("destPath");

            // Extraction throws if any target file already exists. The archive is then read a
            // second time only to list the entry paths.
            ZipFile.ExtractToDirectory(archivePath, destPath);

            List<String> extractedFiles = new List<string>();
            using (ZipArchive archive = ZipFile.OpenRead(archivePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                    extractedFiles.Add(Path.Combine(destPath, entry.FullName));
            }
            return extractedFiles.ToArray();
        }

        public String UnzipArchiveEx(string archivePath, string destPath, bool bOverwrite)
        {
            if (String.IsNullOrEmpty(archivePath))
                throw new ArgumentNullException("archivePath");

            if (String.IsNullOrEmpty(destPath))
                throw new ArgumentNullException("destPath");

            String allFiles = String.Empty;

            // Adding a trailing separator to destRoot stops a sibling such as "C:\\out2" from
            // matching the prefix "C:\\out".
            String destRoot = Path.GetFullPath(destPath);
            if (!destRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                destRoot += Path.DirectorySeparatorChar;

            using (ZipArchive archive = ZipFile.OpenRead(archivePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    String destFile = Path.Combine(destPath, entry.FullName);
                    String fullDestFile = Path.GetFullPath(destFile);
                    // Entry names containing ".." or rooted paths resolve outside destRoot, and
                    // are rejected before anything is written for that entry. Earlier entries stay
                    // extracted.
                    if (!fullDestFile.StartsWith(destRoot, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("Extracting Zip entry would have resulted in a file outside the specified destination directory.");

                    // Directory-only entries, whose names end in a separator, have no file to
                    // extract here and only have their directory created.
                    Directory.CreateDirectory(Path.GetDirectoryName(fullDestFile));
                    if (String.IsNullOrEmpty(entry.Name))
                        continue;
                    entry.ExtractToFile(destFile, bOverwrite);

                    // The result is a '|' joined list of extracted paths; the trailing separator
                    // is trimmed below, and an empty archive gives an empty string.
                    allFiles += destFile + "|";
                }

                if (allFiles.Length > 0)
                    allFiles = allFiles.Substring(0, allFiles.Length - 1);
            }

            return allFiles;
        }

        public bool IsZipArchive(String archivePath)
        {

            // FileShare.ReadWrite lets the check run on a file another process still has open for
            // writing.
            using (FileStream sourceStream = File.Open(archivePath, FileMode.Open,
                        FileAccess.Read, FileShare.ReadWrite))
            {
                // Files of four bytes or fewer are reported as not zip, even though their length
                // would allow the four-byte read.
                if (sourceStream.Length > 4)
                {
                    byte[] header = new byte[4];
                    int offset = 4;
                    int n = 0;
                    // Read may return fewer bytes than asked for, so the loop continues until all
                    // four header bytes are filled.
                    while (offset > 0)
                    {
                        int bytesRead = sourceStream.Read(header, n, offset);
                        offset -= bytesRead;
                        n += bytesRead;
                    }

                    // The check only compares the first four bytes with the zip local file header
                    // signature.
                    if (System.BitConverter.ToString(header) == "50-4B-03-04")
                        return true;
                }
            }

            return false;
        }

        protected static String MakeRelativePath(String fromPath, String toPath)
        {
            if (String.IsNullOrEmpty(fromPath))
                throw new ArgumentNullException("fromPath");
            if (String.IsNullOrEmpty(toPath))
                throw new ArgumentNullException("toPath");

            Uri fromUri = new Uri(Path.GetFullPath(fromPath));
            Uri toUri = new Uri(Path.GetFullPath(toPath));

            // Relative paths come back percent-escaped and with '/' separators, so they are
            // unescaped and converted below.
            Uri relativeUri = fromUri.MakeRelativeUri(toUri);
            String relativePath = Uri.UnescapeDataString( relativeUri.ToString());

            // Path separator characters, if not formatted as a part of a URI path component, must actual Path.DirectorySeparatorChar
            return relativePath.Replace( '/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Creates a zip archive that contains the files and directories from the specified directory.
        /// </summary>
        /// <param name="archivePath">The path of the Zip archive to create, specified as a relative or absolute path.
        /// The path cannot be URI or UNC</param>
        /// <param name="directoryPath">The path to the directory on the file system to be archived both absolute and relatvie (\) paths are supposed
        /// The path cannot be URI or UNC</param>
        /// <param name="deleteExistingArchivePath">If the archivePath exists should it be deleted. This is mostly used 
        /// for zipping directories from the command line (e.g. -charger); by default this parameter is true.  Only if
        /// it is false then existing archives will not be deleted.</param>
        public void CreateFromDirectory(string archivePath, string directoryPath, bool deleteExistingArchivePath = true)
        {
            StaticCreateFromDirectory(archivePath, directoryPath, deleteExistingArchivePath);
        }

        public String[] UnzipArchive(string archivePath, string destPath, bool createDestPath = true, bool returnExtractedFiles = false)
        {
            return StaticUnzipArchive(archivePath, destPath, createDestPath, returnExtractedFiles);
        }

        public static void StaticCreateFromDirectory(string archivePath, string directoryPath, bool deleteExistingArchivePath)
        {
            if (String.IsNullOrEmpty(archivePath))
                throw new ArgumentNullException("archivePath");

            if (String.IsNullOrEmpty(directoryPath))
                throw new ArgumentNullException("directoryPath");

            if (deleteExistingArchivePath == true)
            {
                if (File.Exists(archivePath))
                    File.Delete(archivePath);
            }

            // This throws if archivePath still exists when deleteExistingArchivePath is false.
            ZipFile.CreateFromDirectory(directoryPath, archivePath);
        }


        /// <param name="createDestPath"> Should the destPath be created if it does not exist</param>
        public static String[] StaticUnzipArchive(string archivePath, string destPath, bool createDestPath, bool returnExtractedFiles = false)
        {
            if (String.IsNullOrEmpty(archivePath))
                throw new ArgumentNullException("archivePath");

            if (String.IsNullOrEmpty(destPath))
                throw new ArgumentNullException("destPath");

            // The destination is only created when createDestPath is false and the directory
            // already exists.
            if (createDestPath == false)
            {
                if (Directory.Exists(destPath))
                    Directory.CreateDirectory(destPath);
            }

            // ExtractToDirectory creates missing destination directories itself, and throws if a
            // target file already exists.
            ZipFile.ExtractToDirectory(archivePath, destPath);

            if (returnExtractedFiles == true)
            {
                List<String> extractedFiles = new List<string>();
                using (ZipArchive archive = ZipFile.OpenRead(archivePath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                        extractedFiles.Add(Path.Combine(destPath, entry.FullName));
                }
                return extractedFiles.ToArray();
            }
            else
                return null;
        }


    }

}
