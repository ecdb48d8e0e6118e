using System;
using System.IO;
using Xunit;
using ZalviRo.Configuration.Common;
using ZalviRo.Configuration.Repositories;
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
        public void ConnectionStringBuildersPutTheInstanceBeforeThePortAndKeepNothingOfAnEarlierBuild()
        {
            var login = new RepositoryParameters { DatabaseType = DatabaseType.SQLServer, OdbcDriverVersion = "2017", Server = "db1", Instance = "A", TCPPort = 1433,
                Database = "sales", AuthenticationMode = AuthenticationMode.Login, UserID = "bob", Password = "secret" };
            var windows = new RepositoryParameters { DatabaseType = DatabaseType.SQLServer, OdbcDriverVersion = "2017", Server = "db2", AuthenticationMode = AuthenticationMode.SSPI_Negotiate };
            // the script option without a script object: the parameters' user and password are taken (Mono has no OLE DB builder)
            var options = GetConnectionStringExOptions.EnableScriptGetConnectInfo;
            foreach (var builder in new IBuildConnectionString[] { new BuildODBCConnectionString { Options = options }, new BuildSqlClientConnectionString { Options = options } })
            {
                string first = builder.BuildConnectionString(login);
                Assert.Contains(@"db1\A,1433", first);
                Assert.Contains("bob", first);
                Assert.Contains("secret", first);
                string second = builder.BuildConnectionString(windows);
                Assert.DoesNotContain("bob", second);
                Assert.DoesNotContain("sales", second);
            }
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
