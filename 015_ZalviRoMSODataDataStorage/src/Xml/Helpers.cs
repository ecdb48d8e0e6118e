/*
 * Builds and validates the disk paths DiskDataWriter uses, in the form
 * base/user/namespace/entity/parameter-hash/file. Each joined segment is checked to stay inside
 * its parent folder, and folders are created as the path is built.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;

using ZalviRo.MS.OData.Data.Caching;

using ZalviRo.MS.OData.Data.Serialization;

using ZalviRo.MS.OData.Data.Storage;

namespace ZalviRo.MS.OData.Data.Storage.Xml
{
    class Helpers : PublicHelpers
    {
        /// <summary>
        /// Default GUID text is 36 chars, so names look like 36 chars plus ".gz".
        /// </summary>
        public static string GenerateUniqueFileName()
        {
            string gzipExt = ".gz";
            return Guid.NewGuid().ToString() + gzipExt;
        }

        /// <summary>
        /// Full paths are compared case-insensitively after trailing separators are trimmed. The
        /// combined path must equal the base or start with the base plus a separator. For example,
        /// base c:\data with "..\x" resolves to c:\x and throws, and c:\data2 fails because the
        /// separator is required after c:\data. A rooted relative path replaces the base in
        /// Path.Combine and is rejected the same way.
        /// </summary>
        private static string CombineWithinBase(string basePath, string relativePath)
        {
            string combined = Path.Combine(basePath, relativePath);
            string baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string combinedFull = Path.GetFullPath(combined).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (!string.Equals(combinedFull, baseFull, StringComparison.OrdinalIgnoreCase) &&
                !combinedFull.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Path lies outside its base folder.", "relativePath");

            return combined;
        }

        public static string BuildTargetFilePath(string nsPath, string relativePath, string fileName, bool createDirectory = true)
        {
            string entityPath = CombineWithinBase(nsPath, relativePath);
            string targetFilePath = CombineWithinBase(entityPath, fileName);

            // Only the entity folder is created; the file itself is opened later by the caller.
            Directory.CreateDirectory(entityPath);

            return targetFilePath;
        }

        public static string BuildTargetFilePath(string basePath, string nameSpace, string entityName, string fileName, IEntityParametersValues entityParametersValues, out byte[] parametersSha1, bool createDirectory = true)
        {
            // Chains the namespace, entity-relative and file steps, passing the parameter hash
            // back through parametersSha1.
            return BuildTargetFilePath(BuildNameSpacePath(basePath, nameSpace), BuildEntityRelativePath(entityName, entityParametersValues, out parametersSha1), fileName);
        }

        public static string StringToNTFSCompatibleString(string s)
        {
            // Returns the input unchanged, so names reach the file system as given, and
            // containment relies on CombineWithinBase.
            return s;
        }

        public static string BuildUserPath(string basePath, string userName)
        {
            string userPath = CombineWithinBase(basePath, StringToNTFSCompatibleString(userName));
            Directory.CreateDirectory(userPath);

            return userPath;
        }

        public static string BuildEntityRelativePath(string entityName, IEntityParametersValues entityParametersValues, out byte[] parametersSha1)
        {
            parametersSha1 = GetParametersValuesSHA1(entityParametersValues);
            string strParamSha1 = PublicHelpers.HexToString(parametersSha1);

            // For entity "Course" this gives "Course" joined with the 40 hex chars of the hash,
            // one folder level each. It is validated only later, when combined with a base folder.
            return Path.Combine (StringToNTFSCompatibleString(entityName), StringToNTFSCompatibleString(strParamSha1));
        }

        public static string BuildNameSpacePath(string basePath, string nameSpace)
        {
            string nsPath = CombineWithinBase(basePath, StringToNTFSCompatibleString(nameSpace));

            Directory.CreateDirectory(nsPath);

            return nsPath;
        }
    }
}
