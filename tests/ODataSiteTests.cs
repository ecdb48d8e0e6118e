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
    /// <summary>The site's sign-in module (037 over 034) and its request handler actions, driven in-process as MyHandler runs them once sign-in and the licence check have passed.</summary>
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

        [Fact]
        public void RefusedBasicSignInAnswers401WithTheModulesChallenge()
        {
            // the site's authentication module as its web.config sets it (Basic, over the security stand-in: demo is no user of the security database)
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "037_BelmeZa", "web.config") };
            AppDomain domain = AppDomain.CreateDomain("ODataSignIn", null, setup);
            try
            {
                domain.DoCallBack(SignInWithBasicCredentials);
                Assert.Equal("401 Basic realm=\"localhost\"", domain.GetData("answer"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void SignInWithBasicCredentials()
        {
            // the module reads its section when the site starts it (Init), before a request makes the configuration the web one
            var module = new BelmeZa.Web.Protocol.Http.CnDODataCustomAuthentication();
            module.Init(new HttpApplication());
            var context = new HttpContext(new BasicRequest("demo:secret"));
            HttpContext.Current = context;
            // the request's AuthenticateRequest, which the module's Init hooks in the site
            typeof(ZalviRo.Web.Protocol.Http.CustomAuthentication).GetMethod("OnAuthenticateRequest", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(module, new object[] { null, EventArgs.Empty });
            AppDomain.CurrentDomain.SetData("answer", context.Response.StatusCode + " " + context.Response.Headers["WWW-Authenticate"]);
        }

        /// <summary>A feed request with Basic credentials.</summary>
        class BasicRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            readonly string credentials;

            public BasicRequest(string credentials) : base("odata/Demo/7/Sales.wfv/1/Customers", "", new StringWriter())
            {
                this.credentials = credentials;
            }

            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderAuthorization ? "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(credentials)) : base.GetKnownRequestHeader(index);
            }
        }

        static HttpContext Context(TextWriter output)
        {
            return new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "odata/Demo/7/Sales.wfv/1/Customers", "$format=json&$callback=cb", output));
        }
    }
}
