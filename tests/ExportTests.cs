using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using D7VEMLib;
using Newtonsoft.Json.Linq;
using PROJECTLib;
using Xunit;
using ZalviRo.Configuration.Common;
using ZalviRo.D7Vem.D7VemSubscribersPool;
using ZalviRo.Microsoft.DocumentFormat.OpenXml.ExcelXLSXNormalization;
using ZalviRo.RENRINO.Output.Xml.XmlData;
using ZalviRo.RENRINO.Vem.Client;

namespace Backend.Tests
{
    /// <summary>Exports of a project query through the VEM client (124) and the subscribers pool (081).</summary>
    public class ExportTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "vem-" + Guid.NewGuid().ToString("N"));
        readonly string _project;

        public ExportTests()
        {
            _project = ExportExample.Program.CreateProject(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>Exports the query for country FR; the file is read before the export is deleted.</summary>
        string Export(string format, Func<string, string[][]> read, out string[][] rows)
        {
            var country = new ParameterValueProvider(new Dictionary<string, string> { { "country", "FR" } });
            using (var vem = new VemExportHlp(country, Path.Combine(_dir, "out")))
            {
                string path = vem.ExportToOutput("tester", _project, d7projectItemType.d7prjItemQuery, "Customers", format);
                rows = read(path);
                return path;
            }
        }

        [Fact]
        public void XmlDataExportHoldsTheRowsOfTheParameterGiven()
        {
            Export("XML Data", p => new[] { XmlDataReader.GetFields(p).Select(f => f.Name).ToArray() }.Concat(XmlDataReader.GetRows(p)).ToArray(), out string[][] rows);
            Assert.Equal(new[] { "id", "name", "born", "amount" }, rows[0]);
            Assert.Equal(new[] { "1", "Ada", "{d '1990-04-01'}", "12.5" }, rows[1]);
            Assert.Equal(new[] { "3", "Cyd", "{d '2001-07-14'}", null }, rows[2]);
            Assert.Equal(3, rows.Length);
        }

        [Fact]
        public void IndentedXmlDataIsReadBackWithTheRowsValues()
        {
            string path = Path.Combine(_dir, "indented.xml");
            string[][] written = { new[] { "Ada", "Paris" }, new[] { "Bob", null } };
            using (var writer = new XmlDataWriter())
            {
                IComXmlDataField[] fields = writer.CreateFields(2);
                fields[0].Set("name", 2 /* TYP_VARCHAR */, 10, 0);
                fields[1].Set("city", 2 /* TYP_VARCHAR */, 10, 0);
                writer.BeginWrite(path, fields, indent: true);
                foreach (string[] values in written)
                {
                    IComXmlVeltaTix[] row = writer.CreateRow();
                    for (int i = 0; i < row.Length; i++)
                        row[i].Set(values[i], null);
                    writer.Write(row);
                }
                writer.Close();
            }
            Assert.Equal(written, XmlDataReader.GetRows(path).ToArray());
        }

        [Fact]
        public void DataTableJsonExportHoldsTheRows()
        {
            Export("DataTable JSON", p => JObject.Parse(File.ReadAllText(p))["rows"].Select(r => r["c"].Select(c => (string)c["v"]).ToArray()).ToArray(), out string[][] rows);
            Assert.Equal(new[] { new[] { "1", "Ada", "Date(1990,3,1)", "12.5" }, new[] { "3", "Cyd", "Date(2001,6,14)", null } }, rows);
        }

        [Fact]
        public void XlsxExportHoldsTheHeadingsAndRows()
        {
            Export("XLSX", p => ExportExample.Program.ReadSheet(p).ToArray(), out string[][] rows);
            Assert.Equal(new[] { "id", "name", "born", "amount" }, rows[0]);
            Assert.Equal(new[] { "1", "Ada", new DateTime(1990, 4, 1).ToOADate().ToString(), "12.5" }, rows[1]);
            Assert.Equal(new[] { "3", "Cyd", new DateTime(2001, 7, 14).ToOADate().ToString() }, rows[2]);
        }

        [Fact]
        public void XlsxExportNormalizedWithNoNormalizerKeepsItsRows()
        {
            Export("XLSX", p => { ExcelXLSXNormalizerBase.StaticNormalizeXLSX(p, null, null); return ExportExample.Program.ReadSheet(p).ToArray(); }, out string[][] rows);
            Assert.Equal(new[] { "3", "Cyd", new DateTime(2001, 7, 14).ToOADate().ToString() }, rows[2]);
        }

        [Fact]
        public void XlsxExportNormalizedInPlaceKeepsItsRows()
        {
            Export("XLSX", p => { new ExcelXLSXNormalizer().NormalizeXLSX(p); return ExportExample.Program.ReadSheet(p).ToArray(); }, out string[][] rows);
            Assert.Equal(new[] { "3", "Cyd", new DateTime(2001, 7, 14).ToOADate().ToString() }, rows[2]);
        }

        [Fact]
        public void PoolOfTwoMakesTheThirdExportWaitThenAllThreeFinish()
        {
            string aliases = new Settings().GetProperty("zalviro.data.ddi.aliases.filepath");
            Directory.CreateDirectory(Path.GetDirectoryName(aliases));
            using (new KeptFile(aliases)) // the product's settings folder is left as found
            {
                new ZalviRo.dordelix.Misc.Ini().WriteProfileString("General", "D7VEM_MaxRealSubscribers", "2", aliases);
                PoolOfTwo();
            }
        }

        void PoolOfTwo()
        {
            var pool = new d7vemSPOffice();
            var managers = Enumerable.Range(0, 3).Select(i => pool.Enter(pool.Subscribe())).ToArray();
            var ids = new int[3];
            ids[0] = managers[0].PrepareNewExport(_project, 1, "Customers");
            ids[1] = managers[1].PrepareNewExport(_project, 1, "Customers");
            Task third = Task.Run(() => ids[2] = managers[2].PrepareNewExport(_project, 1, "Customers"));
            Assert.False(third.Wait(500)); // both real subscribers are busy
            var infos = (VEMGetDatabaseConnectionInfos)pool.CreateObject("D7VEM.VEMGetDatabaseConnectionInfos.1");
            var counts = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                if (i == 2)
                    Assert.True(third.Wait(10000)); // the first export gave its subscriber back
                VEMExportItem item = managers[i].Enter(ids[i]);
                item.ExportOutputFormat(infos, "XML Data", "", "", "", Path.Combine(_dir, "pool"), 0);
                counts.Add(XmlDataReader.GetRows(item.GetPagePath(1)).Count());
                item.EndExport();
            }
            Assert.Equal(new[] { 1, 1, 1 }, counts);
        }
    }
}
