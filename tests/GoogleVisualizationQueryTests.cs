using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalviRo.DVWeb.Google.Visualization.DataSource.Query;
using ZalviRo.Newtonsoft.Json;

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

        static string Format(GoogleDataTableFormatter formatter, DataTable table = null)
        {
            if (table == null)
            {
                table = new DataTable();
                table.Columns.Add("name", typeof(string));
                table.Rows.Add("a");
            }
            using (var stream = new MemoryStream())
            {
                formatter.WriteToStreamAsync(table, stream).Wait();
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        [Fact]
        public void JsonpReplyIsWrappedOnlyInAFunctionName()
        {
            Assert.StartsWith("/*ZalviRo*/\nhandleData({", Format(new GoogleDataTableFormatter { Tqx = "reqId:1;responseHandler:handleData" }));
            Assert.Equal("ok", (string)JObject.Parse(Format(new GoogleDataTableFormatter { Tqx = "reqId:1;responseHandler:handle data" }))["status"]);
        }

        [Fact]
        public void ColumnsAreDeclaredWithGoogleTypesThatFitTheirValues()
        {
            var table = new DataTable();
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("level", typeof(byte));
            table.Columns.Add("active", typeof(bool));
            table.Columns.Add("at", typeof(TimeSpan));
            table.Rows.Add("a", (byte)7, true, new TimeSpan(8, 30, 15));
            var reply = JObject.Parse(Format(new GoogleDataTableFormatter(), table))["table"];
            Assert.Equal(new[] { "string", "string", "boolean", "timeofday" }, reply["cols"].Select(c => (string)c["type"]));
            Assert.Equal("[\"a\",\"7\",true,[8,30,15]]", new JArray(reply["rows"][0]["c"].Select(c => c["v"])).ToString(Newtonsoft.Json.Formatting.None));
        }

        [Fact]
        public void ErrorWithoutDetailsSendsItsMessageOnly()
        {
            var error = JObject.Parse(Format(new GoogleDataTableFormatter(new InvalidOperationException("No such table.")) { IncludeDetailedExceptionMessage = false }))["errors"][0];
            Assert.Equal("No such table.", (string)error["message"]);
            Assert.Null(error["detailed_message"]);
        }
    }
}
