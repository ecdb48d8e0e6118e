using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalviRo.M3.MI.Client;
using ZalviRo.M3.MI.Client.Caching;

namespace Backend.Tests
{
    /// <summary>Starts the stand-in MI server on 127.0.0.1 over a copy of stubs/M3MIServer/mi-data.xml.</summary>
    public sealed class MIServerFixture : IDisposable
    {
        public string DataFile { get; }
        public M3MIServer.MIServer Server { get; }

        public MIServerFixture()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "M3MIServer", "mi-data.xml")))
                dir = dir.Parent;
            DataFile = Path.Combine(Path.GetTempPath(), "mi-data-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(dir.FullName, "stubs", "M3MIServer", "mi-data.xml"), DataFile);
            Server = new M3MIServer.MIServer(DataFile, 0);
            Server.Start();
        }

        public void Dispose()
        {
            Server.Dispose();
            File.Delete(DataFile);
        }
    }

    public class M3MIClientTests : IClassFixture<MIServerFixture>
    {
        private readonly MIServerFixture _server;

        public M3MIClientTests(MIServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ConnectionRunsATransactionAndReadsItsRows()
        {
            using (var provider = new ConnectionProvider<CacheableConnection>("127.0.0.1", _server.Server.Port, "user", "pwd", wipePassword: false))
            using (var connection = provider.GetConnection("CRS610MI"))
            {
                connection.Access("LstByNumber");
                var names = new System.Collections.Generic.List<string>();
                while (connection.More())
                {
                    names.Add(connection.GetField("CUNM"));
                    connection.Access(null);
                }
                Assert.Equal(new[] { "Northwind Traders", "Blue Harbour Supply", "Alpine Tools" }, names);
                Assert.False(connection.IsBusy);
            }
        }

        [Fact]
        public void ConnectionProviderReusesAFreedCachedConnectionAndOpensAnotherWhileInUse()
        {
            using (var provider = new ConnectionProvider<CacheableConnection>("127.0.0.1", _server.Server.Port, "user", "pwd", wipePassword: false))
            {
                var first = provider.GetConnection("MMS200MI");
                var second = provider.GetConnection("MMS200MI");
                Assert.NotEqual(first.ConnectionNumber, second.ConnectionNumber);
                first.Dispose();
                var again = provider.GetConnection("MMS200MI");
                Assert.Same(first, again);
                Assert.True(again.Connected);
                again.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void MetadataReaderListsProgramsTransactionsAndFields()
        {
            var parameters = new ConnectionParameters { Host = "127.0.0.1", Port = _server.Server.Port, User = "user" };
            parameters.Password = ZalviRo.Core.Strings.Extensions.ToSecureString("pwd", false);
            using (var reader = new MetadataReader(parameters))
            {
                Assert.Equal(new[] { "MRS001MI", "CRS610MI", "MMS200MI" }, reader.LstPrograms().Select(p => p.MINM));
                var get = reader.LstTransactions("CRS610MI").Single(t => t.TRNM == "GetBasicData");
                Assert.Equal("S", get.SIMU);
                var input = reader.LstFields("CRS610MI", "GetBasicData", true).Single();
                Assert.True(input.Mandatory);
                Assert.Equal(10, input.LENG);
                // Add has no output fields: the no-data error ends the listing empty.
                Assert.Empty(reader.LstFields("CRS610MI", "Add", false));
            }
        }

        [Fact]
        public void RefusedConnectionThrowsAndLeavesTheConnectionClosed()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var connection = new Connection())
            {
                var ex = Assert.Throws<M3MIException>(() => connection.Connect("127.0.0.1", port, "user", "pwd", "CRS610MI", null, false));
                Assert.Equal(M3MIExceptionKind.NoConnectionToServerExists, ex.Type);
                Assert.Contains("refused", ex.Message);
                Assert.False(connection.Connected);
            }
        }

        [Fact]
        public void ConnectionConnectsAgainAfterDisconnectingWithAListStillPending()
        {
            using (var connection = new Connection())
            {
                connection.Connect("127.0.0.1", _server.Server.Port, "user", "pwd", "CRS610MI", null, false);
                connection.Access("LstByNumber");
                connection.Disconnect();
                connection.Connect("127.0.0.1", _server.Server.Port, "user", "pwd", "CRS610MI", null, false);
                Assert.False(connection.IsBusy);
                connection.Access(true, "GetBasicData", new System.Collections.Generic.Dictionary<string, string> { { "CUNO", "C1001" } });
                Assert.Equal("Blue Harbour Supply", connection.GetField("CUNM"));
            }
        }

        [Fact]
        public void ACachedConnectionHandedOutAgainNoLongerFiresThePreviousCallersHandlers()
        {
            using (var provider = new ConnectionProvider<CacheableConnection>("127.0.0.1", _server.Server.Port, "user", "pwd", wipePassword: false))
            {
                provider.GetConnection("MMS200MI").Dispose();
                int closed = 0;
                var second = provider.GetConnection("MMS200MI");
                second.OnConnectionClosed += (sender, e) => closed++;
                second.Dispose();
                var third = provider.GetConnection("MMS200MI");
                Assert.Same(second, third);
                third.Disconnect();
                Assert.Equal(0, closed);
                third.Dispose();
            }
        }
    }
}
