/*
 * Resolves the wizard's install file, base XML folder, task pack, SQL script and sample log keys
 * to absolute paths under the QUAVEVIO program data folder. GetProperty validates the key against
 * a static, case-sensitive table, joins the entry to the folder fetched on that call, and
 * normalises the result with Path.GetFullPath. WriteProperty always throws, so the table is the
 * only source of these paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalviRo.Configuration.Common;

namespace ZalviRo.QUAVEVIO.Wizard.Configuration
{
    /// <summary>
    /// Resolves the wizard's named keys to absolute paths under the QUAVEVIO program data folder. It is
    /// read-only, and the key must match a constant exactly, with the same case.
    /// </summary>
    class Settings: ISettingProperty
    {
        public const string CnDNSIInstallFileNameSpace = "zalviro.quavevio.wizard.install.filepath";
        public const string CnDNSIBaseXMLFolderNameSpace = "zalviro.quavevio.wizard.basexml.folderpath";
        public const string CnDNSIPackD7TasksFileNameSpace = "zalviro.quavevio.wizard.pack_d7tasks.filepath";

        //.\sql files
        public const string CnDNSISqlDatasetDemoNameSpace = "zalviro.quavevio.wizard.sql.datasetdemo.filepath";
        public const string CnDNSISqlGalbeZoSQLServerNameSpace = "zalviro.quavevio.wizard.sql.galbezo.sqlserver.filepath";
        public const string CnDNSISqlSQLServerNameSpace = "zalviro.quavevio.wizard.sql.sqlserver.filepath";
        public const string CnDNSISqlGlobalViewsSQLServerNameSpace = "zalviro.quavevio.wizard.sql.globalviews.sqlserver.filepath";
        public const string CnDNSISqlSecureDBNameSpace = "zalviro.quavevio.wizard.sql.securedb.filepath";
        public const string CnDNSISqlLocalNameSpace = "zalviro.quavevio.wizard.sql.local.filepath";
        public const string CnDNSISqlLogErrorNameSpace = "zalviro.quavevio.wizard.sql.logerror.filepath";
        public const string CnDNSISqlXmlNameSpace = "zalviro.quavevio.wizard.cndnsi.sql.xml.filepath";

        /// <summary>
        /// This key names a folder of sample logs rather than a single file.
        /// </summary>
        public const string CnDNSISampleLogsNameSpace = "zalviro.quavevio.wizard.sample.logs.path";

        /// <summary>
        /// The values are relative to the QUAVEVIO program data folder. Entries starting with ".\" point
        /// into subfolders such as sql and logs, and no entry is null.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>()
        {
            {CnDNSIInstallFileNameSpace, @"install.xml"},
            {CnDNSIBaseXMLFolderNameSpace, @"basexml"},
            {CnDNSIPackD7TasksFileNameSpace, @"Pack-d7Task.xml"},

            {CnDNSISqlDatasetDemoNameSpace, @".\sql\DataSetDemo.sql.xml"},
            {CnDNSISqlGalbeZoSQLServerNameSpace, @".\sql\galbezo.sqlserver.xml"},
            {CnDNSISqlSQLServerNameSpace, @".\sql\sqlserver.xml"},
            {CnDNSISqlGlobalViewsSQLServerNameSpace, @".\sql\globalviews.sqlserver.xml"},
            {CnDNSISqlSecureDBNameSpace, @".\sql\nrsecuredb.sql.xml"},
            {CnDNSISqlLocalNameSpace, @".\sql\sqlserver.local.sql"},
            {CnDNSISqlLogErrorNameSpace, @".\sql\logerror.xml"},
            {CnDNSISqlXmlNameSpace, @".\sql\zalviroQUAVEVIO.sql.xml"},

            {CnDNSISampleLogsNameSpace, @".\logs"},
        };

        /// <summary>
        /// Shared across instances. The folder is requested again on every call rather than kept
        /// here.
        /// </summary>
        private static ISettingsFolders settingsFolders = new SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
                throw new ArgumentNullException("NameSpace");

            string FileName = null;

            // The key has to equal a constant exactly, so any other text, including a differently
            // cased one, throws.
            if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            // GetFullPath removes the .\ segment and makes the path absolute. With a data folder
            // D:\pd, the SQL local key gives D:\pd\.\sql\sqlserver.local.sql from Combine and
            // D:\pd\sql\sqlserver.local.sql after normalising. A relative folder would be resolved
            // against the process's current directory.
            return Path.GetFullPath(Path.Combine(settingsFolders.GetQUAVEVIOProgramDataFolder(), FileName));
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }

    }
}
