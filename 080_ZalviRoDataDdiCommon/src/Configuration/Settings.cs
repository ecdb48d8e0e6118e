/*
 * Turns a setting namespace string into a file-system path by looking it up in a static table of
 * INI file names and combining the name with the folder from a shared SettingsFolders instance.
 * For the config directory namespace, GetProperty returns the folder itself. Several namespaces
 * share a file: both aliases namespaces give aliases.ini, and both SQL Server namespaces give
 * ddisql.ini. A null namespace throws ArgumentNullException, and an unlisted one throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.Data.Ddi.Common.Configuration
{
    /// <summary>
    /// Maps setting namespaces to absolute paths under the RENRINO ProgramData folder.
    /// </summary>
    public class Settings : ZalviRo.Configuration.Common.ISettingProperty
    {
        /// <summary>
        /// Maps to null in the table below, so GetProperty returns the folder itself rather than a
        /// file path.
        /// </summary>
        public const string ConfigDirectoryIniNameSpace = "zalviro.data.ddi.config.path";
        public const string AliasesIniNameSpace = "zalviro.data.ddi.aliases.filepath";
        public const string SqlServerIniNameSpace = "zalviro.data.ddi.sqlserver.filepath";
        public const string aliases_ini_NameSpace = "zalviro.data.ddi.aliases.ini";
        public const string ddix2ddi_ini_NameSpace = "zalviro.data.ddi.ddix2ddi.ini";
        public const string ddiodbc_ini_NameSpace = "zalviro.data.ddi.ddiodbc.ini";
        public const string ddisql_ini_NameSpace = "zalviro.data.ddi.ddisql.ini";
        public const string ddidss_ini_NameSpace = "zalviro.data.ddi.ddidss.ini";
        public const string ddiip4_ini_NameSpace = "zalviro.data.ddi.ddiip4.ini";
        public const string ddibigquery_ini_NameSpace = "zalviro.data.ddi.ddibigquery.ini";
        public const string ddim3_ini_NameSpace = "zalviro.data.ddi.ddim3.ini";
        public const string ddibaibuilder_ini_NameSpace = "zalviro.data.ddi.ddibaibuilder.ini";
        public const string ddisalesforce_ini_NameSpace = "zalviro.data.ddi.ddisalesforce.ini";
        public const string ddisap_ini_NameSpace = "zalviro.data.ddi.ddisap.ini";
        public const string ddiwebservices_ini_NameSpace = "zalviro.data.ddi.ddiwebservices.ini";
        public const string ddioledb_ini_NameSpace = "zalviro.data.ddi.ddioledb.ini";
        public const string ddiadomd_ini_NameSpace = "zalviro.data.ddi.ddiadomd.ini";
        public const string ddidic_ini_NameSpace = "zalviro.data.ddi.ddidic.ini";
        public const string ddipowerbi_ini_NameSpace = "zalviro.data.ddi.ddipowerbi.ini";
        public const string ddibuildermodel_ini_NameSpace = "zalviro.data.ddi.ddibuildermodel.ini";

        /// <summary>
        /// The collection initializer calls Add for each pair, so a new constant whose string
        /// equals an existing key would make Add throw and fail type initialization; every key must
        /// be distinct. Values are file names relative to the ProgramData folder.
        /// </summary>
        private static Dictionary<string, string> mapNameSpace2IniFileName
            = new Dictionary<string, string>{{ConfigDirectoryIniNameSpace, null},
                {AliasesIniNameSpace, "aliases.ini"},
                {SqlServerIniNameSpace, "ddisql.ini"},
                {aliases_ini_NameSpace, "aliases.ini"},
                {ddix2ddi_ini_NameSpace, "ddix2ddi.ini"},
                {ddiodbc_ini_NameSpace, "ddiodbc.ini"},
                {ddisql_ini_NameSpace, "ddisql.ini"},
                {ddidss_ini_NameSpace, "ddidss.ini"},
                {ddiip4_ini_NameSpace, "ddiip4.ini"},
                {ddibigquery_ini_NameSpace, "ddibigquery.ini"},
                {ddim3_ini_NameSpace, "ddim3.ini"},
                {ddibaibuilder_ini_NameSpace, "ddibaibuilder.ini"},
                {ddisalesforce_ini_NameSpace, "ddisalesforce.ini"},
                {ddisap_ini_NameSpace, "ddisap.ini"},
                {ddiwebservices_ini_NameSpace, "ddiwebservices.ini"},
                {ddioledb_ini_NameSpace, "ddioledb.ini"},
                {ddiadomd_ini_NameSpace, "ddiadomd.ini"},
                {ddidic_ini_NameSpace, "ddidic.ini"},
                {ddipowerbi_ini_NameSpace, "ddipowerbi.ini"},
                {ddibuildermodel_ini_NameSpace, "ddibuildermodel.ini"}
            };

        /// <summary>
        /// Static, so every Settings instance asks the same SettingsFolders object for the base
        /// folder.
        /// </summary>
        private static ZalviRo.Configuration.Common.ISettingsFolders settingsFolders
            = new ZalviRo.Configuration.Common.SettingsFolders();

        public string GetProperty(string NameSpace)
        {
            // Checked up front so the exception names this parameter before the dictionary lookup
            // is reached.
            if (NameSpace == null)
            {
                throw new ArgumentNullException("NameSpace");
            }//if
            string inifilename = null;
            if(!mapNameSpace2IniFileName.TryGetValue(NameSpace, out inifilename))
            {
                // An unlisted namespace throws rather than falling back to a default path; a
                // misspelled key such as "zalviro.data.ddi.odbc.ini" fails here.
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }
            // Only the config directory namespace has a null file name.
            if (inifilename == null)
            { // returns the own directory
                return settingsFolders.GetRENRINOProgramDataFolder();
            }
            // For example, aliases_ini_NameSpace gives the RENRINO ProgramData folder combined with
            // "aliases.ini".
            return System.IO.Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), inifilename);
        }

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        }
    }
}
