using System;
using System.IO;
using System.Text;
using Xunit;
using ZalviRo.RENRINO.Project;

namespace Backend.Tests
{
    /// <summary>Report projects (.wfv) opened through 088 over the engine stand-in's XML format.</summary>
    public class ReportProjectTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "wfv-" + Guid.NewGuid().ToString("N"));
        readonly string _wfv;

        public ReportProjectTests()
        {
            Directory.CreateDirectory(_dir);
            SqliteFile.Execute(Path.Combine(_dir, "sales.db"),
                "CREATE TABLE customer(id INTEGER, name TEXT, country TEXT);" +
                "INSERT INTO customer VALUES (1,'Ada','FR'),(2,'Bob','US'),(3,'Cyd','FR');");
            _wfv = Path.Combine(_dir, "sales.wfv");
            File.WriteAllText(_wfv,
                "<project database=\"sales.db\">" +
                "<query name=\"Customers\"><sql>SELECT id, name FROM customer WHERE country = @country</sql>" +
                "<parameter name=\"country\" type=\"string\">FR</parameter>" +
                "<column name=\"id\" type=\"long\"/><column name=\"name\" type=\"string\" length=\"20\"/></query>" +
                "<query name=\"All\"><sql>SELECT id FROM customer</sql><column name=\"id\" type=\"long\"/></query>" +
                "<report name=\"Sales by country\"/></project>");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ListsTheQueriesAndReportsOfAProjectFile()
        {
            Assert.Equal(new[] { "Customers", "All" }, WFVProject.GetQueriesNames(_wfv));
            Assert.Equal(new[] { "Sales by country" }, WFVProject.GetReportsName(_wfv));
        }

        [Fact]
        public void MetadataSetAndSavedIsReadBackAfterReopening()
        {
            using (var wfv = new WFVProject())
            {
                wfv.Open(_wfv);
                using (var meta = wfv.GetMetaData())
                    meta.Set("WebPortalURL", "http://127.0.0.1/portal");
                wfv.Save();
            }
            using (var wfv = new WFVProject())
            {
                wfv.Open(_wfv);
                using (var meta = wfv.GetMetaData())
                    Assert.Equal("http://127.0.0.1/portal", meta.Get("WebPortalURL"));
            }
        }

        [Fact]
        public void IsValidAcceptsProjectBytesOnly()
        {
            Assert.True(WFVProject.IsValid(File.ReadAllBytes(_wfv)));
            Assert.False(WFVProject.IsValid(Encoding.UTF8.GetBytes("not a project")));
        }
    }
}
