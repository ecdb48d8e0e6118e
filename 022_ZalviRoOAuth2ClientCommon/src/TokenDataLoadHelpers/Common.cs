/*
 * Derives the token-data file path that pairs with a salt file by dropping the salt file's last
 * extension while keeping its directory.
 */
using System;
using System.IO;

namespace ZalviRo.OAuth2.Client.Common.TokenDataLoadHelpers
{
    class Common
    {
        private const string FilePathCantBeEmpty = "filePath can't be null or empty";
        public static string GetTokenDataFilePathFromSaltFilePath(string filePath)
        {
            if(string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException(FilePathCantBeEmpty, nameof(filePath));
            }
            var dir = Path.GetDirectoryName(filePath);
            var name = Path.GetFileNameWithoutExtension(Path.GetFileName(filePath));
            // For example, data\token.dat.salt gives data\token.dat.
            return Path.Combine(dir, name);
        }
    }
}
