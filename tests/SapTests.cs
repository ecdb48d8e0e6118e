using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ERPConnect;
using SapStandIn;
using Xunit;
using ZalviRo.Sap.ERPconnect;

namespace Backend.Tests
{
    public class SapTests
    {
        // A small SAP system: one user, one table, one function module reading it, and what it sends
        // to the registered program CNDNSINOTIFY, then the elements given (queries, ...).
        internal static SapSystem startSystem(int sysnr, params XElement[] more)
        {
            string file = Path.GetTempFileName();
            new XElement("sap", new XAttribute("sysnr", sysnr.ToString("00")),
                new XElement("user", new XAttribute("name", "DEMO"), new XAttribute("password", "demo")),
                XElement.Parse(@"<table name='T001'><field n='BUKRS' type='C' l='4'/><field n='LAND1' type='C' l='3'/>
                    <row><v>1000</v><v>DE</v></row><row><v>2000</v><v>GB</v></row></table>"),
                XElement.Parse(@"<function name='Z_COMPANY_LIST'><import n='LAND1' t='C' l='3'/><table n='COMPANIES' source='T001'/></function>"),
                XElement.Parse(@"<outbound program='CNDNSINOTIFY'>
                    <call function='ZZ_ZALVIRO_QUAVEVIO_NOTIFY'><import n='I_EVENTID'>42</import><import n='I_DATA'>order released</import></call>
                    <idoc type='ORDERS05' message='ORDERS'><segment name='E1EDK01'><field name='BELNR'>4711</field></segment></idoc></outbound>"), more)
                .Save(file);
            var system = new SapSystem(file);
            system.Start();
            return system;
        }

        [Fact]
        public void RfcFunctionFromPersistedDefinitionReturnsTheSystemsRows()
        {
            using (startSystem(46))
            using (var cnx = new R3Connection { Host = "127.0.0.1", SystemNumber = 46, Client = "800", UserName = "DEMO", Password = "demo", Language = "E" })
            {
                cnx.Open();
                try { RFCPersist.ForgetAllFunctions("tests"); } catch (ArgumentException) { }
                for (int i = 0; i < 2; i++) // the second definition comes from the registry cache
                {
                    RFCFunction f = RFCPersist.GetRFCFunction(cnx, "Z_COMPANY_LIST", true, "tests");
                    f.Exports["LAND1"].ParamValue = "GB";
                    f.Execute();
                    RFCTable companies = f.Tables["COMPANIES"];
                    Assert.Equal(1, companies.RowCount);
                    Assert.Equal("2000", companies[0]["BUKRS"]);
                }
            }
        }

        [Fact]
        public void LogonWithWrongPasswordIsRefused()
        {
            using (startSystem(45))
            using (var cnx = new R3Connection { Host = "127.0.0.1", SystemNumber = 45, UserName = "DEMO", Password = "x" })
                Assert.Throws<ERPException>(() => cnx.Open());
        }

        [Fact]
        public void LanguagesMapAndListHoldTheSameCodes()
        {
            Assert.Equal("German", ZalviRo.Sap.Client.Languages.Languages.Map["DE"]);
            Assert.Equal(ZalviRo.Sap.Client.Languages.Languages.List.Count, ZalviRo.Sap.Client.Languages.Languages.Map.Count);
        }

        [Fact]
        public void SapLogonIniEntryIsRead()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "saplogon.ini"),
                "[EntryKey]\r\nItem1=QAS\r\n[Description]\r\nItem1=QAS system\r\n[Server]\r\nItem1=127.0.0.1\r\n[Database]\r\nItem1=05\r\n");
            var entry = ZalviRo.Sap.Client.Config.SapLogon.Helper.LoadConfig(dir)["QAS system"];
            Assert.Equal("127.0.0.1", entry.Host);
            Assert.Equal(5, entry.SystemNumber);
        }

        [Fact]
        public void SapDriverListsTheSystemsLevelsAndTables()
        {
            // the driver's obfuscation check is turned off by its own setting, read from the working folder
            File.WriteAllText("selnenor.ini", "[General]\r\ndisableCheckCurrentAssemblyIsSmartAssemblied=1\r\n");
            var config = new ZalviRo.Sap.Client.Data.Ddi.IDdi.Config { Host = "127.0.0.1", SystemNumber = 43, Mandt = "800", ShowCubes = false };
            config.RFCList.Add("Z_COMPANY_LIST");
            config.WriteConfig("SAPTEST43");
            using (startSystem(43))
            {
                DDIXLib.IDdi ddi = new ZalviRo.Sap.Client.Data.Ddi.IDdi.DdiX();
                ddi.SetQuietMode(true);
                ddi.Connect("SAPTEST43", "DEMO", "demo");
                try
                {
                    // logged on to the system, the driver shows its levels (the cube level is off)
                    Assert.Equal(2, ddi.FirstTable(string.Empty));
                    Assert.Equal("\"Queries\"", ddi.GetData(1));
                    Assert.True(ddi.NextData());
                    Assert.Equal("\"RFC\"", ddi.GetData(1));
                    // the configured function module, and the tables of its interface
                    Assert.Equal(1, ddi.FirstTable("\"RFC\""));
                    Assert.Equal("\"RFC\".\"Z_COMPANY_LIST\"", ddi.GetData(1));
                    int n = ddi.FirstTable("\"RFC\".\"Z_COMPANY_LIST\"");
                    var names = new System.Collections.Generic.List<string> { ddi.GetData(1) };
                    for (int i = 1; i < n && ddi.NextData(); i++)
                        names.Add(ddi.GetData(1));
                    Assert.Contains("\"RFC\".\"Z_COMPANY_LIST\".\"COMPANIES\"", names);
                }
                finally
                {
                    ((DDIXLib.IDdiEx)ddi).Disconnect();
                }
            }
        }

        [Fact]
        public void SapDriverListsTheQueriesOfAGroupThatMatchAQueryMask()
        {
            File.WriteAllText("selnenor.ini", "[General]\r\ndisableCheckCurrentAssemblyIsSmartAssemblied=1\r\n");
            var config = new ZalviRo.Sap.Client.Data.Ddi.IDdi.Config { Host = "127.0.0.1", SystemNumber = 47, Mandt = "800", ShowCubes = false, GlobalArea = false };
            config.WriteConfig("SAPTEST47");
            using (startSystem(47, XElement.Parse("<query n='SALESQ' group='SALES'/>"), XElement.Parse("<query n='STOCKQ' group='SALES'/>")))
            {
                DDIXLib.IDdi ddi = new ZalviRo.Sap.Client.Data.Ddi.IDdi.DdiX();
                ddi.SetQuietMode(true);
                ddi.Connect("SAPTEST47", "DEMO", "demo");
                try
                {
                    Assert.Equal(1, ddi.FirstTable("\"Queries\".\"SALES\".\"SA*\""));
                    Assert.Equal("\"Queries\".\"SALES\".\"SALESQ\"", ddi.GetData(1));
                }
                finally
                {
                    ((DDIXLib.IDdiEx)ddi).Disconnect();
                }
            }
        }

        [Fact]
        public void SapDriverWithLoadBalancingLogsOnThroughTheMessageServer()
        {
            File.WriteAllText("selnenor.ini", "[General]\r\ndisableCheckCurrentAssemblyIsSmartAssemblied=1\r\n");
            // no application server host: with load balancing the configured message server is the way in
            var config = new ZalviRo.Sap.Client.Data.Ddi.IDdi.Config { Host = "", MessageServer = "127.0.0.1", LogonGroup = "PUBLIC", Sid = "QAS",
                UseLoadBalancing = true, SystemNumber = 42, Mandt = "800", ShowCubes = false };
            config.RFCList.Add("Z_COMPANY_LIST");
            config.WriteConfig("SAPTEST42");
            using (startSystem(42))
            {
                DDIXLib.IDdi ddi = new ZalviRo.Sap.Client.Data.Ddi.IDdi.DdiX();
                ddi.SetQuietMode(true);
                ddi.Connect("SAPTEST42", "DEMO", "demo");
                try
                {
                    Assert.Equal(2, ddi.FirstTable(string.Empty));
                }
                finally
                {
                    ((DDIXLib.IDdiEx)ddi).Disconnect();
                }
            }
        }
    }

    /// <summary>DradaVia as its user runs it: its window, Start over the system of DradaVia.xml beside it.</summary>
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class DradaViaTests
    {
        [Fact]
        public void DradaViaForwardsCallAndIdocToTheQueue()
        {
            string queue = NRFILTERENGINELib.NRNQueueClientX.FilePath;
            File.Delete(queue);
            string configFile = DradaVia.Config.GetDefaultConfigFilePath();
            using (new KeptFile(configFile))
            using (SapSystem system = SapTests.startSystem(44))
            {
                var config = new DradaVia.Config();
                config.SapHostsConfig["default"] = new DradaVia.OneSapHostConfig { Host = "127.0.0.1", SystemNumber = 44, ServerName = "CNDNSINOTIFY", IDocServer = true };
                config.Save(configFile);
                using (var form = new DradaVia.Form1())
                using (var closer = new System.Windows.Forms.Timer { Interval = 10000 })
                {
                    // an error box (Start failed) is closed, so the test fails instead of waiting
                    closer.Tick += (sender, e) => { foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f != form).ToArray()) box.Close(); };
                    closer.Start();
                    form.Show();
                    var start = (System.Windows.Forms.Button)form.Controls["button1"];
                    start.PerformClick();
                    Assert.Equal("Stop", start.Text);
                    for (int i = 0; i < 100 && system.Delivered.Count < 2; i++)
                        Thread.Sleep(50);
                    start.PerformClick();
                }
                Assert.Equal(new[] { "call ZZ_ZALVIRO_QUAVEVIO_NOTIFY: ok", "idoc ORDERS05: ok" }, system.Delivered);
            }
            string[] lines = File.ReadAllLines(queue);
            Assert.Equal(2, lines.Length);
            XElement call = XElement.Parse(lines[0]);
            Assert.Equal("42", call.Elements("a").Single(a => (string)a.Attribute("n") == "id").Attribute("v1").Value);
            Assert.Equal("order released", call.Elements("a").Single(a => (string)a.Attribute("n") == "data").Attribute("v1").Value);
            string idoc = XElement.Parse(lines[1]).Elements("a").Single(a => (string)a.Attribute("n") == "data").Attribute("v1").Value;
            Assert.Equal("4711", XElement.Parse(idoc).Descendants("BELNR").Single().Value);
        }
    }
}

namespace Backend.Tests
{
    using System.Windows.Forms;
    using SapDdi = ZalviRo.Sap.Client.Data.Ddi.IDdi;

    /// <summary>
    /// The SAP driver's configuration dialog (059), opened as the engine opens it; ddisap.ini in
    /// the product's settings folder is left as it was found.
    /// </summary>
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class SapDialogTests
    {
        [Fact]
        public void DialogSavesHostAndClient()
        {
            string name = "Test" + Guid.NewGuid().ToString("N");
            string settings = new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder();
            Directory.CreateDirectory(settings);
            string ini = Path.Combine(settings, SapDdi.Config.INI);
            using (new KeptFile(ini))
            {
                ModalDialog.Fill<SapDdi.UI.Config.View>(view =>
                {
                    ModalDialog.TextBox(view, "textBoxHostOrIP").Text = " sap.local ";
                    ModalDialog.TextBox(view, "textBoxSapClient").Text = "800";
                }, () => new SapDdi.UI.DdiConfigurationX().EditConfiguration(name, IntPtr.Zero, null));
                var saved = new SapDdi.Config(name);
                Assert.Equal("sap.local", saved.Host);
                Assert.Equal("800", saved.Mandt);
            }
        }
    }
}
