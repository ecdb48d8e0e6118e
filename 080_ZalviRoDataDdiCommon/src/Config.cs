using System.IO;
using ZalviRo.Configuration;

namespace ZalviRo.Data.Ddi.Common
{
    #region IDDI Configuration Class

    /// <summary>
    /// Class to handle Ini File for ddi options
    /// </summary>
    public class Config
    {
        #region Constants

        public const string DEFAULT_SOURCES_INFOS_INI_FILE = "aliases.ini";

        // Groups
        public const string SourcesAlias = "Sources_Alias";
        public const string General = "General";
        
        // Options
        public const string PathPublic = "PathPublic";
        public const string SecureMode = "SecureMode";
        public const string EPO = "EPO";   

         
        // common options
        public const string DDIId = "DDI_Id";

        // options
        public const string UseWindowsProcess = "UseWP";
        public const string RunInServerProcess = "NoProcess";

        // enum SecuredConfig = builtin, integrate, SQLServer, Oracle, Informix, Udf
        public const string SecuredConfiguration = "Secured";
        public const string NtAuthReq = "NtAuthReq";
        public const string UseCnxCache = "UseCnxCache";
        public const string MaxCnxInCache = "MaxCnxInCache";
        public const string MaxConcurrentCnx = "MaxSimultaneousCnx";

        public const string EDO = "EDO";

        public const string DefaultModelDirectory = "DefaultModelPath";
        public const string DefaultModelFilePath = "DefaultModelFile";

        // webservice COM provider ProgId
        public const string webservice_com_provider = "ZalviRo.Web.Services.Client.Data.Ddi.IDdi.DdiX";
        public const string _64bit_com_provider = "D7ConnectionCacheServerSXD.Ddiwow64ProviderXO.1";
        public const string adomd_com_provider = "ZalviRo.Data.Ddi.IDdi.AdoMD.DdiX";
        public const string oledb_com_provider = "ZalviRo.Data.Ddi.IDdi.OleDb.DdiX";
        public const string sap_com_provider = "ZalviRo.Sap.Client.Data.Ddi.IDdi.DdiX";

        #endregion

        #region Ini file management & Data conversion

        // :WARNING: this variable is not read only to support change of inifile on the fly
        private IReadWriteConfig ini;
        private Configs configs = null;
        public Configs Configs
        {
            get { return configs; }
        }

        public Config()
        {
            ini = ReadWriteConfigBase.GetDdiIReadWriteConfig();
        }

        public Config(IReadWriteConfig ini)
        {
            this.ini = ini;
        }

        #endregion

        #region Private attributs

        private string iniName = Config.DEFAULT_SOURCES_INFOS_INI_FILE;

        #endregion

        #region Methods

        public void Load()
        {
            configs = new Configs();
            // read alias section
            this.ini.ReadSection(Config.SourcesAlias);
            int i = 1;
            while (true)
            {
                string alias = this.ini.GetProfileString(SourcesAlias, i.ToString(), string.Empty);
                if (alias == string.Empty)
                    break;
                configs[alias] = OneSourceConfiguration.LoadConfig(ini, alias);
                i += 1;
            }
        }
        #endregion

    }
    #endregion
}
