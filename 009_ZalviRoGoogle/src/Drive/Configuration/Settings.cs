/*
 * Maps a setting namespace to a value built on demand. GetProperty looks the namespace up in
 * MapNameSpace2FileName and calls the stored function, which builds the Google Drive tokens folder
 * path under the program data folder. Writing settings is refused.
 */
using ZalviRo.Configuration.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.Google.Drive.Configuration
{
  class Settings : ISettingProperty
  {
    public const string GoogleDriveTokensDirectoryNameSpace = "zalviro.google.drive.tokens.folder";

    static ISettingsFolders _settingsFolders = new ZalviRo.Configuration.Common.SettingsFolders();

    /// <summary>
    /// To have a chance to implement : WriteProperty, then several object are required
    /// </summary>
    internal static IDictionary<string, Func<string>> MapNameSpace2FileName = new Dictionary<string, Func<string>>()
        {
            { GoogleDriveTokensDirectoryNameSpace, () => { return Path.Combine(_settingsFolders.GetRENRINOProgramDataFolder(), "GoogleDrive", "Tokens"); }}
        };

    public string GetProperty(string NameSpace)
    {
      if (NameSpace == null)
        throw new ArgumentNullException("NameSpace");
      Func<string> filename;
      // An unknown namespace throws KeyNotFoundException instead of returning null.
      if (!MapNameSpace2FileName.TryGetValue(NameSpace, out filename))
        throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
      // The function runs on every call, so the path is rebuilt each time rather than cached.
      return filename();
    }

    public void WriteProperty(string NameSpace, string value)
    {
      throw new NotSupportedException("Writing settings is not supported.");
    }
  }
}
