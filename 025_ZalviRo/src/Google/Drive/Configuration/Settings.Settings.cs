/*
 * Turns the Google Drive tokens namespace into the path GoogleDrive\Tokens beneath the folder from
 * GetRENRINOProgramDataFolder. Each map value is a delegate run on every GetProperty call, so the
 * folder is queried again each time and nothing is cached.
 */
using ZalviRo.Configuration.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.Google.Drive.Configuration
{
    internal class Settings : ISettingProperty
    {
        #region Valid Settings

        public const string
            GoogleDriveTokensDirectoryNameSpace = "zalviro.google.drive.tokens.folder";

        /// <summary>
        /// Static initializers run in textual order, but this lambda touches _settingsFolders only
        /// when called, and by then the later field is set.
        /// </summary>
        internal static IDictionary<string, Func<string>> MapNameSpace2FileName =
            new Dictionary<string, Func<string>>
            {
                {GoogleDriveTokensDirectoryNameSpace, () =>  Path.Combine(_settingsFolders.GetRENRINOProgramDataFolder(),"GoogleDrive","Tokens")},
            };

        #endregion 

        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null) throw new ArgumentNullException("NameSpace");

            Func<string> getFileName;
            if (!MapNameSpace2FileName.TryGetValue(NameSpace, out getFileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            return getFileName();
        } // GetProperty

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        } // WriteProperty
        #endregion

        private static ISettingsFolders _settingsFolders = new SettingsFolders();
    } // class Settings
} // namespace ZalviRo.Google.Drive.Configuration
