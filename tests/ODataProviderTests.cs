using System;
using System.IO;
using System.Linq;
using d7vnrtEXLib;
using Xunit;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Provider.RENRINO;
using ZalviRo.MS.OData.Provider.RENRINO.Metadata;

namespace Backend.Tests
{
    /// <summary>The OData provider over report projects (095): project queries as entity types, stored in the cache (060).</summary>
    [Collection("Windows Forms")] // the cache connection string is static: one test class at a time, with TordeNex's form test that sets it too
    public class ODataProviderTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "odata-wfv-" + Guid.NewGuid().ToString("N"));
        readonly IZalviRoProject _project;

        public ODataProviderTests()
        {
            Directory.CreateDirectory(_dir);
            SqliteFile.Execute(Path.Combine(_dir, "sales.db"),
                "CREATE TABLE customer(id INTEGER, name TEXT);CREATE TABLE orders(num INTEGER, customer INTEGER, amount REAL);" +
                "INSERT INTO customer VALUES (1,'Ada'),(2,'Bob');INSERT INTO orders VALUES (10,1,5.5),(11,2,7.0);");
            var wfv = Path.Combine(_dir, "Sales.wfv");
            File.WriteAllText(wfv,
                "<project database=\"sales.db\"><metadata><meta name=\"WebPortalURL\">http://127.0.0.1/dvweb/</meta>" +
                "<meta name=\"WebPortalPath\">?__ma=Demo&amp;__mi=7&amp;__rp=Sales.wfv</meta></metadata>" +
                "<query name=\"Customers\" odataCacheMode=\"1\" odataCacheDelay=\"30\" odataCacheDelayUnit=\"0\"><sql>SELECT id, name FROM customer</sql>" +
                "<parameter name=\"P_ZALVIRO_KEY_id\" type=\"long\"></parameter>" +
                "<column name=\"id\" type=\"long\"/><column name=\"name\" type=\"string\" length=\"20\"/></query>" +
                "<query name=\"Orders\"><sql>SELECT num, customer, amount FROM orders</sql>" +
                "<parameter name=\"P_ZALVIRO_KEY_num\" type=\"long\"></parameter><parameter name=\"P_ZALVIRO_FKEY_customer\" type=\"long\"></parameter>" +
                "<parameter name=\"P_ZALVIRO_ASSOCIATION_Buyer\" type=\"string\">Orders, 1, Customers, customer, id</parameter>" +
                "<column name=\"num\" type=\"long\"/><column name=\"customer\" type=\"long\"/><column name=\"amount\" type=\"double\"/></query>" +
                "</project>");
            _project = new CnDvnrtEX().GetProject();
            _project.Open(wfv);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ProjectQueriesStoredInTheCacheMakeOneModelWithBothEntityTypes()
        {
            // The cache's Entity Framework model, named res://*, makes EF look for an ASP.NET host: that starts
            // System.Web's runtime, which makes the domain's configuration the web one. The cache runs in a domain
            // of its own, so the other tests keep the tests' App.config.
            AppDomain domain = TestDomain.Create("ODataProviderTests");
            string nameSpace, csdl;
            // The domain is left loaded: under Mono, unloading a domain that built an OData model (Microsoft.OData.Edm)
            // may crash the next model built in this domain.
            domain.DoCallBack(StoreTheProjectQueriesInTheCache);
            nameSpace = (string)domain.GetData("nameSpace");
            csdl = (string)domain.GetData("csdl");

            Assert.Equal("Demo.7.Sales.wfv.1", nameSpace);
            Assert.Contains("EntityType Name=\"Customers\"", csdl);
            Assert.Contains("EntityType Name=\"Orders\"", csdl);
            Assert.Contains("<PropertyRef Name=\"num\" />", csdl);
            Assert.Contains("NavigationProperty Name=\"Buyer\"", csdl);
        }

        static void StoreTheProjectQueriesInTheCache()
        {
            using (var test = new ODataProviderTests())
                test.StoreTheProjectQueries();
        }

        void StoreTheProjectQueries()
        {
            var db = Path.Combine(_dir, "cndodata.db");
            OrmCacheDatabase.Create(db);
            OrmCacheDatabase.Use(db);
            var schemas = new ZalviRo.MS.OData.OrmCache.Schemas();
            var items = new[] { "Customers", "Orders" };
            new Schema { EnableAssociations = true }.Store(schemas, _project, tagZalviRoProjectItemType.ZalviRoPrjItemQuery, items,
                new EntityFlags[2], items.Select(i => _project.Queries[i].GetCachingBehavior()).ToArray());

            var nameSpace = _project.GetODataStartNameSpace() + ".1";
            AppDomain.CurrentDomain.SetData("nameSpace", nameSpace);
            AppDomain.CurrentDomain.SetData("csdl", Model.FromEntitiesTypeInfo(nameSpace, schemas.GetEntitiesTypeInfo(nameSpace)).SerializeSchema());
        }

        [Fact]
        public void AnAssociationWithAMissingKeyColumnLeavesTheStoredOneAsItWas()
        {
            AppDomain domain = TestDomain.Create("ODataProviderTests");
            domain.DoCallBack(StoreAnAssociationWithAMissingKeyColumn);
            Assert.Equal("refused", (string)domain.GetData("store"));
            Assert.Equal("customer=>id", (string)domain.GetData("relations"));
        }

        static void StoreAnAssociationWithAMissingKeyColumn()
        {
            using (var test = new ODataProviderTests())
            {
                test.StoreTheProjectQueries();
                var schemas = new ZalviRo.MS.OData.OrmCache.Schemas();
                var nameSpace = (string)AppDomain.CurrentDomain.GetData("nameSpace");
                var orders = schemas.GetEntitiesTypeInfo(nameSpace).First(e => e.Name == "Orders");
                orders.Associations["Buyer"].Relations[0].TargetKey = "nokey";
                try
                {
                    schemas.StoreAssociations(nameSpace, orders);
                    AppDomain.CurrentDomain.SetData("store", "stored");
                }
                catch (Exception)
                {
                    AppDomain.CurrentDomain.SetData("store", "refused");
                }
                var buyer = schemas.GetEntitiesTypeInfo(nameSpace).First(e => e.Name == "Orders").Associations["Buyer"];
                AppDomain.CurrentDomain.SetData("relations", string.Join(";", buyer.Relations.Select(r => r.ToString())));
            }
        }

        [Fact]
        public void CacheDelayInSecondsExpiresThatManySecondsLater()
        {
            var behavior = _project.Queries["Customers"].GetCachingBehavior();
            var from = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Local);
            Assert.Equal(from.AddSeconds(30).ToUniversalTime(), behavior.GetExpirationDate(null, from));
            Assert.Equal("30 seconds", behavior.ToString());
        }
    }
}
