using System;
using System.IO;
using Xunit;
using ZalviRo.Data.Ddi.Common;

namespace Backend.Tests
{
    [Collection("SoapService")]
    public class WebServicesDriverTests
    {
        private readonly SoapServiceFixture service;

        public WebServicesDriverTests(SoapServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Runs the body in a domain of its own: the driver reads the service's WSDL, which starts System.Web's
        /// configuration, and that takes over the ConfigurationManager of its domain (other classes missed the
        /// tests' connection strings). The product's exceptions do not cross domains: an error comes back as text.
        /// </summary>
        private T InOwnDomain<T>(CrossAppDomainDelegate body)
        {
            AppDomain domain = TestDomain.Create("WebServicesDriverTests");
            try
            {
                domain.SetData("url", service.Url);
                domain.DoCallBack(body);
                return (T)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static D7DCCXLib.D7ConnectionFromCacheServerXClass connect()
        {
            string name = "ws" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder());
            var ini = new ReadWriteConfigWithIni("ddiWebServices.ini");
            ini.WriteProfileString(name, "server", (string)AppDomain.CurrentDomain.GetData("url") + "?WSDL");
            ini.WriteProfileString(name, "CredentialsType", "None");
            // As the host opens a driver: through the connection-cache server, alias "driver:configuration".
            var ddi = new D7DCCXLib.D7ConnectionFromCacheServerXClass();
            ddi.Connect(typeof(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.DdiX).FullName + ":" + name, "", "");
            return ddi;
        }

        [Fact]
        public void DriverListsTheMethodsOfTheServiceAsTables()
        {
            Assert.Equal(new[] { "CountCustomers", "GetCustomers" }, InOwnDomain<string[]>(ListMethods));
        }

        private static void ListMethods()
        {
            try
            {
                var ddi = connect();
                int n = ddi.FirstTable("*");
                var methods = new System.Collections.Generic.List<string>();
                for (int i = 0; i < n; i++, ddi.NextData())
                    methods.Add(ddi.GetData(1));
                methods.Sort();
                AppDomain.CurrentDomain.SetData("result", methods.ToArray());
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        [Fact]
        public void RunningAMethodIsRefusedWithoutAWebServicesCertificate()
        {
            Assert.Contains("not supported with the current certificate", InOwnDomain<string>(RunGetCustomers));
        }

        private static void RunGetCustomers()
        {
            try
            {
                var ddi = connect();
                var e = Assert.ThrowsAny<Exception>(() => ddi.FirstData("SELECT * FROM GetCustomers WHERE country = 'FR'"));
                AppDomain.CurrentDomain.SetData("result", e.Message);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }
    }
}

namespace Backend.Tests
{
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using WsDdi = ZalviRo.Web.Services.Client.Data.Ddi.IDdi;

    /// <summary>
    /// The web-service driver's configuration dialog (075), opened as the engine opens it;
    /// its section of ddiWebServices.ini in the product's settings folder is taken out again.
    /// </summary>
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class WebServicesDialogTests
    {
        [Fact]
        public void DialogSavesTheTypedUrl()
        {
            string name = "Test" + Guid.NewGuid().ToString("N");
            string settings = new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder();
            Directory.CreateDirectory(settings);
            // Its own section is taken out again: writing back the file's earlier bytes dropped the sections that
            // WebServicesDriverTests (running beside it) wrote meanwhile.
            try
            {
                ModalDialog.Fill<WsDdi.UI.Config.View>(view => ModalDialog.TextBox(view, "textBoxURL").Text = "http://127.0.0.1:8081/Customers.asmx?WSDL",
                    () => new WsDdi.UI.DdiConfigurationX().EditConfiguration(name, IntPtr.Zero, null));
                Assert.Equal("http://127.0.0.1:8081/Customers.asmx?WSDL", new WsDdi.Config(name).ServiceURL);
            }
            finally
            {
                new ZalviRo.Configuration.Common.Ini().RemoveSection(name, "ddiWebServices.ini");
            }
        }
    }
}
