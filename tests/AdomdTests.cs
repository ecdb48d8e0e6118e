using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.Data.Ddi.IDdi.AdoMD;

namespace Backend.Tests
{
    /// <summary>
    /// The ADOMD (MDX/DAX) driver. No Analysis Services server can be had here: its path is followed
    /// to the connection open, on 127.0.0.1 at a closed port. Its configuration is a section of ddiAdoMD.ini in the product's
    /// settings folder, which each test leaves as it found it.
    /// </summary>
    [Collection("Windows Forms")] // the connect opens the driver's sign-in window
    public class AdomdTests : IDisposable
    {
        readonly string _name = "Test" + Guid.NewGuid().ToString("N");
        readonly string _ini = Path.Combine(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder(), "ddiAdoMD.ini");
        readonly KeptFile _iniKept;

        public AdomdTests()
        {
            _iniKept = new KeptFile(_ini);
        }

        public void Dispose()
        {
            _iniKept.Dispose();
        }

        static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void GetInfoAnswersTheDriversPathForms()
        {
            DDIXLib.IDdi ddi = new DdiX();

            Assert.Equal(DdiConnectionInfos.DdiIds.ADOMD, ddi.GetInfo((short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_CONN_TYPE, 0));
            Assert.Equal((short)100, ddi.GetInfo((short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_SERVICES, 0));
            var infos = ZalviRo.Data.Ddi.Unsafe.Helpers.BuildDdiConnectionInfoFromVariant(ddi.GetInfo((short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_CONN_INFO, 0));
            // "cube"."dimension": a delimited name, a dot, a delimited name, the end
            Assert.Equal(new[] { DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID, DdiSmallParserRules.SParserConst.SPARSER_TYPE_POINT, DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID, DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE }, infos.ParserRules.Forms[1].ToArray());
            Assert.True(infos.Capabilities.set_ops.HasFlag(CapabilitySource.Set_ops.CAP_FN_EXECDIRECT));
            Assert.False(infos.Capabilities.set_ops.HasFlag(CapabilitySource.Set_ops.CAP_FN_SESSION));
        }

        [Fact]
        public void DriverDialogSavesWhatIsTyped()
        {
            using (var dlg = new ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config.View(new ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config.Model(_name)))
            {
                dlg.Show();
                dlg.ConnectionString.Text = "Provider=MSOLAP;Data Source=127.0.0.1;Initial Catalog=Sales;";
                dlg.TenantId.Text = " tenant1 ";
                dlg.ClientSecret.Text = "s3cret";
                dlg.OK.PerformClick();
            }

            var saved = new ZalviRo.Data.Ddi.IDdi.AdoMD.Config(_name);
            Assert.Equal("Provider=MSOLAP;Data Source=127.0.0.1;Initial Catalog=Sales;", saved.ConnectionString);
            Assert.Equal("tenant1", saved.TenantId);
            Assert.Equal("s3cret", saved.ClientSecret);
        }

        [Fact]
        public void ClientSecretThatCannotBeDecryptedReadsAsNone()
        {
            new ReadWriteConfigWithIni("ddiAdoMD.ini").WriteProfileString(_name, "ClientSecret", "00-11-22");

            Assert.Equal(string.Empty, new ZalviRo.Data.Ddi.IDdi.AdoMD.Config(_name).ClientSecret);
        }

        [Fact]
        public void ConnectToAnUnreachableServerFails()
        {
            var ini = new ReadWriteConfigWithIni("ddiAdoMD.ini");
            ini.WriteProfileString(_name, "ConnectionString", "Provider=MSOLAP;Data Source=127.0.0.1:" + ClosedPort() + ";Initial Catalog=Sales;Connect Timeout=3;");
            DDIXLib.IDdi ddi = new DdiX();

            var ex = Assert.ThrowsAny<Exception>(() => ddi.Connect(_name, "", ""));

            // ADOMD.NET's own error: under Mono its connection fails before the network (it asks
            // kernel32 for the console window), elsewhere it finds no server on the closed port.
            Assert.Contains("AdomdClient", ex.Message);
            Assert.False((bool)ddi.GetInfo((short)IDdi_IDdiEx_GetInfo_Infos.DDIX_GET_DDI_CONN_STATUS, 0));
        }
    }
}
