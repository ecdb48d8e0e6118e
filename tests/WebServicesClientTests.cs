using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZalviRo.Web.Services.Client;

namespace Backend.Tests
{
    /// <summary>Starts stubs/SoapService (Sales.asmx) on 127.0.0.1 for the web-service tests.</summary>
    public sealed class SoapServiceFixture : IDisposable
    {
        public readonly int Port;
        public readonly string Url;
        private readonly Process process;

        public SoapServiceFixture()
        {
            // A free port: other runs of the tests on this machine may hold any fixed one.
            var free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            Port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Url = "http://127.0.0.1:" + Port + "/Sales.asmx";
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../stubs/SoapService/bin/Debug/net48/SoapService.exe"));
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
        }
    }

    /// <summary>One SoapService for every test class that calls it (one port).</summary>
    [CollectionDefinition("SoapService")]
    public class SoapServiceCollection : ICollectionFixture<SoapServiceFixture> { }

    [Collection("SoapService")]
    public class WebServicesClientTests
    {
        private readonly SoapServiceFixture service;

        public WebServicesClientTests(SoapServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void MethodOfAServiceReadFromItsWsdlReturnsItsResultAsRows()
        {
            // Reading a WSDL starts System.Web's configuration, which then takes over the ConfigurationManager of its domain
            // (other classes missed the tests' connection strings): the client runs in a domain of its own.
            AppDomain domain = TestDomain.Create("WebServicesClientTests");
            try
            {
                domain.SetData("url", service.Url);
                domain.DoCallBack(CallGetCustomers);
                Assert.Equal(new[] { "Durand", "Martin" }, (string[])domain.GetData("names"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void CallGetCustomers()
        {
            try
            {
                var sd = ServicesDescription.LoadServiceDescription((string)AppDomain.CurrentDomain.GetData("url"), true);
                var omi = (OneMethodInfo)sd[0].Methods.Single(m => m.Name == "GetCustomers");

                omi.LoadMethodInfo();
                var parameters = omi.CreateNewParameters();
                parameters[omi.FindParameterRootNodeIndexByName("country")].ParameterRootNode.Value = "FR";
                object result = omi.InvokeMethod(null, parameters, null);

                var ds = new ZalviRo.Web.Services.Client.Data.ObjectToDataSet(sd[0].GetIUpdateDataColumn(omi), omi.Name, omi.ReturnType).GenerateDataSet(result);
                var customers = ds.Tables.Cast<System.Data.DataTable>().Single(t => t.Columns.Contains("Name"));
                AppDomain.CurrentDomain.SetData("names", customers.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]).ToArray());
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());   // (the product's exceptions do not cross domains)
            }
        }

        public class Customer
        {
            public string Name { get; set; }
            public int Orders { get; set; }
        }

        [Fact]
        public void ObjectBecomesAColumnPerPropertyAndARowOfItsValues()
        {
            var dt = new System.Data.DataTable();
            var customer = new Customer { Name = "Durand", Orders = 3 };
            Helper.UpdateColumnsFromObject(customer, dt);
            Helper.UpdateRowsFromObject(customer, dt);

            Assert.Equal(new[] { "Name", "Orders" }, dt.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal(typeof(int), dt.Columns["Orders"].DataType);
            Assert.Equal(new object[] { "Durand", 3 }, Assert.Single(dt.Rows.Cast<System.Data.DataRow>()).ItemArray);
        }

        /// <summary>As the proxy of a SQL Server endpoint types the messages that come with its results.</summary>
        public class SqlMessage
        {
            public int Class { get; set; }
            public string Message { get; set; }
        }

        [Fact]
        public void ResultsWithAnInformationalSqlMessageStillGiveTheirTablesAndAnErrorIsRaised()
        {
            var result = new System.Data.DataSet();
            result.Tables.Add("Customers").Columns.Add("Name", typeof(string));
            result.Tables[0].Rows.Add("Durand");

            var ds = ZalviRo.Web.Services.Client.Data.ViewOneServiceDescriptionAsTablesWithSQL2005Support.BuildDataSetFromArrayOfObjects(
                new object[] { result, new SqlMessage { Class = 0, Message = "Changed database context to 'Sales'." } }, "GetCustomers");
            Assert.Equal("Durand", ds.Tables.Cast<System.Data.DataTable>().Single().Rows[0]["Name"]);

            var e = Assert.Throws<Exception>(() => ZalviRo.Web.Services.Client.Data.ViewOneServiceDescriptionAsTablesWithSQL2005Support.BuildDataSetFromArrayOfObjects(
                new object[] { new SqlMessage { Class = 16, Message = "Invalid object name 'Customer'." } }, "GetCustomers"));
            Assert.Equal("Invalid object name 'Customer'.", e.Message);
        }
    }
}
