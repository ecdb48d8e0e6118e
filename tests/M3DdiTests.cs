using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalviRo.Data.Ddi.Common;
using M3Ddi = ZalviRo.M3.MI.Client.Data.Ddi.IDdi;

namespace Backend.Tests
{
    /// <summary>
    /// The M3 driver (067) over the stand-in MI server, driven as examples/DdiHost drives a driver, and
    /// its configuration dialog (105). The configuration is a section of ddiM3.ini in the product's
    /// settings folder, left as it was found.
    /// </summary>
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class M3DdiTests : IClassFixture<MIServerFixture>, IDisposable
    {
        readonly string _name = "Test" + Guid.NewGuid().ToString("N");
        readonly string _ini;
        readonly byte[] _iniBefore;

        public M3DdiTests(MIServerFixture server)
        {
            string settings = new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder();
            Directory.CreateDirectory(settings);
            _ini = Path.Combine(settings, M3Ddi.Config.INI);
            _iniBefore = File.Exists(_ini) ? File.ReadAllBytes(_ini) : null;
            var ini = new ReadWriteConfigWithIni(M3Ddi.Config.INI);
            ini.WriteProfileString(_name, "Host", "127.0.0.1");
            ini.WriteProfileString(_name, "Port", server.Server.Port.ToString());
            ini.WriteProfileString(_name, "CachingFeatures", "Zero");
            ini.WriteProfileString(_name, "SqlServerDDI", "M3DdiTestsStaging");
            ini.WriteProfileString(_name, "StagingDatabase", "main");
        }

        public void Dispose()
        {
            if (_iniBefore == null)
                File.Delete(_ini);
            else
                File.WriteAllBytes(_ini, _iniBefore);
        }

        static List<string> FirstFields(DDIXLib.IDdi ddi, int rows)
        {
            var names = new List<string>();
            for (int row = 0; row < rows && (row == 0 || ddi.NextData()); row++)
                names.Add(ddi.GetData(1));
            return names;
        }

        [Fact]
        public void DriverListsProgramsAndTransactionsAsTablesAndReturnsATransactionsRows()
        {
            // in an AppDomain of its own on the tests' configuration, as DdiTests runs its driver
            using (var domain = new OwnDomain<Driver>("M3DdiTests"))
            {
                string[] programs, transactions;
                string[] names = domain.Instance.Run(_name, "SELECT t.\"CUNM\" FROM \"CRS610MI\".\"LstByNumber\" t", out programs, out transactions);
                Assert.Contains("\"CRS610MI\"", programs);
                Assert.Contains("\"CRS610MI\".\"LstByNumber\"", transactions);
                Assert.Equal(new[] { "Northwind Traders", "Blue Harbour Supply", "Alpine Tools" }, names);
            }
        }

        [Fact]
        public void DialogOpensAndSavesHostPortAndKey()
        {
            int ticks = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var view = Application.OpenForms.OfType<ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config.View>().FirstOrDefault();
                if (++ticks > 100)
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        form.Close(); // never hangs: a dialog still open after 10 s is closed
                if (view == null || ticks > 100)
                    return;
                ((TextBox)view.Controls.Find("textBoxHost", true)[0]).Text = "m3.local";
                ((NumericUpDown)view.Controls.Find("numericUpDownPort", true)[0]).Value = 16500;
                ((TextBox)view.Controls.Find("textBoxKey", true)[0]).Text = "KEY1";
                ((Button)view.Controls.Find("IDOK", true)[0]).PerformClick();
            };
            timer.Start();
            try
            {
                new ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.DdiConfigurationX().EditConfiguration(_name, IntPtr.Zero, null);
            }
            finally
            {
                timer.Dispose();
            }

            var read = (ZalviRo.M3.MI.TabularData.Provider.Config.Configuration)new M3Ddi.Config(_name).ProviderConfiguration;
            Assert.Equal("m3.local", read.Host);
            Assert.Equal(16500, read.Port);
            Assert.Equal("KEY1", read.Key);
        }

        [Fact]
        public void RowWrittenBackReachesTheServersData()
        {
            using (var own = new MIServerFixture()) // a server of its own: the other tests read CRS610MI's rows
            {
                new ReadWriteConfigWithIni(M3Ddi.Config.INI).WriteProfileString(_name, "Port", own.Server.Port.ToString());
                using (var domain = new OwnDomain<Driver>("M3DdiWriteBack"))
                    domain.Instance.WriteBack(_name, "\"CRS610MI\".\"Add\"", new[] { "CUNO", "CUNM", "NOTE" }, new[] { "C2000", "Harbour Lights", "not a parameter" });
                var row = System.Xml.Linq.XDocument.Load(own.DataFile).Descendants("row").Single(r => (string)r.Attribute("CUNO") == "C2000");
                Assert.Equal("Harbour Lights", (string)row.Attribute("CUNM"));
                Assert.Null(row.Attribute("NOTE"));
            }
        }

        /// <summary>A field the host describes to a driver writing a destination table.</summary>
        class Field : DDIXCOLLLib.IDdiOneFieldDescription
        {
            public string Name { get; set; }
            public short Type { get; set; }
        }

        public class Driver : MarshalByRefObject
        {
            /// <summary>Writes one row to a transaction as the host writes a destination table.</summary>
            public void WriteBack(string name, string table, string[] fields, string[] values)
            {
                DDIXLib.IDdi ddi = new M3Ddi.DdiX();
                ddi.SetQuietMode(true);
                ddi.Connect(name, "user", "pwd");
                try
                {
                    var fcf = (DDIXLib.IFcf)ddi;
                    fcf.CheckDestinationTable(table);
                    fcf.OpenDestinationTable(2, table, "", fields.Select(f => (object)new Field { Name = f }).ToArray(), null);
                    fcf.WriteDestinationTable(values);
                    fcf.CloseDestinationTable(false);
                    fcf.Free();
                }
                finally
                {
                    ((DDIXLib.IDdiEx)ddi).Disconnect();
                }
            }

            /// <summary>Lists the programs and CRS610MI's transactions, then returns field 1 of the query's rows.</summary>
            public string[] Run(string name, string sql, out string[] programs, out string[] transactions)
            {
                DDIXLib.IDdi ddi = new M3Ddi.DdiX();
                ddi.SetQuietMode(true);
                ddi.Connect(name, "user", "pwd");
                try
                {
                    programs = FirstFields(ddi, ddi.FirstTable(string.Empty)).ToArray();
                    transactions = FirstFields(ddi, ddi.FirstTable("\"CRS610MI\"")).ToArray();
                    ddi.AbortIntegration();
                    var names = new List<string>();
                    for (bool more = ddi.FirstData(sql); more; more = ddi.NextData())
                        names.Add(ddi.GetData(1));
                    return names.ToArray();
                }
                finally
                {
                    ((DDIXLib.IDdiEx)ddi).Disconnect();
                }
            }
        }
    }
}
