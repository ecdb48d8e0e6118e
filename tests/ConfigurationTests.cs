using System;
using System.IO;
using Xunit;
using ZalviRo.Configuration.Common;
using ZalviRo.Interop;

namespace Backend.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void SettingKeyResolvesUnderProgramDataFolder()
        {
            var settings = new Settings();
            string folder = new SettingsFolders().GetRENRINOProgramDataFolder();
            Assert.Equal(Path.Combine(folder, "ZalviRo.OData.Server.config"), settings.GetProperty("zalviro.cndodata.settings.filepath"));
            Assert.Equal(folder, settings.GetProperty("zalviro.leo.path"));
        }

        [Fact]
        public void AesDecryptGivesBackWhatEncryptGave()
        {
            var aes = new DVAES();
            aes.InitializePwdSalt("secret", "un peu de sel");
            string encrypted = aes.Encrypt("Données 42");
            Assert.NotEqual("Données 42", encrypted);
            Assert.Equal("Données 42", aes.Decrypt(encrypted));

            var other = new DVAES();
            other.InitializePwdSalt("other", "un peu de sel");
            Assert.ThrowsAny<Exception>(() => Assert.Equal("Données 42", other.Decrypt(encrypted)));
        }

        [Fact]
        public void Md5OfKnownString()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", new DVHash().GetMD5Hash("abc"));
        }
    }
}
