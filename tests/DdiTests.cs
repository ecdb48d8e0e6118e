using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalviRo.Data.Ddi.Common;

namespace Backend.Tests
{
    public class DdiTests
    {
        [Fact]
        public void OptionCatalogDescribesTheConnectedGetInfo()
        {
            var info = new Infos().GetInfosInfos.Single(i => i.InfoName == GetInfoEnum.MI_GETINFO_CONNECTED.ToString() && i.DdiId == DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT);
            Assert.Equal(typeof(bool), info.Type);
            Assert.Contains("connected", info.Comment);
        }

        [Fact]
        public void DriverConfigurationIsWrittenToItsIniAndReadBack()
        {
            Directory.CreateDirectory(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder());
            string name = "Test" + Guid.NewGuid().ToString("N");
            var written = new ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.Config
            {
                StagingDatabase = "Staging1",
                SqlServerDdiConfigurationName = "Local SQLite",
                CachingFeatures = ZalviRo.TabularData.Caching.Provider.CachingFeatures.Metadata,
                ProviderConfiguration = new ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.ProviderConfiguration(ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.Config.INI, name)
            };
            written.WriteConfig(name);

            var read = new ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.Config();
            read.SetConfigurationName(name);
            Assert.Equal("Staging1", read.StagingDatabase);
            Assert.Equal("Local SQLite", read.SqlServerDdiConfigurationName);
            Assert.Equal(ZalviRo.TabularData.Caching.Provider.CachingFeatures.Metadata, read.CachingFeatures);
        }
    }
}
