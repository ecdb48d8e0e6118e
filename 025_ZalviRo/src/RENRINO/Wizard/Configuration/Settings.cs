/*
 * Resolves RENRINO wizard keys, including the SQL configuration files, the install file and the
 * samples folder, to paths under the RENRINO program data folder. The base XML key is resolved
 * under the QUAVEVIO folder instead. GetProperty handles that key first, then applies the usual
 * null check, table lookup and join. The directory key's null entry returns the bare RENRINO
 * folder.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Configuration.Common;
using System.IO;
using ZalviRo;

namespace ZalviRo.RENRINO.Wizard.Configuration
{
    /// <summary>
    /// Maps RENRINO wizard keys to paths under the RENRINO program data folder. One key resolves under the
    /// QUAVEVIO folder instead.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string ConfigDirectoryNameSpace = "zalviro.renrino.wizard.path";
        public const string vInstallCfgFileNameSpace = "zalviro.renrino.wizard.vinstall.filepath";
        public const string CnDBAISqlCfgFileNameSpace = "zalviro.renrino.wizard.sql.cndbai.filepath";
        public const string CnDNSISqlCfgFileNameSpace = "zalviro.renrino.wizard.sql.cndnsi.filepath";
        public const string ZalviRoDemoSqlCfgFileNameSpace = "zalviro.renrino.wizard.sql.cnddemo.filepath";
        public const string ZalviRoDesktopSqlCfgFileNameSpace = "zalviro.renrino.wizard.sql.cnddesktop.filepath";
        public const string QUAVEVIOBaseXmlConfigDirectoryNameSpace = "zalviro.renrino.wizard.quavevio.basexml.path";
        public const string SamplesSourceNameSpace = "zalviro.renrino.wizard.samples.source.path";
        public const string CnDODataSqlCfgFileNameSpace = "zalviro.renrino.wizard.sql.cndodata.filepath";

        /// <summary>
        /// The base XML key is absent from this table because it is answered before any lookup.
        /// ConfigDirectoryNameSpace maps to null and stands for the folder itself.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>()
        {
            {ConfigDirectoryNameSpace, null},
            {vInstallCfgFileNameSpace, @"vInstall.xml"},
            {CnDBAISqlCfgFileNameSpace, @".\sql\CnDBAI.sql.xml"},
            {CnDNSISqlCfgFileNameSpace, @".\sql\CnDNSI_RENRINOAudit.sql.xml"},
            {ZalviRoDemoSqlCfgFileNameSpace, @".\sql\ZalviRoDemo.sql.xml"},
            {ZalviRoDesktopSqlCfgFileNameSpace, @".\sql\ZalviRoDesktop.sql.xml"},
            {SamplesSourceNameSpace, @".\samples"},            
            {CnDODataSqlCfgFileNameSpace, @".\sql\CnDOData.sql.xml"}
        };

        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            // the BaseXML folder lives under the QUAVEVIO program data folder, not the RENRINO one
            if (NameSpace == QUAVEVIOBaseXmlConfigDirectoryNameSpace)
            {
                // Uses a literal basexml folder name rather than any table entry, for example
                // D:\pd\basexml.
                return Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), "basexml");
            }
            // A null key skips the branch above, because comparing null with the constant is
            // false, and is rejected here.
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string FileName = null;

            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            if (FileName == null)
                return settingsFolders.GetRENRINOProgramDataFolder();

            // Entries keep their .\ prefix after Combine; for example, D:\rd\.\sql\CnDBAI.sql.xml,
            // and the samples key gives D:\rd\.\samples.
            return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), FileName);
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}
