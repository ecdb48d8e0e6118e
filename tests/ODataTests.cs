using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZalviRo.MS.OData.Common.DynamicLinq.DynamicTypes;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Data.Storage.Xml;
using ZalviRo.MS.OData.Filter.DynamicLinq;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrderBy.DynamicLinq;
using ODataUriParser = Microsoft.Data.OData.Query.ODataUriParser;
using EdmEntityType = Microsoft.OData.Edm.EdmEntityType;

namespace Backend.Tests
{
    /// <summary>The OData feed engine (083), its result store (015) and its EF6 cache (060, SQLite).</summary>
    [Collection("Windows Forms")] // the cache connection string is static: one test class at a time, with TordeNex's form test that sets it too
    public class ODataTests
    {
        static EntityTypeInfo Customers()
        {
            return Entity("Customers", "<field><name>id</name><type>integer</type><len>4</len></field><field><name>name</name><type>varchar</type><len>40</len></field>");
        }

        static EntityTypeInfo Entity(string name, string fields)
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<data><fields>" + fields + "</fields></data>");
            return EntityTypeInfo.FromXMLData(name, doc);
        }

        static IRowsProvider Rows()
        {
            var dt = new DataTable();
            dt.Columns.Add("id"); dt.Columns.Add("name");
            dt.Rows.Add("1", "Ada"); dt.Rows.Add("2", "Bob"); dt.Rows.Add("3", "Cyd");
            return new DataTableRowsProvider(dt, Customers().Fields.Cast<FieldInfo>().ToList());
        }

        [Fact]
        public void ModelListsEveryEntityTypeInItsMetadata()
        {
            var orders = Entity("Orders", "<field><name>amount</name><type>float</type></field>");
            var model = Model.FromEntitiesTypeInfo("Sales.wfv.1", new IEntityTypeInfo[] { Customers(), orders });
            var schema = model.SerializeSchema();
            Assert.Contains("EntityType Name=\"Customers\"", schema);
            Assert.Contains("EntityType Name=\"Orders\"", schema);
            Assert.Contains("Namespace=\"Sales.svc\"", schema);
        }

        static (Model, EdmEntityType, DynamicTypeCacheValue) Prepare()
        {
            var info = Customers();
            var model = Model.FromEntityTypeInfo("Sales.wfv.1", info);
            return (model, model[info], new DynamicTypeCache().GetOrCreateDynamicType(info, model.NameSpace));
        }

        [Fact]
        public void FilterKeepsTheMatchingRows()
        {
            var (model, type, dyn) = Prepare();
            var clause = ODataUriParser.ParseFilter("id gt 1 and name ne 'Cyd'", model.EdmModel, type);
            var query = new DynamicLinqFilterGenerator(dyn.TypeInformation, type).GenerateQuery(clause);
            var rows = new DynamicLinqFilterExecutor(Rows(), query, dyn.TypeInformation).AsEnumerable().ToList();
            Assert.Equal("Bob", Assert.Single(rows)[1]);
        }

        [Fact]
        public void OrderBySortsTheRows()
        {
            var (model, type, dyn) = Prepare();
            var clause = ODataUriParser.ParseOrderBy("name desc", model.EdmModel, type);
            var orderBy = new DynamicLinqOrderByGenerator(dyn.TypeInformation, type).GenerateOrderBy(clause);
            var rows = new DynamicLinqOrderByExecutor(new RowsProvider2WithIRowsProvider(Rows()), orderBy, dyn.TypeInformation).AsEnumerable();
            Assert.Equal(new object[] { "Cyd", "Bob", "Ada" }, rows.Select(r => r[1]).ToArray());
        }

        [Fact]
        public void RowsSerializeAsAtomAndJson()
        {
            var (model, type, _) = Prepare();
            var converter = new RowsProviderConverter("http://127.0.0.1/odata/Sales.wfv/1/$metadata", Customers().Fields);
            var atom = new MemoryStream();
            converter.SerializeAsAtom(Rows(), "http://127.0.0.1/odata/Sales.svc", model.EdmModel, type, atom);
            var xml = Encoding.UTF8.GetString(atom.ToArray());
            Assert.Contains("<d:name>Cyd</d:name>", xml);
            Assert.Equal(3, xml.Split(new[] { "<entry>" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("\"Bob\"", converter.ToJsonString(Rows()));
        }

        [Fact]
        public void RowsWithDatesBecomeADataTable()
        {
            var orders = Entity("Orders", "<field><name>id</name><type>integer</type><len>4</len></field><field><name>placed</name><type>timestamp</type></field><field><name>due</name><type>date</type></field>");
            var fields = orders.Fields.Cast<FieldInfo>().ToList();
            var dt = new DataTable();
            dt.Columns.Add("id"); dt.Columns.Add("placed"); dt.Columns.Add("due");
            dt.Rows.Add("1", "{ts '2021-03-04 10:20:30.5'}", "{d '2021-04-01'}");

            var table = new RowsProviderConverter(orders.Fields).ToDataTable(new DataTableRowsProvider(dt, fields));

            Assert.Equal(new DateTime(2021, 3, 4, 10, 20, 30, 500), table.Rows[0]["placed"]);
            Assert.Equal(new DateTime(2021, 4, 1), table.Rows[0]["due"]);
            Assert.Equal(1, table.Rows[0]["id"]);
        }

        [Fact]
        public void StoredRowsReadBackFromDisk()
        {
            DiskDataWriter.BasePath = Path.Combine(Path.GetTempPath(), "odata-store");
            var writer = new DiskDataWriter("odata-test-" + Guid.NewGuid().ToString("N"));
            var parameters = new EntityParametersValues(new Dictionary<string, string> { { "country", "FR" } });
            var key = writer.StoreData(Rows(), "Sales.wfv.1", "Customers", parameters);
            var path = new ZalviRo.MS.OData.Data.Storage.InfraStructure.RelativePathAndFileName { RelativePath = key.RelativePath, FileName = key.FileName };
            using (var back = writer.GetData("Sales.wfv.1", path))
                Assert.Equal(new[] { "Ada", "Bob", "Cyd" }, back.AsEnumerable().Select(r => r[1]).ToArray());
            writer.RemoveData("Sales.wfv.1", path);
            Assert.Null(writer.GetData("Sales.wfv.1", path));
        }

        [Fact]
        public void CacheKeepsSchemasAndEntityData()
        {
            // The cache's Entity Framework model, named res://*, makes EF look for an ASP.NET host: that starts
            // System.Web's runtime, which makes the domain's configuration the web one. The cache runs in a domain
            // of its own, so the other tests keep the tests' App.config.
            AppDomain domain = TestDomain.Create("ODataTestsCache");
            string[] fields;
            int rows;
            // The domain is left loaded: under Mono, unloading a domain that built an OData model (Microsoft.OData.Edm)
            // may crash the next model built in this domain.
            domain.DoCallBack(StoreAndReadTheCache);
            fields = (string[])domain.GetData("fields");
            rows = (int)domain.GetData("rows");

            Assert.Equal(new[] { "id,name" }, fields);
            Assert.Equal(3, rows);
        }

        static void StoreAndReadTheCache()
        {
            var db = Path.Combine(Path.GetTempPath(), "cndodata-" + Guid.NewGuid().ToString("N") + ".db");
            OrmCacheDatabase.Create(db);
            OrmCacheDatabase.Use(db);
            DiskDataWriter.BasePath = Path.Combine(Path.GetTempPath(), "odata-store");
            var schemas = new ZalviRo.MS.OData.OrmCache.Schemas();
            schemas.StoreEntity("Sales.wfv.1", "Customers", Customers(), ColumnsUpdateMode.UpdateExistingWithReset);
            AppDomain.CurrentDomain.SetData("fields", schemas.GetEntitiesTypeInfo("Sales.wfv.1").Select(e => string.Join(",", e.Fields.Select(f => f.Name))).ToArray());

            var cache = new ZalviRo.MS.OData.OrmCache.DataCache();
            var parameters = new EntityParametersValues(new Dictionary<string, string>());
            cache.StoreEntityData(Rows(), "odata-test", "Sales.wfv.1", "Customers", parameters);
            using (var rows = cache.GetEntityData("odata-test", "Sales.wfv.1", "Customers", parameters))
                AppDomain.CurrentDomain.SetData("rows", rows.AsEnumerable().Count());
        }
    }
}
