/*
 * Resolves setting namespaces to values computed on demand. The only mapped namespace is the
 * Google Drive tokens folder, which resolves to a GoogleDrive\Tokens path under the program data
 * folder given by the settings folders helper. Writing a property is refused.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using ZalviRo.Configuration.Common;
using ZalviRo.Security.Cryptography;

// exception messages and comments not internationalized.

namespace ZalviRo.Google.Drive.Configuration;

internal class Settings : ISettingProperty
{
    public const string GoogleDriveTokensDirectoryNameSpace = "zalviro.google.drive.tokens.folder";
    /// <summary>
    /// The lambda reads _settingsFolders only when it is invoked, so it works even though that
    /// field is initialized after this dictionary.
    /// </summary>
    internal static IDictionary<string, Func<string>> MapNameSpace2FileName = new Dictionary<string, Func<string>>
    {
            {  GoogleDriveTokensDirectoryNameSpace,  () =>
            {
                return Path.Combine(_settingsFolders.GetRENRINOProgramDataFolder() ,"GoogleDrive", "Tokens");
            } },
    };

    public string GetProperty(string NameSpace)
    {
        if (NameSpace is null)
        {
            throw new ArgumentNullException(nameof(NameSpace));
        }
        Func<string> filePrefix;
        if (!MapNameSpace2FileName.TryGetValue(NameSpace, out filePrefix))
        {
            throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
        }
        // The path is rebuilt on each call rather than cached.
        return filePrefix.Invoke()!;
    }

    public void WriteProperty(string NameSpace, string value)
    {
        throw new NotSupportedException();
    }

    private static ISettingsFolders _settingsFolders = new SettingsFolders();
}
