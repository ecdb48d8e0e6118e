/*
 * Resolves the OneDrive tokens namespace to OneDrive\Tokens under the folder from
 * GetRENRINOProgramDataFolder, computing the path through a delegate in the static map each time
 * GetProperty runs. MapNameSpace2FileName is internal, so code in the same assembly can read the
 * map directly.
 */
using ZalviRo.Configuration.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.MS.OneDrive.Configuration
{
    internal class Settings : ISettingProperty
    {
        #region Valid Settings

        public const string
            MSOneDriveTokensDirectoryNameSpace = "zalviro.ms.onedrive.tokens.folder";

        internal static IDictionary<string, Func<string>> MapNameSpace2FileName =
            new Dictionary<string, Func<string>>
            {
                {MSOneDriveTokensDirectoryNameSpace, () => Path.Combine(_settingsFolders.GetRENRINOProgramDataFolder(),"OneDrive","Tokens")},
            };

        #endregion

        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null) throw new ArgumentNullException("NameSpace");
            Func<string> getFileName;

            if (!MapNameSpace2FileName.TryGetValue(NameSpace, out getFileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            // Invokes the stored lambda, which reads _settingsFolders at this point; with data
            // folder D the result is D\OneDrive\Tokens.
            return getFileName();
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        }
        #endregion

        private static ISettingsFolders _settingsFolders = new SettingsFolders();
    } // class Settings
} // namespace ZalviRo.MS.OneDrive.Configuration
