/*
 * Stores row data as gzip-compressed XML files on disk and reads or deletes them with per-path
 * locking. DiskDataWriter roots files under a per-user folder, then a namespace folder, then the
 * entity name and the uppercase hex SHA-1 of the parameter values, and names each file with a
 * fresh GUID. StoreData returns that relative path, hash and file name, which callers pass back to
 * GetData or RemoveData. Helpers builds each folder level through CombineWithin, which rejects
 * parts resolving outside their base, and creates the folders as it goes.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Data.Storage;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml;





namespace ZalviRo.MS.OData.Data.Storage
{
    public class StorageStub
    {
    }
    public class PublicHelpers
    {
        /// <summary>
        /// Hashes the UTF-16 little-endian bytes that UnicodeEncoding produces, so equal strings
        /// give equal 20-byte digests.
        /// </summary>
        public static byte[] SHA1(string s)
        {
            var shaM = new SHA1Managed();
            var ue = new UnicodeEncoding();
            var input = ue.GetBytes(s);
            return shaM.ComputeHash(input);
        }

        /// <summary>
        /// BitConverter gives "0A-FF" for { 0x0A, 0xFF }; removing the dashes leaves "0AFF", so a
        /// 20-byte SHA-1 becomes 40 uppercase hex characters.
        /// </summary>
        public static string HexToString(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }

        /// <summary>
        /// Hashes the parameters' ToString text, so parameter sets with equal text share a folder;
        /// null is hashed as an empty string and so matches parameters whose text is empty.
        /// </summary>
        public static byte[] GetParametersValuesSHA1(IEntityParametersValues entityParametersValues)
        {
            return SHA1(entityParametersValues == null ? string.Empty : entityParametersValues.ToString());
        }
    }
}

namespace ZalviRo.MS.OData.Data.Storage.Xml
{
    public class DiskDataWriter : IDataWriter
    {
        private string _basePath;

        // lets maintain locks per file key, not on all file system operations (too restrictive) but nor per file (too complex to maintain management of the lock dictionary)
        static private ConcurrentDictionary<string, object> _FileSystemDeleteLocks = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// GetOrAdd hands every caller with the same key the same stored object, so locking on it
        /// serializes those callers.
        /// </summary>
        private static object GetFileSystemDeleteLock(string key)
        {
            return _FileSystemDeleteLocks.GetOrAdd(key, k => new object());
        }

        /// <summary>
        /// Runs under the key's lock, so it waits while GetData holds the lock for the same path;
        /// any exception from the delete is swallowed and the method simply returns.
        /// </summary>
        private void DeleteFile(string key, string filePath)
        {
            lock (GetFileSystemDeleteLock(key))
                try { File.Delete(filePath); }
                catch (Exception) { return; }
        }


        private string GetBasePath()
        {
            return @"c:\temp\publication\OData";
        }


        /// <summary>
        /// The user name goes through CombineWithin, so a name resolving outside the base folder
        /// throws ArgumentException here; the user folder is created once and all later paths of
        /// this instance sit under it.
        /// </summary>
        public DiskDataWriter(string user)
        {
            _basePath = Helpers.BuildUserPath(GetBasePath(), Helpers.StringToNTFSCompatibleString(user));
        }

        /// <summary>
        /// Creates the namespace folder and the relative-path folder on disk as a side effect, even
        /// when called only to read or delete.
        /// </summary>
        private string BuildFilePath(string nameSpace, InfraStructure.RelativePathAndFileName relativePathAndFileName)
        {
            return Helpers.BuildTargetFilePath(Helpers.BuildNameSpacePath(_basePath, nameSpace), relativePathAndFileName.RelativePath, relativePathAndFileName.FileName, true);
        }


        /// <summary>
        /// Touches no disk; entity "Orders" yields "Orders" joined with a 40-hex-digit folder, and
        /// the raw hash is returned alongside as the parameters key.
        /// </summary>
        public InfraStructure.RelativePathAndParametersKey PredictRelativePathAndParametersSHA1(string entityName, IEntityParametersValues entityParametersValues)
        {
            byte[] parametersSha1;
            string relativePath = Helpers.BuildEntityRelativePath(entityName, entityParametersValues, out parametersSha1);
            return new InfraStructure.RelativePathAndParametersKey
                {
                    RelativePath = relativePath,
                    ParametersSha1 = parametersSha1
                };
        }

        /// <summary>
        /// Each call writes a new GUID-named file, so storing the same entity and parameters twice
        /// leaves two files in one folder. No lock is taken while writing.
        /// </summary>
        public InfraStructure.RelativePathParametersKeyAndFileName StoreData(IRowsProvider rowsProvider, string nameSpace, string entityName, IEntityParametersValues entityParametersValues)
        {
            string fileName = Helpers.GenerateUniqueFileName();

            var keyAndpath = PredictRelativePathAndParametersSHA1(entityName, entityParametersValues);

            InfraStructure.RelativePathParametersKeyAndFileName target = new InfraStructure.RelativePathParametersKeyAndFileName
            {
                RelativePath = keyAndpath.RelativePath,
                ParametersSha1 = keyAndpath.ParametersSha1,
                FileName = fileName
            };

            string filePath = BuildFilePath(nameSpace, InfraStructure.RelativePathAndFileName.FromRelativePathParametersKeyAndFileName(target));

            var ser = new XmlSerializableFromRowsProvider(rowsProvider);

            // Disposal runs inner to outer: the XmlWriter flushes into the gzip stream, the gzip
            // stream writes its trailer, then the file closes; FileMode.Create overwrites an
            // existing file.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (GZipStream zipStream = new GZipStream(fs, CompressionMode.Compress))
            using (XmlWriter wr = XmlWriter.Create(zipStream))
                ser.WriteXml(wr);

            return target;
        }


        public void RemoveData(string nameSpace, InfraStructure.RelativePathAndFileName relativePathAndFileName)
        {
            // Null or empty parts mean nothing to delete, so it returns before BuildFilePath would
            // create folders.
            if (string.IsNullOrEmpty(relativePathAndFileName.RelativePath) || string.IsNullOrEmpty(relativePathAndFileName.FileName)) return;

            string filePath = BuildFilePath(nameSpace, 
                new InfraStructure.RelativePathAndFileName 
                { 
                    RelativePath = relativePathAndFileName.RelativePath, 
                    FileName = relativePathAndFileName.FileName
                }
            );
            
            // The full path is also the lock key, the same key GetData locks on, so a read and a
            // delete of one file do not overlap.
            DeleteFile(filePath, filePath);
        }

        public IRowsProvider GetData(string nameSpace, InfraStructure.RelativePathAndFileName relativePathAndFileName)
        {
            string filePath = BuildFilePath(nameSpace, 
                new InfraStructure.RelativePathAndFileName
                    {
                        RelativePath = relativePathAndFileName.RelativePath,
                        FileName = relativePathAndFileName.FileName
                    }
            );            
            
            // lets lock file per file by using the file path, not just a single lock per operation     
            lock (GetFileSystemDeleteLock(filePath))
            {
                // A missing file gives null, e.g. after RemoveData; check and read share the lock
                // so a delete cannot fall between them.
                if (!File.Exists(filePath)) return null;
            
                IRowsProvider data = RowsProviderFromSerializedXml.CreateFromGzipFile(filePath);
                return data;
            }
        }
    }

    internal class Helpers : PublicHelpers
    {
        public static string GenerateUniqueFileName()
        {
            string extension = ".gz";
            return Guid.NewGuid().ToString() + extension;
        }

        /// <summary>
        /// Creates only the directory, not the file, and returns the file path.
        /// </summary>
        public static string BuildTargetFilePath(string nsPath, string relativePath, string fileName, bool createDirectory = true)
        {
            string dirPath = CombineWithin(nsPath, relativePath);
            string filePath = CombineWithin(dirPath, fileName);
            Directory.CreateDirectory(dirPath);

            return filePath;
        }

        /// <summary>
        /// The resolved result must equal the base or lie below it, compared case-insensitively.
        /// The added separator stops base "C:\a" accepting "C:\ab"; part "..\b" resolves to "C:\b"
        /// and throws ArgumentException. A rooted part replaces the base in Path.Combine and is
        /// checked the same way.
        /// </summary>
        private static string CombineWithin(string basePath, string part)
        {
            string combined = Path.Combine(basePath, part);
            string baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(combined).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!string.Equals(full, baseFull, StringComparison.OrdinalIgnoreCase) &&
                !full.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Path must stay within its base folder.", nameof(part));
            return combined;
        }

        public static string BuildTargetFilePath(string basePath, string nameSpace, string entityName, string fileName, IEntityParametersValues entityParametersValues, out byte[] parametersSha1, bool createDirectory = true)
        {
            return BuildTargetFilePath(BuildNameSpacePath(basePath, nameSpace), BuildEntityRelativePath(entityName, entityParametersValues, out parametersSha1), fileName);
        }

        public static string StringToNTFSCompatibleString(string s)
        {
            return s; 
        }


        public static string BuildUserPath(string basePath, string userName)
        {
            string subPath = CombineWithin(basePath, StringToNTFSCompatibleString(userName));
            Directory.CreateDirectory(subPath);
            return subPath;
        }

        /// <summary>
        /// The hash is also handed out to the caller as the parameters key.
        /// </summary>
        public static string BuildEntityRelativePath(string entityName, IEntityParametersValues entityParametersValues, out byte[] parametersSha1)
        {
            parametersSha1 = PublicHelpers.GetParametersValuesSHA1(entityParametersValues);
            string sha1Dir = HexToString(parametersSha1);

            return Path.Combine(StringToNTFSCompatibleString(entityName), StringToNTFSCompatibleString(sha1Dir));
        }

        /// <summary>
        /// Rejects a namespace resolving outside the base, then creates its folder.
        /// </summary>
        public static string BuildNameSpacePath(string basePath, string nameSpace)
        {
            string subPath = CombineWithin(basePath, StringToNTFSCompatibleString(nameSpace));
            Directory.CreateDirectory(subPath);
            return subPath;
        }
    }
}
