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

        private D7DCCXLib.D7ConnectionFromCacheServerXClass connect()
        {
            string name = "ws" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder());
            var ini = new ReadWriteConfigWithIni("ddiWebServices.ini");
            ini.WriteProfileString(name, "server", service.Url + "?WSDL");
            ini.WriteProfileString(name, "CredentialsType", "None");
            // As the host opens a driver: through the connection-cache server, alias "driver:configuration".
            var ddi = new D7DCCXLib.D7ConnectionFromCacheServerXClass();
            ddi.Connect(typeof(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.DdiX).FullName + ":" + name, "", "");
            return ddi;
        }

        [Fact]
        public void DriverListsTheMethodsOfTheServiceAsTables()
        {
            var ddi = connect();
            int n = ddi.FirstTable("*");
            var methods = new System.Collections.Generic.List<string>();
            for (int i = 0; i < n; i++, ddi.NextData())
                methods.Add(ddi.GetData(1));
            methods.Sort();
            Assert.Equal(new[] { "CountCustomers", "GetCustomers" }, methods);
        }

        [Fact]
        public void RunningAMethodIsRefusedWithoutAWebServicesCertificate()
        {
            var ddi = connect();
            var e = Assert.ThrowsAny<Exception>(() => ddi.FirstData("SELECT * FROM GetCustomers WHERE country = 'FR'"));
            Assert.Contains("not supported with the current certificate", e.Message);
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
    /// ddiWebServices.ini in the product's settings folder is left as it was found.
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
            string ini = Path.Combine(settings, "ddiWebServices.ini");
            using (new KeptFile(ini))
            {
                ModalDialog.Fill<WsDdi.UI.Config.View>(view => ModalDialog.TextBox(view, "textBoxURL").Text = "http://127.0.0.1:8081/Customers.asmx?WSDL",
                    () => new WsDdi.UI.DdiConfigurationX().EditConfiguration(name, IntPtr.Zero, null));
                Assert.Equal("http://127.0.0.1:8081/Customers.asmx?WSDL", new WsDdi.Config(name).ServiceURL);
            }
        }
    }
}
