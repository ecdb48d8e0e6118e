using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using Stubs.PowerBIService;
using ZalviRo.Core.Strings;
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

namespace Backend.Tests
{
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class PowerBITests : IDisposable
    {
        readonly PowerBIService _service = new PowerBIService();

        public PowerBITests()
        {
            _service.SignIn.AddUser("ann", "secret");
            PowerBIRestClient.ApiUrl = _service.ApiUrl;
            PowerBIRestClient.AuthorityUrl = _service.AuthorityUrl;
        }

        public void Dispose() => _service.Dispose();

        static PowerBIRestClient Client(string password)
        {
            var credentials = new CredentialsProvider { UserName = "ann" };
            credentials.SetPassword(password, false);
            return new PowerBIRestClient("tenant1") { ClientId = "app", CredentialsProvider = credentials };
        }

        static DataSet Orders()
        {
            var ds = new DataSet("Orders");
            var dt = ds.Tables.Add("Lines");
            dt.Columns.Add("Item", typeof(string));
            dt.Columns.Add("Qty", typeof(long));
            return ds;
        }

        /// <summary>A field the host describes to a driver writing a destination table.</summary>
        class Field : DDIXCOLLLib.IDdiOneFieldDescription
        {
            public string Name { get; set; }
            public short Type { get; set; }
        }

        /// <summary>The first field of each row of a table listing, as the DDI example host reads it.</summary>
        static string[] Tables(DDIXLib.IDdi ddi, string mask)
        {
            var names = new System.Collections.Generic.List<string>();
            for (int row = 0, rows = ddi.FirstTable(mask); row < rows && (row == 0 || ddi.NextData()); row++)
                names.Add(ddi.GetData(1));
            return names.ToArray();
        }

        [Fact]
        public void DriverPushesRowsAndListsGroupDatasetAndTable()
        {
            var groupId = _service.AddGroup("Sales");
            string name = "Test" + Guid.NewGuid().ToString("N");
            string ini = Path.Combine(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder(), ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Config.INI);
            var kept = new KeptFile(ini);
            var storage = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Config.INI);
            storage.WriteProfileString(name, "TenantId", "tenant1");
            storage.WriteProfileString(name, "ClientId", "app");
            storage.WriteProfileString(name, "DisableCatalogCache", "1");
            DDIXLib.IDdi ddi = D7DCCXLib.D7ConnectionFromCacheServerXClass.CreateDriver(typeof(ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.DdiX).FullName);
            try
            {
                ddi.SetQuietMode(true);
                ddi.Connect(name, "ann", "secret");
                var fcf = (DDIXLib.IFcf)ddi;
                fcf.OpenDestinationTable(2, "Sales.Orders.Lines", "", new object[]
                {
                    new Field { Name = "Item", Type = (short)ZalviRo.Data.Ddi.Common.DdiColumnType.ddiVarchar },
                    new Field { Name = "Qty", Type = (short)ZalviRo.Data.Ddi.Common.DdiColumnType.ddiInt32 }
                }, null);
                fcf.WriteDestinationTable(new[] { "pen", "3" });
                fcf.WriteDestinationTable(new[] { "ink", "4" });
                fcf.CloseDestinationTable(false);

                Assert.Contains("\"Sales\"", Tables(ddi, ""));
                Assert.Equal(2, ddi.GetFieldCount());   // path and description, as a host prints a listing
                Assert.Equal(new[] { "\"Sales\".\"Orders\"" }, Tables(ddi, "\"Sales\""));
                Assert.Equal(new[] { "\"Sales\".\"Orders\".\"Lines\"" }, Tables(ddi, "\"Sales\".\"Orders\""));
                var datasetId = Client("secret").GetDatasets(groupId).GetDataset("Orders", true).id;
                var rows = _service.Rows(datasetId, "Lines", groupId);
                Assert.Equal(new[] { "pen 3", "ink 4" }, rows.Select(r => (string)r["Item"] + " " + (long)r["Qty"]));
            }
            finally
            {
                ddi.Disconnect();
                kept.Dispose();
            }
        }

        [Fact]
        public void DriverPushesDecimalsUnderACommaCulture()
        {
            var groupId = _service.AddGroup("Sales");
            string name = "Test" + Guid.NewGuid().ToString("N");
            string ini = Path.Combine(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder(), ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Config.INI);
            var storage = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Config.INI);
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            using (new KeptFile(ini))
            {
                storage.WriteProfileString(name, "TenantId", "tenant1");
                storage.WriteProfileString(name, "ClientId", "app");
                DDIXLib.IDdi ddi = D7DCCXLib.D7ConnectionFromCacheServerXClass.CreateDriver(typeof(ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.DdiX).FullName);
                try
                {
                    ddi.SetQuietMode(true);
                    ddi.Connect(name, "ann", "secret");
                    var fcf = (DDIXLib.IFcf)ddi;
                    fcf.OpenDestinationTable(2, "Sales.Prices.Lines", "", new object[] { new Field { Name = "Price", Type = (short)ZalviRo.Data.Ddi.Common.DdiColumnType.ddiFloat64 } }, null);
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                    fcf.WriteDestinationTable(new[] { "1.5" });
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                    fcf.CloseDestinationTable(false);
                    var datasetId = Client("secret").GetDatasets(groupId).GetDataset("Prices", true).id;
                    Assert.Equal(1.5, (double)_service.Rows(datasetId, "Lines", groupId)[0]["Price"]);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                    ddi.Disconnect();
                }
            }
        }

        [Fact]
        public void DriverDialogSavesWhatIsTyped()
        {
            string name = "Test" + Guid.NewGuid().ToString("N");
            string ini = Path.Combine(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder(), ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Config.INI);
            using (new KeptFile(ini))
            {
                using (var dlg = new ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config.View(new ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config.Model(name)))
                {
                    dlg.Show();
                    dlg.TenantId.Text = " tenant1 ";
                    dlg.ClientId.Text = "";
                    dlg.ClientSecret.Text = "s3cret";
                    dlg.OK.PerformClick();
                }
                var saved = new ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Config(name);
                Assert.Equal("tenant1", saved.TenantId);
                Assert.Equal("YOUR_CLIENT_ID", saved.ClientId);
                Assert.Equal("s3cret", saved.ClientSecret);
            }
        }

        [Fact]
        public void ListsGroupsDatasetsAndTables()
        {
            var groupId = _service.AddGroup("Sales");
            var client = Client("secret");
            Assert.True(client.CreateDataset(Orders(), groupId));

            Assert.Equal(groupId, client.GetGroups().GetGroup("Sales", true).id);
            var dataset = client.GetDatasets(groupId).GetDataset("Orders", true);
            Assert.Equal(new[] { "Lines" }, client.GetTables(dataset.id, groupId).Select(t => t.name));
            Assert.Empty(client.GetDatasets());
        }

        [Fact]
        public void PushedRowsAreKeptAndDeleted()
        {
            var client = Client("secret");
            var ds = Orders();
            client.CreateDataset(ds);
            var datasetId = client.GetDatasets().GetDataset("Orders", true).id;
            ds.Tables[0].Rows.Add("pen", 3L);
            ds.Tables[0].Rows.Add("ink", DBNull.Value);

            client.AddRows(datasetId, ds.Tables[0]);

            var rows = _service.Rows(datasetId, "Lines");
            Assert.Equal(2, rows.Length);
            Assert.Equal("pen", (string)rows[0]["Item"]);
            Assert.Equal(3L, (long)rows[0]["Qty"]);
            Assert.Equal("ink", (string)rows[1]["Item"]);
            client.DeleteRows(datasetId, "Lines");
            Assert.Empty(_service.Rows(datasetId, "Lines"));
        }

        [Fact]
        public void RefusedSignInThrowsWithTheServiceError()
        {
            var ex = Assert.Throws<PBIWebException>(() => Client("wrong").GetGroups());
            Assert.Contains("invalid_grant", ex.Message);
        }

        [Fact]
        public void SignsInWithRefreshTokenAndKeepsTheNewOne()
        {
            string json;
            _service.SignIn.Token(new System.Collections.Specialized.NameValueCollection
                { { "grant_type", "password" }, { "username", "ann" }, { "password", "secret" } }, out json);
            var first = (string)Newtonsoft.Json.Linq.JObject.Parse(json)["refresh_token"];
            var provider = new RefreshTokenProvider { RefreshToken = first.ToSecureString() };
            var client = new PowerBIRestClient("tenant1") { CredentialsProvider = provider };

            Assert.Contains("ann", client.Me());
            Assert.NotEqual(first, provider.RefreshToken.ToNonSecureString());
        }

        [Fact]
        public void UploadedReportIsFoundAndRefreshed()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 80, 75, 3, 4 });
            var client = Client("secret");

            client.UploadPBIX(file, "Q1");

            var report = client.LookupReport("Q1");
            Assert.NotNull(report);
            Assert.Contains(client.GetDatasets(), d => d.id == report.DatasetId);
            Assert.NotNull(client.RefreshDataset(report.DatasetId));
            Assert.Equal(1, _service.RefreshCount);
            File.Delete(file);
        }
    }
}
