using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using ZalviRo.Data.Ddi.Common;
using BuilderDdi = ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi;

namespace Backend.Tests
{
    /// <summary>
    /// The DDI layer. A report project over SQLite (customers of FR, orders) is the input; its driver
    /// configuration is a section of the driver's INI in the product's settings folder, which each test
    /// takes out again. The staging database is the connectionStrings entry DdiTestsStaging of
    /// the tests' App.config (SQLite).
    /// </summary>
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class DdiTests : IDisposable
    {
        const string Join = "SELECT c.\"id\", c.\"name\", o.\"customer_id\", o.\"amount\" FROM \"SALES\".\"Customers\" c, \"SALES\".\"Orders\" o WHERE c.\"id\" = o.\"customer_id\"";
        readonly string _dir = Path.Combine(Path.GetTempPath(), "ddi-" + Guid.NewGuid().ToString("N"));
        readonly string _name = "Test" + Guid.NewGuid().ToString("N");

        public DdiTests()
        {
            string settings = new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder();
            Directory.CreateDirectory(settings);

            Directory.CreateDirectory(_dir);
            SqliteFile.Execute(Path.Combine(_dir, "sales.db"),
                "CREATE TABLE customer(id INTEGER, name TEXT, country TEXT);" +
                "INSERT INTO customer VALUES (1,'Ada','FR'),(2,'Bob','US'),(3,'Cyd','FR');" +
                "CREATE TABLE orders(id INTEGER, customer_id INTEGER, amount REAL);" +
                "INSERT INTO orders VALUES (10,1,12.5),(11,2,8),(12,3,4.25);");
            File.WriteAllText(Path.Combine(_dir, "sales.xml"),
                "<project database=\"sales.db\">" +
                "<query name=\"Customers\"><sql>SELECT id, name FROM customer WHERE country = @country</sql>" +
                "<parameter name=\"country\" type=\"string\">FR</parameter>" +
                "<column name=\"id\" type=\"long\"/><column name=\"name\" type=\"string\" length=\"20\"/></query>" +
                "<query name=\"Orders\"><sql>SELECT id, customer_id, amount FROM orders</sql>" +
                "<column name=\"id\" type=\"long\"/><column name=\"customer_id\" type=\"long\"/><column name=\"amount\" type=\"double\"/></query></project>");
            var ini = new ReadWriteConfigWithIni(BuilderDdi.Config.INI);
            ini.WriteProfileString(_name, "Projects", "SALES|" + Path.Combine(_dir, "sales.xml"));
            ini.WriteProfileString(_name, "CachingFeatures", "Zero");
            ini.WriteProfileString(_name, "SqlServerDDI", StagingInfo.ConnectionName);
            ini.WriteProfileString(_name, "StagingDatabase", "main");
            ini.WriteProfileString(_name, "DisableAutomaticImpersonationAccordingToCurrentUser", "1");
        }

        /// <summary>
        /// Takes out this test's sections only: test runs side by side on this machine share these INIs, and writing
        /// back the bytes found at the start dropped the sections of another run's test while it ran.
        /// </summary>
        public void Dispose()
        {
            var ini = new ZalviRo.Configuration.Common.Ini();
            foreach (string section in new[] { _name, _name + "W", _name + "C" })
                ini.RemoveSection(section, BuilderDdi.Config.INI);
            ini.RemoveSection(_name, ZalviRo.Data.Ddi.IDdi.BuilderModel.Config.INI);
            foreach (string file in new[] { BuilderDdi.Config.INI, ZalviRo.Data.Ddi.IDdi.BuilderModel.Config.INI })
                if (ini.ReadSections(file).Length == 0)
                    File.Delete(Path.Combine(ini.PrivatePath, file));
            Directory.Delete(_dir, true);
        }

        /// <summary>The staging database as 049 gives it to the SQL layer.</summary>
        class StagingInfo : ZalviRo.TabularData.Ddi.IDdi.ISqlServerConnectionProviderConnectionInfo
        {
            public const string ConnectionName = "DdiTestsStaging";
            public string GetSqlServerDdiConfigurationName() { return ConnectionName; }
            public string GetSqlServerUser() { return null; }
            public System.Security.SecureString GetSqlServerPassword() { return null; }
            public string GetStagingDatabase() { return "main"; }
        }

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
            string name = _name + "W";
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
    
        /// <summary>
        /// Runs the staged queries in an AppDomain of their own, on the test assembly's configuration
        /// (its connectionStrings): a test of a site makes this domain a hosted one, whose configuration
        /// is the site's.
        /// </summary>
        static T InOwnDomain<T>(Func<Staging, T> body)
        {
            AppDomain domain = TestDomain.Create("DdiTests");
            try
            {
                return body((Staging)domain.CreateInstanceAndUnwrap(typeof(Staging).Assembly.FullName, typeof(Staging).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class Staging : MarshalByRefObject
        {
            /// <summary>
            /// An error of this domain as the test's domain gets it: the product's exceptions are not serializable, and
            /// one that cannot cross would hide the real error behind a SerializationException.
            /// </summary>
            static Exception Crossing(Exception e)
            {
                return new Exception(e.ToString());
            }

            /// <summary>The row count of each staged table the final SQL names, and that SQL.</summary>
            public int[] StagedRowCounts(string name, string sql, out string finalSql)
            {
                try
                {
                    var providerProvider = new ZalviRo.RENRINO.Builder.Client.TabularData.Provider.ProviderProvider
                    {
                        CachingFeatures = ZalviRo.TabularData.Caching.Provider.CachingFeatures.Zero,
                        DisableAutomaticImpersonationAccordingToCurrentUser = true
                    };
                    var configuration = new BuilderDdi.ProviderConfiguration(BuilderDdi.Config.INI, name);
                    configuration.Load();
                    using (var provider = providerProvider.GetProvider(configuration,
                        new ZalviRo.TabularData.Credentials.CredentialsProvider(new ZalviRo.TabularData.Credentials.Credentials()), true))
                    using (var staging = new ZalviRo.TabularData.Ddi.IDdi.DbConnectionProvider(new StagingInfo()))
                    using (var parsed = new ZalviRo.TabularData.Sql.TabularDataSqlProvider().Parse(sql))
                    using (var executed = parsed.Execute(provider, staging))
                    {
                        string final = finalSql = executed.GetFinalSql(staging);
                        var staged = new List<string>();
                        using (var cmd = staging.GetConnection().CreateCommand())
                        {
                            cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
                            using (var reader = cmd.ExecuteReader())
                                while (reader.Read())
                                    staged.Add(reader.GetString(0));
                        }
                        return staged.Where(t => final.Contains(t)).Select(t =>
                        {
                            using (var cmd = staging.GetConnection().CreateCommand())
                            {
                                cmd.CommandText = "SELECT COUNT(*) FROM [" + t + "]";
                                return Convert.ToInt32(cmd.ExecuteScalar());
                            }
                        }).OrderBy(n => n).ToArray();
                    }
                }
                catch (Exception e) { throw Crossing(e); }
            }

            /// <summary>Fields 2 and 4 of each row of the query, through the driver's IDdi.</summary>
            public string[] DriverRows(string name, string sql)
            {
                try
                {
                    DDIXLib.IDdi ddi = new BuilderDdi.DdiX();
                    ddi.SetQuietMode(true);
                    ddi.Connect(name, "", "");
                    try
                    {
                        var rows = new List<string>();
                        for (bool more = ddi.FirstData(sql); more; more = ddi.NextData())
                            rows.Add(ddi.GetData(2) + " " + ddi.GetData(4));
                        return rows.ToArray();
                    }
                    finally
                    {
                        ddi.Disconnect();
                    }
                }
                catch (Exception e) { throw Crossing(e); }
            }

            /// <summary>
            /// The builder-model driver (107) over a project whose queries read a table of the
            /// staging database: its table list, then fields 1 and 2 of the rows of the SQL.
            /// </summary>
            public string[] BuilderModelRows(string name, string projectFile, string sql, out string[] tables)
            {
                try
                {
                    ModelTable(name);
                    DDIXLib.IDdi ddi = new ZalviRo.Data.Ddi.IDdi.BuilderModel.DdiX();
                    ddi.Connect(name, "", "");
                    try
                    {
                        var list = new List<string>();
                        int count = ddi.FirstTable("%");
                        for (int i = 0; i < count; i++, ddi.NextData())
                            list.Add(ddi.GetData(1));
                        tables = list.ToArray();
                        ddi.AbortIntegration();
                        var rows = new List<string>();
                        for (bool more = ddi.FirstData(sql); more; more = ddi.NextData())
                            rows.Add(ddi.GetData(1) + " " + ddi.GetData(2));
                        return rows.ToArray();
                    }
                    finally
                    {
                        ddi.Disconnect();
                    }
                }
                catch (Exception e) { throw Crossing(e); }
            }

            /// <summary>The table the model's queries read, in the staging database: rows (10, 12.5), (11, 8).</summary>
            static void ModelTable(string name)
            {
                var staging = System.Configuration.ConfigurationManager.ConnectionStrings[StagingInfo.ConnectionName];
                using (var cnx = System.Data.Common.DbProviderFactories.GetFactory(staging.ProviderName).CreateConnection())
                {
                    cnx.ConnectionString = staging.ConnectionString;
                    cnx.Open();
                    using (var cmd = cnx.CreateCommand())
                    {
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS model_" + name + "(id INTEGER, amount REAL);" +
                                          "INSERT INTO model_" + name + " VALUES (10,12.5),(11,8);";
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            /// <summary>
            /// The builder-model driver created by name and driven as examples/DdiHost drives it: the
            /// tables, those under each, the MinLevel of its connection infos, each table's column names,
            /// the rows of the SQL (fields 1 and 2), then the refusal of the missing query's SQL.
            /// </summary>
            public string[] BuilderModelAsTheHost(string name, string sql, string missingSql)
            {
                try
                {
                    ModelTable(name);
                    DDIXLib.IDdi ddi = D7DCCXLib.D7ConnectionFromCacheServerXClass.CreateDriver(typeof(ZalviRo.Data.Ddi.IDdi.BuilderModel.DdiX).FullName);
                    ddi.SetQuietMode(true);
                    ddi.Connect(name, "", "");
                    try
                    {
                        string[] tables = Listing(ddi, ddi.FirstTable(""), 1);
                        var lines = new List<string>(tables);
                        foreach (string table in tables)
                            lines.AddRange(Listing(ddi, ddi.FirstTable(table), 1));
                        lines.Add("MinLevel " + ZalviRo.Data.Ddi.Unsafe.Helpers.BuildDdiConnectionInfoFromVariant(ddi.GetInfo(30000, 0)).MinLevel);
                        foreach (string table in tables)
                            lines.Add(table + ": " + string.Join(" ", Listing(ddi, ddi.FirstColumn(table), 4)));
                        ddi.AbortIntegration();
                        for (bool more = ddi.FirstData(sql); more; more = ddi.NextData())
                            lines.Add(ddi.GetData(1) + " " + ddi.GetData(2));
                        try { ddi.FirstData(missingSql); lines.Add("not refused"); }
                        catch (Exception e) { lines.Add(e.Message); }
                        return lines.ToArray();
                    }
                    finally
                    {
                        ((DDIXLib.IDdiEx)ddi).Disconnect();
                    }
                }
                catch (Exception e) { throw Crossing(e); }
            }

            static string[] Listing(DDIXLib.IDdi ddi, int rows, short field)
            {
                var values = new List<string>();
                for (int row = 0; row < rows && (row == 0 || ddi.NextData()); row++)
                    values.Add(ddi.GetData(field));
                return values.ToArray();
            }

            /// <summary>The column "name" of the query's rows, through the ADO.NET provider.</summary>
            public string[] AdoNetNames(string connectionString, string sql)
            {
                try
                {
                    using (var cnx = new ZalviRo.Data.Ddi.IDdi.DataProvider.DdiConnection(connectionString))
                    {
                        cnx.Open();
                        using (var cmd = cnx.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            var names = new List<string>();
                            using (var reader = cmd.ExecuteReader())
                                while (reader.Read())
                                    names.Add(reader.GetString(reader.GetOrdinal("name")));
                            return names.ToArray();
                        }
                    }
                }
                catch (Exception e) { throw Crossing(e); }
            }
        }

        [Fact]
        public void SqlLayerSplitsATwoTableSelectIntoOneStagedTablePerTable()
        {
            string finalSql = null;
            int[] rows = InOwnDomain(staging => staging.StagedRowCounts(_name, Join, out finalSql));
            Assert.Equal(new[] { 2, 3 }, rows);   // the FR customers, all orders
            Assert.DoesNotContain("SALES", finalSql);
        }

        [Fact]
        public void QueryThroughTheGenericDriverReturnsTheInputsRows()
        {
            string[] rows = InOwnDomain(staging => staging.DriverRows(_name, Join));
            Assert.Equal(new[] { "Ada 12.5", "Cyd 4.25" }, rows.OrderBy(r => r));
        }

        [Fact]
        public void BuilderModelDriverListsTheModelsQueriesAndRunsOne()
        {
            string model = Path.Combine(_dir, "model.xml");
            File.WriteAllText(model, "<project database=\"sales.db\" alias=\"" + StagingInfo.ConnectionName + "\">" +
                "<query name=\"Big orders\"><sql>SELECT id, amount FROM model_" + _name + " WHERE amount > 10</sql>" +
                "<column name=\"id\" type=\"long\"/><column name=\"amount\" type=\"double\"/></query></project>");
            new ZalviRo.Data.Ddi.IDdi.BuilderModel.Config { BuilderModelFile = model, Datasource = StagingInfo.ConnectionName }.WriteConfig(_name);
            string[] tables = null;
            string[] rows = InOwnDomain(staging => staging.BuilderModelRows(_name, model, "SELECT \"id\", \"amount\" FROM \"Big orders\"", out tables));
            Assert.Equal(new[] { "\"Big orders\"" }, tables);
            Assert.Equal(new[] { "10 12.5" }, rows);
        }

        [Fact]
        public void BuilderModelDriverRunsAsTheHostDrivesIt()
        {
            string model = Path.Combine(_dir, "model.xml");
            File.WriteAllText(model, "<project database=\"sales.db\" alias=\"" + StagingInfo.ConnectionName + "\">" +
                "<query name=\"Big\"><sql>SELECT id, amount FROM model_" + _name + " WHERE amount > 10</sql>" +
                "<column name=\"id\" type=\"long\"/><column name=\"amount\" type=\"double\"/></query>" +
                "<query name=\"Small\"><sql>SELECT id FROM model_" + _name + " WHERE 10 >= amount</sql>" +
                "<column name=\"id\" type=\"long\"/></query></project>");
            new ZalviRo.Data.Ddi.IDdi.BuilderModel.Config { BuilderModelFile = model, Datasource = StagingInfo.ConnectionName }.WriteConfig(_name);
            string[] lines = InOwnDomain(staging => staging.BuilderModelAsTheHost(_name,
                "SELECT b.\"id\", s.\"id\" FROM \"Big\" b, \"Small\" s", "SELECT * FROM \"Missing\""));
            Assert.Equal(new[] { "\"Big\"", "\"Small\"", "MinLevel 1", "\"Big\": id amount", "\"Small\": id", "10 11" }, lines.Take(6));
            Assert.Contains("no such table: Missing", lines[6]);
        }

        [Fact]
        public void ConfigurationDialogFromItsComEntrySavesWhatIsTyped()
        {
            string name = _name + "C";
            string project = Path.Combine(_dir, "sales.xml");
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                var form = System.Windows.Forms.Application.OpenForms.OfType<BuilderDdi.UI.View>().Single();
                try
                {
                    form.Controls.Find("path", true)[0].Text = project;
                    ((System.Windows.Forms.Button)form.Controls.Find("add", true)[0]).PerformClick();
                    ((System.Windows.Forms.CheckBox)form.Controls.Find("indexing", true)[0]).Checked = true;
                    ((System.Windows.Forms.Button)form.Controls.Find("ok", true)[0]).PerformClick();
                }
                finally
                {
                    form.Close();
                }
            };
            timer.Start();
            ((IDdiConfigurationDefinitionLib.IDdiConfiguration)new BuilderDdi.UI.DdiConfigurationX()).EditConfiguration(name, IntPtr.Zero, null);

            var read = new BuilderDdi.Config(name);
            Assert.Equal(new[] { project }, read.ProviderConfiguration.Projects.Values);
            Assert.True(read.CachingFeatures.HasFlag(ZalviRo.TabularData.Caching.Provider.CachingFeatures.Indexes));
        }

        [Fact]
        public void OleDbConnectionStringParserReplacesAnEmptyUserAndPasswordWithoutTakingTheNextKey()
        {
            var parser = new ZalviRo.Data.Ddi.IDdi.OleDb.ConnectionStringParser("Provider=SQLOLEDB;User ID=;Password=;Data Source=db1");
            Assert.Equal(string.Empty, parser.CurrentUser);
            parser.CurrentUser = "bob";
            parser.CurrentPassword = "secret";
            Assert.Equal("Provider=SQLOLEDB;User ID=bob;Password=secret;Data Source=db1", parser.CurrentConnectionString);
        }

        [Fact]
        public void AdoNetProviderReadsRowsThroughTheConnectionCacheServer()
        {
            string[] names = InOwnDomain(staging => staging.AdoNetNames("alias=" + typeof(BuilderDdi.DdiX).FullName + ":" + _name, "SELECT * FROM \"SALES\".\"Customers\""));
            Assert.Equal(new[] { "Ada", "Cyd" }, names);
        }
    }
}
