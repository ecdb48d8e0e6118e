/*
 * Holds the SQL Server DDI settings that come on top of the base DDI configuration: the SQL Server
 * DDI configuration name, the staging database, the caching features and the exceptions to log.
 * ReadConfig and WriteConfig first let the base class handle its own settings, then read or write
 * these four values in the configurationName section of the INI file whose path a subclass returns
 * from GetINI. CopyTo moves the same four values to another instance.
 */
using ZalviRo.Core.Strings;

namespace ZalviRo.TabularData.Ddi.IDdi
{
    public abstract class Config : ZalviRo.Data.Ddi.IDdi.Config<ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni>
    {
        /// <summary>
        /// Path of the INI file that ReadConfig and WriteConfig open, supplied by each concrete
        /// subclass.
        /// </summary>
        protected abstract string GetINI();

        public string SqlServerDdiConfigurationName { get; set; }
        public string StagingDatabase { get; set; }
        public ZalviRo.TabularData.Caching.Provider.CachingFeatures CachingFeatures { get; set; }
        public ExceptionToLog ExceptionsToLog { get; set; }

        /// <summary>
        /// Marks CachingFeatures as a read-only parameter of the given provider configuration;
        /// subclasses can override it to add more names.
        /// </summary>
        protected virtual void AddProviderReadOnlyParameters(ZalviRo.TabularData.Config.IConfiguration providerConfiguration)
        {
            providerConfiguration.ReadOnlyParameters.Add(nameof(CachingFeatures));
        }

        public Config()
            : base()
        {

        }

        public Config(string configurationName)
            : base(configurationName)
        {

        }

        public override void ReadConfig(string configurationName)
        {
            base.ReadConfig(configurationName);
            var ini = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(this.GetINI());

            // The INI key is the literal "SqlServerDDI", not the property name, and WriteConfig
            // uses the same literal, so both must change together.
            this.SqlServerDdiConfigurationName = ini.GetProfileString(configurationName, "SqlServerDDI", "Local SQL Server");
            this.StagingDatabase = ini.GetProfileString(configurationName, nameof(this.StagingDatabase), "ZalviRoWebServices");
            // A missing key falls back to MetadataAndDataDB; the text is parsed by ToEnum with the
            // OR of Zero, Metadata, MetadataAndDataDB and MetadataAndData as its second argument.
            this.CachingFeatures = ini.GetProfileString(configurationName, nameof(this.CachingFeatures), Caching.Provider.CachingFeatures.MetadataAndDataDB.ToString()).ToEnum(Caching.Provider.CachingFeatures.Zero | Caching.Provider.CachingFeatures.Metadata | Caching.Provider.CachingFeatures.MetadataAndDataDB | Caching.Provider.CachingFeatures.MetadataAndData, true, true);
            // A missing key yields "0", which is parsed with the OR of FirstData, NextData and
            // GetData as the second argument.
            this.ExceptionsToLog = ini.GetProfileString(configurationName, nameof(this.ExceptionsToLog), "0").ToEnum(ExceptionToLog.FirstData | ExceptionToLog.NextData | ExceptionToLog.GetData, true, true);
        }

        public override void WriteConfig(string configurationName)
        {
            base.WriteConfig(configurationName);
            // Opens a fresh INI wrapper on the GetINI path after the base class has written its
            // own settings.
            var ini = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(this.GetINI());

            ini.WriteProfileString(configurationName, "SqlServerDDI", this.SqlServerDdiConfigurationName);
            ini.WriteProfileString(configurationName, nameof(this.StagingDatabase), this.StagingDatabase);
            // Enums are written with ToString, which gives the text that ReadConfig parses back
            // with ToEnum.
            ini.WriteProfileString(configurationName, nameof(this.CachingFeatures), this.CachingFeatures.ToString());
            ini.WriteProfileString(configurationName, nameof(this.ExceptionsToLog), this.ExceptionsToLog.ToString());
        }

        /// <summary>
        /// Copies only the four values declared in this class; nothing held by the base
        /// configuration is copied.
        /// </summary>
        public void CopyTo(Config c)
        {
            c.SqlServerDdiConfigurationName = this.SqlServerDdiConfigurationName;
            c.StagingDatabase = this.StagingDatabase;
            c.CachingFeatures = this.CachingFeatures;
            c.ExceptionsToLog = this.ExceptionsToLog;
        }
    }
}
