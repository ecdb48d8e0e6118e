using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalviRo.DVWeb.Google.Visualization.DataSource.Query;

namespace Backend.Tests
{
    public class GoogleVisualizationQueryTests : IDisposable
    {
        const string Query = "select name, sales where sales > 10 order by sales desc";
        readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string _file;

        public GoogleVisualizationQueryTests()
        {
            Directory.CreateDirectory(_dir);
            _file = Path.Combine(_dir, "table.json");
            File.WriteAllText(_file, "{\"cols\":[{\"id\":\"name\",\"type\":\"string\"},{\"id\":\"region\",\"type\":\"string\"},{\"id\":\"sales\",\"type\":\"number\"}]," +
                "\"rows\":[{\"c\":[{\"v\":\"a\"},{\"v\":\"north\"},{\"v\":5}]},{\"c\":[{\"v\":\"b\"},{\"v\":\"south\"},{\"v\":30}]},{\"c\":[{\"v\":\"c\"},{\"v\":\"north\"},{\"v\":12}]}]}");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        static void AssertSelectedRows(string result)
        {
            var table = JObject.Parse(result);
            Assert.Equal(new[] { "name", "sales" }, table["cols"].Select(c => (string)c["id"]));
            Assert.Equal(new[] { "b", "c" }, table["rows"].Select(r => (string)r["c"][0]["v"]));
        }

        [Fact]
        public void DataTableQueryThroughTheTqHelper()
        {
            using (var helper = new Helper())
            {
                helper.Parse(Query);
                AssertSelectedRows(helper.Execute(_file));
            }
        }

        [Fact]
        public void DataTableQueryOnAJavaWorkerThread()
        {
            IHelper helper = ZalviRo.DVWeb.Java.Helper.GetTqHelper(true, _dir);
            helper.Parse(Query);
            AssertSelectedRows(helper.Execute(_file));
        }
    }
}
