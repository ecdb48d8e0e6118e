/*
 * Resolves the single Dropbox tokens namespace to the folder path Dropbox\Tokens under the folder
 * from GetRENRINOProgramDataFolder. Values in the static map are delegates, so the path is
 * computed on each GetProperty call and is not stored once.
 */
using ZalviRo.Configuration.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.Dropbox.Configuration
{
    internal class Settings : ISettingProperty
    {
        #region Valid Settings

        public const string
            DropboxTokensDirectoryNameSpace = "zalviro.dropbox.tokens.folder";

        /// <summary>
        /// The lambda reads _settingsFolders only when invoked, so declaring and initializing that
        /// field after this map causes no problem.
        /// </summary>
        internal static IDictionary<string, Func<string>> MapNameSpace2FileName =
            new Dictionary<string, Func<string>>
            {
                {DropboxTokensDirectoryNameSpace, () => Path.Combine(_settingsFolders.GetRENRINOProgramDataFolder(),"Dropbox","Tokens")},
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
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        }

        #endregion

        private static ISettingsFolders _settingsFolders = new SettingsFolders();
    } // class Settings
} // namespace ZalviRo.Dropbox.Configuration
