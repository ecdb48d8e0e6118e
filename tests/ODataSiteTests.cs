using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using BelmeZa.ODataRequestHandler.Actions;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using Xunit;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

namespace Backend.Tests
{
    /// <summary>The site's request handler actions (037), driven in-process as MyHandler runs them once sign-in and the licence check have passed.</summary>
    public class ODataSiteTests
    {
        [Fact]
        public void JsonFeedIsWrappedInTheCallbackAndABadCallbackNameIsRefused()
        {
            // An HttpContext starts System.Web's runtime, which makes the domain's configuration the web one:
            // the handler runs in a domain of its own, so the other tests keep the tests' App.config.
            AppDomain domain = TestDomain.Create("ODataSiteTests");
            string body;
            int refused;
            // The domain is left loaded: under Mono, unloading a domain that built an OData model (Microsoft.OData.Edm)
            // may crash the next model built in this domain.
            domain.DoCallBack(SendJsonDataInASiteOfItsOwn);
            body = (string)domain.GetData("body");
            refused = (int)domain.GetData("refused");

            Assert.StartsWith("cb(", body);
            Assert.EndsWith(");", body);
            Assert.Contains("\"Ada\"", body);
            Assert.Contains("\"Bob\"", body);
            Assert.Equal(400, refused);
        }

        static void SendJsonDataInASiteOfItsOwn()
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<data><fields><field><name>id</name><type>integer</type><len>4</len></field><field><name>name</name><type>varchar</type><len>40</len></field></fields></data>");
            var customers = EntityTypeInfo.FromXMLData("Customers", doc);
            var dt = new DataTable();
            dt.Columns.Add("id"); dt.Columns.Add("name");
            dt.Rows.Add("1", "Ada"); dt.Rows.Add("2", "Bob");
            var rows = new RowsProviderProvider(new DataTableRowsProvider(dt, customers.Fields.Cast<FieldInfo>().ToList()));
            var metadata = new MetadataProvider("Demo.7.Sales.wfv.1", new IEntityTypeInfo[] { customers });
            var root = new Uri("http://127.0.0.1/odata/Demo/7/Sales.wfv/1");

            var output = new StringWriter();
            var context = Context(output);
            new SendJsonData(root, rows, metadata, "Customers", "cb").Execute(context);
            context.Response.Flush();
            AppDomain.CurrentDomain.SetData("body", output.ToString());

            int code = 0;
            try { new SendJsonData(root, rows, metadata, "Customers", "alert(1)//").Execute(Context(new StringWriter())); }
            catch (HttpException e) { code = e.GetHttpCode(); }
            AppDomain.CurrentDomain.SetData("refused", code);
        }

        static HttpContext Context(TextWriter output)
        {
            return new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "odata/Demo/7/Sales.wfv/1/Customers", "$format=json&$callback=cb", output));
        }
    }
}
