using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using BelmeZa;
using BelmeZa.ODataRequestHandler.Actions;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using BelmeZa.Paths;
using d7vnrtEXLib;
using Xunit;
using ZalviRo.Driver.WCF;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Provider.RENRINO;
using ZalviRo.MS.OData.Provider.RENRINO.Metadata;

namespace Backend.Tests
{
    /// <summary>
    /// The OData feed site (037): its sign-in module (over 034), and feed URLs odata/[Menu]/[SharedFolderMenuItem]/[Project].wfv/1/[Query] answered through the
    /// site's handler (PathHlp.FindHandler, SharedFolderRENRINOProjectQueryHandler) as MyHandler runs it once sign-in and the
    /// licence check (which the licence stand-in refuses) have passed. The project lies in a shared folder of a menu of the
    /// security database; its queries were published in the OData cache (060) as the publishing tool stores them, and run
    /// through the export service and engine stand-ins over the test's SQLite data.
    /// </summary>
    [Collection("Entity Framework")]
    public class ODataSiteTests : IClassFixture<ODataSiteTests.SiteDomain>
    {
        readonly Site site;

        public ODataSiteTests(SiteDomain domain)
        {
            site = domain.Instance;
        }

        /// <summary>
        /// An HttpContext starts System.Web's runtime, which makes the domain's configuration the web one: the site runs
        /// in a domain of its own, so the other tests keep the tests' App.config. The domain is left loaded: under Mono,
        /// unloading a domain that built an OData model (Microsoft.OData.Edm) may crash the next model built.
        /// </summary>
        public class SiteDomain : IDisposable
        {
            public SiteDomain()
            {
                AppDomain domain = TestDomain.Create("ODataSiteTests");
                // the site's paths, as a web server hosts it (System.Web reads its configuration through them)
                domain.SetData(".appVPath", "/");
                domain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                Instance = (Site)domain.CreateInstanceAndUnwrap(typeof(Site).Assembly.FullName, typeof(Site).FullName);
                Instance.Start();
            }

            public Site Instance { get; }

            public void Dispose()
            {
                Instance.Delete();
            }
        }

        [Fact]
        public void AQueryOfAProjectInAMenusSharedFolderIsServedWithItsMetadataAndQueryOptionsAndAQueryItLacksIsRefused()
        {
            string metadata = site.Get("odata/Demo/1/Sales.wfv/1/$metadata", "");
            string feed = site.Get("odata/Demo/1/Sales.wfv/1/Customers", "$filter=country eq 'FR'&$orderby=name desc&$top=2&$format=json");
            string missing = site.Get("odata/Demo/1/Sales.wfv/1/Invoices", "$format=json");

            Assert.Contains("EntityType Name=\"Customers\"", metadata);
            Assert.Contains("<Property Name=\"amount\" Type=\"Edm.Double\" />", metadata);
            Assert.StartsWith("{", feed);
            Assert.True(feed.IndexOf("\"Dan\"") >= 0 && feed.IndexOf("\"Dan\"") < feed.IndexOf("\"Cyd\""), feed);
            Assert.DoesNotContain("\"Ada\"", feed); // past $top
            Assert.DoesNotContain("\"Bob\"", feed); // not FR
            Assert.StartsWith("error: ", missing);
            Assert.Contains("Item [Invoices]", missing);
        }

        [Fact]
        public void ACachedQueryIsAnsweredFromTheODataCacheUntilARefreshIsAsked()
        {
            site.Get("odata/Demo/1/Sales.wfv/1/Customers", "$format=json");
            site.AddCustomer(5, "Eve", "DE");
            string cached = site.Get("odata/Demo/1/Sales.wfv/1/Customers", "$format=json");
            string refreshed = site.Get("odata/Demo/1/Sales.wfv/1/Customers", "$format=json&$ZalviRoOptions=refresh");

            Assert.Contains("\"Dan\"", cached);
            Assert.DoesNotContain("\"Eve\"", cached);
            Assert.Contains("\"Eve\"", refreshed);
        }

        [Fact]
        public void WithoutAFormatAnUncachedQueryIsSentAsAnAtomFeed()
        {
            string feed = site.Get("odata/Demo/1/Sales.wfv/1/Orders", "$orderby=num desc");

            Assert.Contains("<feed", feed);
            Assert.True(feed.IndexOf(">11<") >= 0 && feed.IndexOf(">11<") < feed.IndexOf(">10<"), feed);
        }

        public class Site : MarshalByRefObject
        {
            readonly string _dir = Path.Combine(Path.GetTempPath(), "odata-site-" + Guid.NewGuid().ToString("N"));

            /// <summary>
            /// The security database (user ada in Readers, which reaches the menu Demo), the menu's folder with its shared
            /// folder Sales (item 1) holding the project and its data, the OData cache with the project's two queries
            /// published, then the site's start (Application_Start) with the cache pointed at this test's database.
            /// </summary>
            public void Start()
            {
                string sales = Path.Combine(_dir, "menu", "Sales");
                Directory.CreateDirectory(sales);
                AppDomain.CurrentDomain.SetData("DataDirectory", _dir);
                using (var context = new CnDBAIEntities())
                {
                    context.User_Domains.Add(new User_Domains { CompanyID = 1, User_Domain = "Readers", Supervisor = false, Actived = true });
                    context.User_Domain_Links.Add(new User_Domain_Links { CompanyID = 1, User_Domain = "Readers", User_ID = "ada" });
                    context.Menus.Add(new ZalviRo.Driver.WCF.Menus { MenuID = 3, CompanyID = 1, MenuPath = Path.Combine(_dir, "menu"), Description = "Demo", Type = 1 });
                    context.Menu_Links.Add(new Menu_Links { CompanyID = 1, User_Domain = "Readers", MenuID = 3 });
                    context.SaveChanges();
                }
                SqliteFile.Execute(Path.Combine(sales, "sales.db"),
                    "CREATE TABLE customer(id INTEGER, name TEXT, country TEXT);CREATE TABLE orders(num INTEGER, customer INTEGER, amount REAL);" +
                    "INSERT INTO customer VALUES (1,'Ada','FR'),(2,'Bob','DE'),(3,'Cyd','FR'),(4,'Dan','FR');INSERT INTO orders VALUES (10,1,5.5),(11,2,7.0);");
                string wfv = Path.Combine(sales, "Sales.wfv");
                File.WriteAllText(wfv,
                    "<project database=\"sales.db\"><metadata><meta name=\"WebPortalURL\">http://127.0.0.1/dvweb/</meta>" +
                    "<meta name=\"WebPortalPath\">?__ma=Demo&amp;__mi=1&amp;__rp=Sales.wfv</meta></metadata>" +
                    "<query name=\"Customers\" odataCacheMode=\"1\" odataCacheDelay=\"1\" odataCacheDelayUnit=\"2\"><sql>SELECT id, name, country FROM customer</sql>" +
                    "<column name=\"id\" type=\"long\"/><column name=\"name\" type=\"string\" length=\"20\"/><column name=\"country\" type=\"string\" length=\"2\"/></query>" +
                    "<query name=\"Orders\"><sql>SELECT num, customer, amount FROM orders</sql>" +
                    "<column name=\"num\" type=\"long\"/><column name=\"customer\" type=\"long\"/><column name=\"amount\" type=\"double\"/></query></project>");

                // the site's folders for the engine's exports and the data cache's files (web.config's appSettings)
                ExportToOutput.ExportFolder = Path.Combine(_dir, "publication");
                ZalviRo.MS.OData.Data.Storage.Xml.DiskDataWriter.BasePath = Path.Combine(_dir, "publication", "OData");
                typeof(Global).GetMethod("Application_Start", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(new Global(), new object[] { null, EventArgs.Empty });
                string db = Path.Combine(_dir, "cndodata.db");
                OrmCacheDatabase.Create(db);
                OrmCacheDatabase.Use(db);

                IZalviRoProject project = new CnDvnrtEX().GetProject();
                project.Open(wfv);
                var items = new[] { "Customers", "Orders" };
                new Schema().Store(Global.GlobalData.Schemas, project, tagZalviRoProjectItemType.ZalviRoPrjItemQuery, items,
                    new EntityFlags[2], items.Select(i => project.Queries[i].GetCachingBehavior()).ToArray());
                project.Close();
            }

            public void Delete()
            {
                Directory.Delete(_dir, true);
            }

            public void AddCustomer(int id, string name, string country)
            {
                using (var cnx = new System.Data.SQLite.SQLiteConnection("Data Source=" + Path.Combine(_dir, "menu", "Sales", "sales.db")))
                using (var cmd = new System.Data.SQLite.SQLiteCommand("INSERT INTO customer VALUES (@id, @name, @country)", cnx))
                {
                    cnx.Open();
                    cmd.Parameters.AddWithValue("@id", id);
                    cmd.Parameters.AddWithValue("@name", name);
                    cmd.Parameters.AddWithValue("@country", country);
                    cmd.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// The Windows identity that a data request of a Windows-signed-in user (the current Windows account) takes to
            /// run the export as that user ("none": the site's own account), with the site's
            /// EnableWindowsImpersonationForDatabaseConnections at its default; an error as "error: " and its message.
            /// </summary>
            public string PrepareForImpersonationOfAWindowsUser()
            {
                try
                {
                    WindowsIdentity wi = DVBLL.Security.SecurityHelper.PrepareForImpersonation(WindowsIdentity.GetCurrent());
                    return wi == null ? "none" : wi.Name;
                }
                catch (Exception e)
                {
                    return "error: " + e.Message;
                }
            }

            /// <summary>
            /// The answer to a GET of the path by ada, signed in: what MyHandler.ProcessRequest runs once its licence check
            /// (ManageLicenseStuff) has passed; an error as "error: " and its message (which MyHandler writes as an OData error).
            /// </summary>
            public string Get(string path, string query)
            {
                var output = new StringWriter();
                var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest(path, query, output));
                context.User = new GenericPrincipal(new GenericIdentity("ada", "Basic"), null);
                HttpContext.Current = context;
                try
                {
                    PathHlp.FindHandler(context, context.GetUserAndGroups(true, false)).ProcessRequest(context);
                    context.Response.Flush();
                    return output.ToString();
                }
                catch (Exception e)
                {
                    return "error: " + e.Message;
                }
                finally
                {
                    HttpContext.Current = null;
                }
            }
        }

        [Fact]
        public void AWindowsSignedInUsersDataRunsUnderTheSitesAccountWhileWindowsImpersonationIsOff()
        {
            Assert.Equal("none", site.PrepareForImpersonationOfAWindowsUser());
        }

        [Fact]
        public void JsonFeedIsWrappedInTheCallbackAndABadCallbackNameIsRefused()
        {
            // An HttpContext starts System.Web's runtime, which makes the domain's configuration the web one:
            // the handler runs in a domain of its own, so the other tests keep the tests' App.config.
            AppDomain domain = TestDomain.Create("ODataSiteTests.Callback");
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
            var context = new HttpContext(new BasicRequest("odata/Demo/7/Sales.wfv/1/Customers", "demo:secret"));
            HttpContext.Current = context;
            // the request's AuthenticateRequest, which the module's Init hooks in the site
            typeof(ZalviRo.Web.Protocol.Http.CustomAuthentication).GetMethod("OnAuthenticateRequest", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(module, new object[] { null, EventArgs.Empty });
            AppDomain.CurrentDomain.SetData("answer", context.Response.StatusCode + " " + context.Response.Headers["WWW-Authenticate"]);
        }

        static HttpContext Context(TextWriter output)
        {
            return new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "odata/Demo/7/Sales.wfv/1/Customers", "$format=json&$callback=cb", output));
        }
    }
}
