/*
 * Maps namespace keys for the secure production data export to paths under the folder from
 * GetRENRINOProgramDataFolder. Each key resolves to the export directory or to a .dat file inside
 * it: GetProperty finds the relative path in a static dictionary and joins it onto that folder.
 * There are two key families, long descriptive names and short names based on the file, and
 * matching keys from the two families resolve to the same path. Lookup needs an exact key, and
 * null or unknown keys throw.
 */
using ZalviRo.Configuration.Common;
using System.Collections.Generic;
using System.IO;
using System;

namespace ZalviRo.Secure.Configuration
{
    internal class Settings : ISettingProperty
    {
        /// <summary>
        /// The constant values are the lookup keys and must stay unique, but different constants
        /// may point to the same relative path; DataDomainPathsDatFileNameSpace and
        /// ddp_datNameSpace, for example, both lead to export\ddp.dat.
        /// </summary>
        public const string
            ProdDataDirectoryNameSpace = @"zalviro.secure.prod.data.export.path",
            CompaniesDatFileNameSpace = @"zalviro.secure.prod.data.export.companies.dat.filepath",
            DdiDatFileNameSpace = @"zalviro.secure.prod.data.export.ddi.dat.filepath",
            DataDomainPathsDatFileNameSpace = @"zalviro.secure.prod.data.export.data.domain.paths.dat.filepath",
            MenuLinksDatFileNameSpace = @"zalviro.secure.prod.data.export.menu.links.dat.filepath",
            MenusDatFileNameSpace = @"zalviro.secure.prod.data.export.menus.dat.filepath",
            ModelParametersDatFileNameSpace = @"zalviro.secure.prod.data.export.model.parameters.dat.filepath",
            ModelParametersUserValuesDatFileNameSpace = @"zalviro.secure.prod.data.export.mod.parameters.user.values.dat.filepath",
            ModelParametersValuesDatFileNameSpace = @"zalviro.secure.prod.data.export.model.parameters.values.dat.filepath",
            PasswordsDatFileNameSpace = @"zalviro.secure.prod.data.export.passwords.dat.filepath",
            UserDomainsDatFileNameSpace = @"zalviro.secure.prod.data.export.user.domains.dat.filepath",
            UserDomainsLinksDatFileNameSpace = @"zalviro.secure.prod.data.export.user.domains.links.dat.filepath",
            RightsDatFileNameSpace = @"zalviro.secure.prod.data.export.rights.dat.filepath",
            RightsValuesDatFileNameSpace = @"zalviro.secure.prod.data.export.rights.values.dat.filepath",
            RightsUserValuesDatFileNameSpace = @"zalviro.secure.prod.data.export.rights.user.values.dat.filepath",
            UsersDatFileNameSpace = @"zalviro.secure.prod.data.export.users.dat.filepath",
            companies_datNameSpace = @"zalviro.secure.prod.data.export.companies.dat",
            ddp_datNameSpace = @"zalviro.secure.prod.data.export.ddp.dat",
            ddi_datNameSpace = @"zalviro.secure.prod.data.export.ddi.dat",
            pass_datNameSpace = @"zalviro.secure.prod.data.export.pass.dat",
            udl_datNameSpace = @"zalviro.secure.prod.data.export.udl.dat",
            ud_datNameSpace = @"zalviro.secure.prod.data.export.ud.dat",
            users_datNameSpace = @"zalviro.secure.prod.data.export.users.dat",
            menus_datNameSpace = @"zalviro.secure.prod.data.export.menus.dat",
            menulink_datNameSpace = @"zalviro.secure.prod.data.export.menulink.dat",
            modp_datNameSpace = @"zalviro.secure.prod.data.export.modp.dat",
            modpval_datNameSpace = @"zalviro.secure.prod.data.export.modpval.dat",
            modpUval_datNameSpace = @"zalviro.secure.prod.data.export.modpuval.dat",
            rights_datNameSpace = @"zalviro.secure.prod.data.export.rights.dat",
            rightsval_datNameSpace = @"zalviro.secure.prod.data.export.rightsval.dat",
            rightsUval_datNameSpace = @"zalviro.secure.prod.data.export.rightsuval.dat";

        /// <summary>
        /// Relative paths contain a backslash separator and go to Path.Combine unchanged, so with
        /// data folder D the key CompaniesDatFileNameSpace yields D\export\companies.dat.
        /// ProdDataDirectoryNameSpace maps to export alone and returns the directory D\export, not
        /// a file. The initializer calls Add, so a repeated key throws during static initialization
        /// and makes the type unusable. Any new .dat entry should follow the export\name.dat form
        /// so it lands in the same directory as the rest.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName =
            new Dictionary<string, string>
            {
                { ProdDataDirectoryNameSpace,
                    @"export" },
                { CompaniesDatFileNameSpace,
                    @"export\companies.dat" },
                { DdiDatFileNameSpace,
                    @"export\ddi.dat" },
                { DataDomainPathsDatFileNameSpace,
                    @"export\ddp.dat" },
                { MenuLinksDatFileNameSpace,
                    @"export\menulink.dat" },
                { MenusDatFileNameSpace,
                    @"export\menus.dat" },
                { ModelParametersDatFileNameSpace,
                    @"export\modp.dat" },
                { ModelParametersUserValuesDatFileNameSpace,
                    @"export\modpUval.dat" },
                { ModelParametersValuesDatFileNameSpace,
                    @"export\modpval.dat" },
                { PasswordsDatFileNameSpace,
                    @"export\pass.dat" },
                { UserDomainsDatFileNameSpace,
                    @"export\ud.dat" },
                { UserDomainsLinksDatFileNameSpace,
                    @"export\udl.dat" },
                { RightsDatFileNameSpace,
                    @"export\rights.dat" },
                { RightsValuesDatFileNameSpace,
                    @"export\rightsval.dat" },
                { RightsUserValuesDatFileNameSpace,
                    @"export\rightsuval.dat" },
                { UsersDatFileNameSpace,
                    @"export\users.dat" },
                { companies_datNameSpace,
                    @"export\companies.dat" },
                { ddp_datNameSpace,
                    @"export\ddp.dat" },
                { ddi_datNameSpace,
                    @"export\ddi.dat" },
                { pass_datNameSpace,
                    @"export\pass.dat" },
                { udl_datNameSpace,
                    @"export\udl.dat" },
                { ud_datNameSpace,
                    @"export\ud.dat" },
                { users_datNameSpace,
                    @"export\users.dat" },
                { menus_datNameSpace,
                    @"export\menus.dat" },
                { menulink_datNameSpace,
                    @"export\menulink.dat" },
                { modp_datNameSpace,
                    @"export\modp.dat" },
                { modpval_datNameSpace,
                    @"export\modpval.dat" },
                { modpUval_datNameSpace,
                    @"export\modpUval.dat" },
                { rights_datNameSpace,
                    @"export\rights.dat" },
                { rightsval_datNameSpace,
                    @"export\rightsval.dat" },
                { rightsUval_datNameSpace,
                    @"export\rightsuval.dat" },

            };

        /// <summary>
        /// Created once in static initialization and shared by all instances; the export directory
        /// and every file path resolve beneath its program data folder, so a change in what it
        /// returns moves the whole export set together.
        /// </summary>
        private static ISettingsFolders settingsFolders = new SettingsFolders();

        #region ISettingProperty Members
        public string GetProperty(string NameSpace)
        {
            // The null check runs before the lookup so a null key reports the parameter name
            // instead of reaching the dictionary.
            if (NameSpace == null) throw new ArgumentNullException("NameSpace");
            string iniFileName;
            // Matching is ordinal and case-sensitive, so for example a key spelled with capitals
            // in place of companies_datNameSpace fails and throws KeyNotFoundException with the
            // key in the message.
            if (!mapNameSpace2IniFileName.TryGetValue(NameSpace, out iniFileName))
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            if (iniFileName == null)
                return settingsFolders.GetRENRINOProgramDataFolder();
            else return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), iniFileName);
        } // GetProperty
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotImplementedException();
        } // WriteProperty
        #endregion

    } // class Settings
} // namespace ZalviRo.Secure.Configuration
