/*
 * Maps DDI setting namespace keys to locations under the folder from GetRENRINOProgramDataFolder.
 * GetProperty checks the key, looks up a relative ini file name in a static dictionary and joins
 * it onto that folder; the one key mapped to null yields the folder itself. Several keys share a
 * target: AliasesIniNameSpace and aliases_ini_NameSpace both give aliases.ini, and
 * SqlServerIniNameSpace and ddisql_ini_NameSpace both give ddisql.ini.
 */
using ZalviRo.Configuration.Common;
using System.Collections.Generic;
using System.IO;
using System;

namespace ZalviRo.Data.Ddi.Common.Configuration
{
    internal class Settings : ISettingProperty
    {
        public const string
            ConfigDirectoryIniNameSpace = "zalviro.data.ddi.config.path",
            AliasesIniNameSpace = "zalviro.data.ddi.aliases.filepath",
            SqlServerIniNameSpace = "zalviro.data.ddi.sqlserver.filepath",
            aliases_ini_NameSpace = @"zalviro.data.ddi.aliases.ini",
            ddix2ddi_ini_NameSpace = @"zalviro.data.ddi.ddix2ddi.ini",
            ddiodbc_ini_NameSpace = @"zalviro.data.ddi.ddiodbc.ini",
            ddisql_ini_NameSpace = @"zalviro.data.ddi.ddisql.ini",
            ddidss_ini_NameSpace = "zalviro.data.ddi.ddidss.ini",
            ddiip4_ini_NameSpace = "zalviro.data.ddi.ddiip4.ini",
            ddibigquery_ini_NameSpace = "zalviro.data.ddi.ddibigquery.ini",
            ddim3_ini_NameSpace = "zalviro.data.ddi.ddim3.ini",
            ddibaibuilder_ini_NameSpace = "zalviro.data.ddi.ddibaibuilder.ini",
            ddisalesforce_ini_NameSpace = "zalviro.data.ddi.ddisalesforce.ini",
            ddisap_ini_NameSpace = "zalviro.data.ddi.ddisap.ini",
            ddiwebservices_ini_NameSpace = "zalviro.data.ddi.ddiwebservices.ini",
            ddioledb_ini_NameSpace = "zalviro.data.ddi.ddioledb.ini",
            ddiadomd_ini_NameSpace = "zalviro.data.ddi.ddiadomd.ini",
            ddidic_ini_NameSpace = "zalviro.data.ddi.ddidic.ini",
            ddipowerbi_ini_NameSpace = "zalviro.data.ddi.ddipowerbi.ini",
            ddibuildermodel_ini_NameSpace = "zalviro.data.ddi.ddibuildermodel.ini";

        /// <summary>
        /// The collection initializer calls Add, so listing the same key twice throws during static
        /// initialization and leaves the class unusable; two different keys with the same file name
        /// are allowed.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName =
            new Dictionary<string, string>
            {
                { ConfigDirectoryIniNameSpace,  null },
                { AliasesIniNameSpace,  @"aliases.ini" },
                { SqlServerIniNameSpace,  @"ddisql.ini" },
                { aliases_ini_NameSpace,  @"aliases.ini" },
                { ddix2ddi_ini_NameSpace,  @"ddix2ddi.ini" },
                { ddiodbc_ini_NameSpace,  @"ddiodbc.ini" },
                { ddisql_ini_NameSpace,  @"ddisql.ini" },
                { ddidss_ini_NameSpace,  @"ddidss.ini" },
                { ddiip4_ini_NameSpace,  @"ddiip4.ini" },
                { ddibigquery_ini_NameSpace,  @"ddibigquery.ini" },
                { ddim3_ini_NameSpace,  @"ddim3.ini" },
                { ddibaibuilder_ini_NameSpace,  @"ddibaibuilder.ini" },
                { ddisalesforce_ini_NameSpace,  @"ddisalesforce.ini" },
                { ddisap_ini_NameSpace,  @"ddisap.ini" },
                { ddiwebservices_ini_NameSpace,  @"ddiwebservices.ini" },
                { ddioledb_ini_NameSpace,  @"ddioledb.ini" },
                { ddiadomd_ini_NameSpace,  @"ddiadomd.ini" },
                { ddidic_ini_NameSpace,  @"ddidic.ini" },
                { ddipowerbi_ini_NameSpace,  @"ddipowerbi.ini" },
                { ddibuildermodel_ini_NameSpace,  @"ddibuildermodel.ini" },
            };
        /// <summary>
        /// Created once during static initialization and shared by all instances; every path this
        /// class returns is rooted at its program data folder.
        /// </summary>
        private static ISettingsFolders settingsFolders = new SettingsFolders();


        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null) throw new ArgumentNullException("NameSpace");
            string iniFileName;
            // TryGetValue uses the default ordinal, case-sensitive comparer, so keys must match
            // the constants exactly; a miss throws KeyNotFoundException naming the key.
            if (!mapNameSpace2IniFileName.TryGetValue(NameSpace, out iniFileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

            // A null entry, which only ConfigDirectoryIniNameSpace has, means the key names the
            // directory itself: with data folder D it returns D, while ddiodbc_ini_NameSpace
            // returns D\ddiodbc.ini through Path.Combine.
            if (iniFileName == null)
                return settingsFolders.GetRENRINOProgramDataFolder();
            else
                return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), iniFileName);
        } // GetProperty

        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        } // WriteProperty
        #endregion
    } // class Settings
} // namespace ZalviRo.Data.Ddi.Common.Configuration
