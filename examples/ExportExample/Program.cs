// README example: a project query exported through the VEM client (124) to XML data,
// DataTable JSON and .xlsx, each file read back; then the subscribers pool (081) with two real
// subscribers taking three exports at once. The export service is the stand-in of stubs/D7VEMLib.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using D7VEMLib;
using DocumentFormat.OpenXml.Packaging;
using Newtonsoft.Json.Linq;
using PROJECTLib;
using ZalviRo.Configuration.Common;
using ZalviRo.D7Vem.D7VemSubscribersPool;
using ZalviRo.RENRINO.Output.Xml.XmlData;
using ZalviRo.RENRINO.Vem.Client;
using Ex = DocumentFormat.OpenXml.Spreadsheet;

namespace ExportExample
{
    public static class Program
    {
        public static int Main()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ExportExample");
            string project = CreateProject(dir);
            string output = Path.Combine(dir, "publication");
            var country = new ParameterValueProvider(new Dictionary<string, string> { { "country", "FR" } });

            using (var vem = new VemExportHlp(country, output))
            {
                string xml = vem.ExportToXMLData("demo", project, d7projectItemType.d7prjItemQuery, "Customers");
                Console.WriteLine("XML Data: " + xml);
                foreach (string[] row in XmlDataReader.GetRows(xml))
                    Console.WriteLine("  " + string.Join(" | ", row));

                string json = vem.ExportToOutput("demo", project, d7projectItemType.d7prjItemQuery, "Customers", "DataTable JSON");
                Console.WriteLine("DataTable JSON: " + json);
                foreach (JToken row in JObject.Parse(File.ReadAllText(json))["rows"])
                    Console.WriteLine("  " + string.Join(" | ", row["c"].Select(c => (string)c["v"])));

                string xlsx = vem.ExportToOutput("demo", project, d7projectItemType.d7prjItemQuery, "Customers", "XLSX");
                Console.WriteLine("XLSX: " + xlsx);
                foreach (string[] row in ReadSheet(xlsx))
                    Console.WriteLine("  " + string.Join(" | ", row));
            }

            // The pool's size is read from aliases.ini ([General] D7VEM_MaxRealSubscribers).
            string aliases = new Settings().GetProperty("zalviro.data.ddi.aliases.filepath");
            Directory.CreateDirectory(Path.GetDirectoryName(aliases));
            new ZalviRo.dordelix.Misc.Ini().WriteProfileString("General", "D7VEM_MaxRealSubscribers", "2", aliases);
            var pool = new d7vemSPOffice();
            var files = new string[3];
            var threads = Enumerable.Range(0, 3).Select(i => new Thread(() => files[i] = PoolExport(pool, project, output))).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            for (int i = 0; i < files.Length; i++)
                Console.WriteLine("pool export " + (i + 1) + ": " + files[i]);
            Console.WriteLine("real subscribers: " + pool.GetKnownSubscribersCount() + " (service holds " + VEMOfficeClass.SubscriberCount + ")");
            return files.All(f => f != null && f.StartsWith("rows=")) ? 0 : 1;
        }

        /// <summary>One export through the pool: subscribe, prepare, export, read, end, delete.</summary>
        public static string PoolExport(d7vemSPOffice pool, string project, string folder)
        {
            string subscriber = pool.Subscribe();
            try
            {
                VEMExportManager manager = pool.Enter(subscriber);
                int id = manager.PrepareNewExport(project, (int)d7projectItemType.d7prjItemQuery, "Customers");
                VEMExportItem item = manager.Enter(id);
                var infos = (VEMGetDatabaseConnectionInfos)pool.CreateObject("D7VEM.VEMGetDatabaseConnectionInfos.1");
                item.ExportOutputFormat(infos, "XML Data", "", "", "", folder, 0);
                string path = item.GetPagePath(1);
                string result = "rows=" + XmlDataReader.GetRows(path).Count() + " " + path;
                item.EndExport();
                manager.Delete(id);
                return result;
            }
            finally
            {
                pool.Delete(subscriber);
            }
        }

        /// <summary>A SQLite database of customers and a project with the query Customers (parameter country).</summary>
        public static string CreateProject(string dir)
        {
            Directory.CreateDirectory(dir);
            string db = Path.Combine(dir, "sales.db");
            File.Delete(db);
            using (var cnx = new SQLiteConnection("Data Source=" + db))
            {
                cnx.Open();
                using (var cmd = cnx.CreateCommand())
                {
                    cmd.CommandText = "CREATE TABLE customer(id INTEGER, name TEXT, country TEXT, born TEXT, amount REAL);" +
                                      "INSERT INTO customer VALUES (1,'Ada','FR','1990-04-01',12.5),(2,'Bob','US','1985-12-24',3),(3,'Cyd','FR','2001-07-14',NULL);";
                    cmd.ExecuteNonQuery();
                }
            }
            string project = Path.Combine(dir, "sales.wfv");
            File.WriteAllText(project,
                "<project database=\"sales.db\" alias=\"SALES\">" +
                "<query name=\"Customers\"><sql>SELECT id, name, born, amount FROM customer WHERE country = @country ORDER BY id</sql>" +
                "<parameter name=\"country\" type=\"string\">US</parameter>" +
                "<column name=\"id\" type=\"long\"/><column name=\"name\" type=\"string\" length=\"20\"/>" +
                "<column name=\"born\" type=\"date\"/><column name=\"amount\" type=\"double\"/></query></project>");
            return project;
        }

        /// <summary>The cells of the sheet Data, row after row (inline strings and numbers as written).</summary>
        public static List<string[]> ReadSheet(string xlsx)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(xlsx, false))
            {
                WorkbookPart workbook = document.WorkbookPart;
                Ex.Sheet sheet = workbook.Workbook.Descendants<Ex.Sheet>().First(s => s.Name == "Data");
                var part = (WorksheetPart)workbook.GetPartById(sheet.Id);
                return part.Worksheet.Descendants<Ex.Row>().Select(r => r.Elements<Ex.Cell>().Select(c => c.CellValue?.Text).ToArray()).ToList();
            }
        }
    }
}
