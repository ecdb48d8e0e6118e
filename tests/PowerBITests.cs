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
