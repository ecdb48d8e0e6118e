/*
 * Resolves setting keys for exported production data files to full paths under the program data
 * folder. Each public key constant maps, through a static dictionary, to a path relative to that
 * folder. GetProperty joins the folder obtained from SettingsFolders with that relative part.
 * Every write attempt throws, so the settings are read-only.
 */
namespace ZalviRo.Secure.Configuration
{
    using System;
    using System.Collections.Generic;
    using ZalviRo.Configuration.Common;

    public class Settings : ISettingProperty
    {

        /// <summary>
        /// Long-form keys. Each names a .dat file, except the first, which names the export
        /// directory itself.
        /// </summary>
        public const string ProdDataDirectoryNameSpace = "zalviro.secure.prod.data.export.path";
        public const string CompaniesDatFileNameSpace = "zalviro.secure.prod.data.export.companies.dat.filepath";
        public const string DdiDatFileNameSpace = "zalviro.secure.prod.data.export.ddi.dat.filepath";
        public const string DataDomainPathsDatFileNameSpace = "zalviro.secure.prod.data.export.data.domain.paths.dat.filepath";
        public const string MenuLinksDatFileNameSpace = "zalviro.secure.prod.data.export.menu.links.dat.filepath";
        public const string MenusDatFileNameSpace = "zalviro.secure.prod.data.export.menus.dat.filepath";
        public const string ModelParametersDatFileNameSpace = "zalviro.secure.prod.data.export.model.parameters.dat.filepath";
        public const string ModelParametersUserValuesDatFileNameSpace = "zalviro.secure.prod.data.export.mod.parameters.user.values.dat.filepath";
        public const string ModelParametersValuesDatFileNameSpace = "zalviro.secure.prod.data.export.model.parameters.values.dat.filepath";
        public const string PasswordsDatFileNameSpace = "zalviro.secure.prod.data.export.passwords.dat.filepath";
        public const string UserDomainsDatFileNameSpace = "zalviro.secure.prod.data.export.user.domains.dat.filepath";
        public const string UserDomainsLinksDatFileNameSpace = "zalviro.secure.prod.data.export.user.domains.links.dat.filepath";
        public const string RightsDatFileNameSpace = "zalviro.secure.prod.data.export.rights.dat.filepath";
        public const string RightsValuesDatFileNameSpace = "zalviro.secure.prod.data.export.rights.values.dat.filepath";
        public const string RightsUserValuesDatFileNameSpace = "zalviro.secure.prod.data.export.rights.user.values.dat.filepath";
        public const string UsersDatFileNameSpace = "zalviro.secure.prod.data.export.users.dat.filepath";
        public const string companies_datNameSpace = "zalviro.secure.prod.data.export.companies.dat";
        public const string ddp_datNameSpace = "zalviro.secure.prod.data.export.ddp.dat";
        public const string ddi_datNameSpace = "zalviro.secure.prod.data.export.ddi.dat";
        public const string pass_datNameSpace = "zalviro.secure.prod.data.export.pass.dat";
        public const string udl_datNameSpace = "zalviro.secure.prod.data.export.udl.dat";
        public const string ud_datNameSpace = "zalviro.secure.prod.data.export.ud.dat";
        public const string users_datNameSpace = "zalviro.secure.prod.data.export.users.dat";
        public const string menus_datNameSpace = "zalviro.secure.prod.data.export.menus.dat";
        public const string menulink_datNameSpace = "zalviro.secure.prod.data.export.menulink.dat";
        public const string modp_datNameSpace = "zalviro.secure.prod.data.export.modp.dat";
        public const string modpval_datNameSpace = "zalviro.secure.prod.data.export.modpval.dat";
        public const string modpUval_datNameSpace = "zalviro.secure.prod.data.export.modpuval.dat";
        public const string rights_datNameSpace = "zalviro.secure.prod.data.export.rights.dat";
        public const string rightsval_datNameSpace = "zalviro.secure.prod.data.export.rightsval.dat";
        public const string rightsUval_datNameSpace = "zalviro.secure.prod.data.export.rightsuval.dat";

        /// <summary>
        /// Static and shared by all instances. Keys are matched with the default case-sensitive
        /// ordinal comparer, so a key differing only in case is not found. The relative paths are
        /// written with backslash separators.
        /// </summary>
        private static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>{
            { ProdDataDirectoryNameSpace , "export"},
            { CompaniesDatFileNameSpace , "export\\companies.dat"},
            { DdiDatFileNameSpace , "export\\ddi.dat"},
            { DataDomainPathsDatFileNameSpace , "export\\ddp.dat"},
            { MenuLinksDatFileNameSpace , "export\\menulink.dat"},
            { MenusDatFileNameSpace , "export\\menus.dat"},
            { ModelParametersDatFileNameSpace , "export\\modp.dat"},
            { ModelParametersUserValuesDatFileNameSpace , "export\\modpUval.dat"},
            { ModelParametersValuesDatFileNameSpace , "export\\modpval.dat"},
            { PasswordsDatFileNameSpace , "export\\pass.dat"},
            { UserDomainsDatFileNameSpace , "export\\ud.dat"},
            { UserDomainsLinksDatFileNameSpace , "export\\udl.dat"},
            { RightsDatFileNameSpace , "export\\rights.dat"},
            { RightsValuesDatFileNameSpace , "export\\rightsval.dat"},
            { RightsUserValuesDatFileNameSpace , "export\\rightsuval.dat"},
            { UsersDatFileNameSpace , "export\\users.dat"},
            { companies_datNameSpace , "export\\companies.dat"},
            { ddp_datNameSpace , "export\\ddp.dat"},
            { ddi_datNameSpace , "export\\ddi.dat"},
            { pass_datNameSpace , "export\\pass.dat"},
            { udl_datNameSpace , "export\\udl.dat"},
            { ud_datNameSpace , "export\\ud.dat"},
            { users_datNameSpace , "export\\users.dat"},
            { menus_datNameSpace , "export\\menus.dat"},
            { menulink_datNameSpace , "export\\menulink.dat"},
            { modp_datNameSpace , "export\\modp.dat"},
            { modpval_datNameSpace , "export\\modpval.dat"},
            { modpUval_datNameSpace , "export\\modpUval.dat"},
            { rights_datNameSpace , "export\\rights.dat"},
            { rightsval_datNameSpace , "export\\rightsval.dat"},
            { rightsUval_datNameSpace , "export\\rightsuval.dat"},
        };
        /// <summary>
        /// A single static instance is created with the class and shared by every Settings object.
        /// GetProperty asks it for the base folder on each call rather than caching the path.
        /// </summary>
        private static ISettingsFolders settingsFolders = new SettingsFolders();

        /// <summary>
        /// Turns a key into an absolute path. A null or unknown key throws instead of returning
        /// null, so callers must pass one of the constants above.
        /// </summary>
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
            {
                throw new ArgumentNullException(nameof(NameSpace));
            }

            string iniFileName = null;
            // An unmatched key, including one that differs only in case, throws
            // KeyNotFoundException with the key in its message.
            if (!mapNameSpace2IniFileName.TryGetValue(NameSpace, out iniFileName))
            {
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }

            // For DdiDatFileNameSpace this gives Path.Combine(folder, "export\ddi.dat"), that is
            // folder\export\ddi.dat; for ProdDataDirectoryNameSpace it gives folder\export.
            // Path.Combine returns the second part alone when that part is rooted, so mapped
            // values must stay relative.
            return (iniFileName == null) ? settingsFolders.GetRENRINOProgramDataFolder() : System.IO.Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), iniFileName);
        }

        public void WriteProperty(string NameSpace, string value)
        {
            // Every call throws NotSupportedException, so paths can only be read. Changing one
            // means editing mapNameSpace2IniFileName.
            throw new NotSupportedException();
        }
    }
}
