/*
 * Stores entity rows as gzip-compressed XML files in a per-user, per-namespace folder tree, and
 * reads or deletes them by relative path and file name. The constructor fixes the user folder from
 * the static BasePath. StoreData names each file with a new GUID inside a folder derived from the
 * entity name and parameter hash, and returns that key for later GetData or RemoveData calls.
 * Reads and deletes of one file are serialized through a lock object keyed by the full file path
 * and shared by all instances.
 */
using System;
using System.IO;
using System.IO.Compression;

using System.Xml;


using System.Collections.Concurrent;


using ZalviRo.MS.OData.Data.Caching;

using ZalviRo.MS.OData.Data.Serialization;

using ZalviRo.MS.OData.Data.Storage.InfraStructure;

namespace ZalviRo.MS.OData.Data.Storage.Xml
{
    public class DiskDataWriter : IDataWriter
    {
        /// <summary>
        /// GetOrAdd returns the same object for equal paths, even when two threads race to add one,
        /// so every instance locks on one object per file.
        /// </summary>
        private static ConcurrentDictionary<string, object> _FileSystemDeleteLocks = new ConcurrentDictionary<string, object>();

        private string _basePath;

        private static object GetFileSystemDeleteLock(string key)
        {
            return _FileSystemDeleteLocks.GetOrAdd(key, k => new object());
        }

        private void DeleteFile(string key, string filePath)
        {
            lock (GetFileSystemDeleteLock(key))
            {
                // Delete failures are swallowed, so RemoveData never surfaces an I/O error.
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Base folder of the stored data: appSettings "ODataStoragePath" when set, else the
        /// Windows folder the store was written for.
        /// </summary>
        public static string BasePath { get; set; } = System.Configuration.ConfigurationManager.AppSettings["ODataStoragePath"] ?? @"c:\temp\publication\OData";

        private string GetBasePath()
        {
            return BasePath;
        }

        public DiskDataWriter(string user)
        {
            // BasePath is read once here, so changing it later affects only writers created
            // afterwards. Building the user path also creates that folder, and it throws if the
            // user name would resolve outside the base folder.
            _basePath = Helpers.BuildUserPath(GetBasePath(), Helpers.StringToNTFSCompatibleString(user));
        }

        private string BuildFilePath(string nameSpace, RelativePathAndFileName relativePathAndFileName)
        {
            string nsPath = Helpers.BuildNameSpacePath(_basePath, nameSpace);

            return Helpers.BuildTargetFilePath(nsPath, relativePathAndFileName.RelativePath, relativePathAndFileName.FileName);
        }

        /// <returns>The relative path like "Course/CB7B8EE7402476410E6A086F2D0EB58B72239CD9" </returns>
        public RelativePathAndParametersKey PredictRelativePathAndParametersSHA1(string entityName, IEntityParametersValues entityParametersValues)
        {
            byte[] sha1;
            string relativePath = Helpers.BuildEntityRelativePath(entityName, entityParametersValues, out sha1);
            RelativePathAndParametersKey result = new RelativePathAndParametersKey ()
            {
                RelativePath = relativePath,
                ParametersSha1 = sha1
            };

            return result;
        }

        public RelativePathParametersKeyAndFileName StoreData(IRowsProvider rowsProvider, string nameSpace, string entityName, IEntityParametersValues entityParametersValues)
        {
            // A fresh GUID per call means storing the same entity and parameters twice yields two
            // files in one folder rather than overwriting a single file.
            string fileName = Helpers.GenerateUniqueFileName();

            RelativePathAndParametersKey relativePathAndParametersKey = PredictRelativePathAndParametersSHA1(entityName, entityParametersValues);

            RelativePathParametersKeyAndFileName dataKey = new RelativePathParametersKeyAndFileName()
            {
                RelativePath = relativePathAndParametersKey.RelativePath,
                ParametersSha1 = relativePathAndParametersKey.ParametersSha1,
                FileName = fileName
            };

            // Resolving the path creates the namespace and entity folders if they are missing;
            // GetData and RemoveData trigger this too.
            string targetFilePath = BuildFilePath(nameSpace, RelativePathAndFileName.FromRelativePathParametersKeyAndFileName(dataKey));

            XmlSerializableFromRowsProvider xmlSerializable = new XmlSerializableFromRowsProvider(rowsProvider);

            // Disposal runs inner to outer. The XmlWriter flushes into the gzip stream, which
            // writes its footer before the file closes. FileMode.Create overwrites any existing
            // file.
            using (FileStream output = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write))
            using (GZipStream zipper = new GZipStream(output, CompressionMode.Compress))
            using (XmlWriter w = XmlWriter.Create(zipper))
            {
                xmlSerializable.WriteXml(w);
            }

            return dataKey;
        }

        public void RemoveData(string nameSpace, RelativePathAndFileName relativePathAndFileName)
        {
            // A key with a null or empty path or name is ignored without error.
            if (String.IsNullOrEmpty(relativePathAndFileName.RelativePath) || String.IsNullOrEmpty(relativePathAndFileName.FileName))
                return;

            string filePath = BuildFilePath(nameSpace, relativePathAndFileName);

            // The full path serves as both the lock key and the target, matching the key GetData
            // locks on.
            DeleteFile(filePath, filePath);
        }

        public IRowsProvider GetData(string nameSpace, RelativePathAndFileName relativePathAndFileName)
        {
            string filePath = BuildFilePath(nameSpace, relativePathAndFileName);

            // Holding the same lock as DeleteFile keeps a delete from running between the
            // existence check and the opening of the file.
            lock (GetFileSystemDeleteLock(filePath))
            {
                // A missing file, for example one removed by RemoveData, yields null rather than
                // an exception.
                if (!File.Exists(filePath))
                    return null;

                return RowsProviderFromSerializedXml.CreateFromGzipFile(filePath);
            }
        }
    }
}
