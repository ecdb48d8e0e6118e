using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using ZalviRo.M3.MI.Client;
using ZalviRo.M3.MI.Client.Data.Metadata.Caching;

namespace Backend.Tests
{
    public class M3MIClientDataTests : IClassFixture<MIServerFixture>
    {
        private readonly MIServerFixture _server;

        public M3MIClientDataTests(MIServerFixture server)
        {
            _server = server;
        }

        private ZalviRo.M3.MI.Client.Data.ConnectionProvider Provider() =>
            new ZalviRo.M3.MI.Client.Data.ConnectionProvider("127.0.0.1", _server.Server.Port, "user", "pwd", wipePassword: false);

        [Fact]
        public void DataReaderReturnsTheRowsOfATransactionTyped()
        {
            using (var provider = Provider())
            using (var connection = provider.GetConnection("CRS610MI"))
            {
                var fields = new MetadataReader(provider).LstFields("CRS610MI", "LstByNumber", false).ToArray();
                var table = new DataTable();
                table.Load(connection.CreateDataReader("LstByNumber", fields, new Dictionary<string, string> { { "CUNO", "C1001" } }));
                Assert.Equal(1, table.Rows.Count);
                Assert.Equal("Blue Harbour Supply", table.Rows[0]["CUNM"]);
                Assert.Equal(1250.5, table.Rows[0]["CRLM"]);
                Assert.Equal(new System.DateTime(2020, 7, 1), table.Rows[0]["RGDT"]);
            }
        }

        [Fact]
        public void MetadataCacheListsTransactionsAndFieldsAsTables()
        {
            using (var provider = Provider())
            {
                var cache = new MetadataCache(provider);
                var transactions = cache.GetTransactions("CRS610MI");
                Assert.Contains(transactions.Rows.Cast<DataRow>(), r => (string)r["TRNM"] == "Add");
                var fields = cache.GetFields("CRS610MI", "Add", true);
                Assert.Equal(4, fields.Rows.Count);
            }
        }
    }
}
